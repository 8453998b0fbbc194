namespace StringTable
{
    /// <summary>
    /// The program's hidden string table under all its spellings. The table's data is not part of
    /// the project, so each lookup returns "s" followed by the id: the same text for the same id
    /// everywhere.
    /// </summary>
    public static class StringTable
    {
        public static string Get(int id)
        {
            return "s" + id;
        }

        public static string GetString(int id)
        {
            return Get(id);
        }

        public static string Lookup(int id)
        {
            return Get(id);
        }
    }
}
