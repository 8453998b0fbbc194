namespace FreeAllDownload
{
    /// <summary>
    /// Localised names of the presets.
    /// </summary>
    internal static class L10nResource
    {
        internal static class PresetsStrings
        {
            internal const string FMT_MP3_Name = "MP3";
        }
    }
}
