namespace FreeAllDownload
{
    /// <summary>
    /// Texts of the item list looked up by key; the same table as Tr.
    /// </summary>
    public static class Loc
    {
        public static string Get(string key)
        {
            return Tr.tr(key);
        }
    }
}
