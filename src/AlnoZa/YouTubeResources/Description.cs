namespace AlnoZa.YouTubeResources
{
    /// <summary>
    /// Names of the program suite's parts, used as captions.
    /// </summary>
    public static class Description
    {
        public static string SuiteSettings => "Settings";
    }
}
