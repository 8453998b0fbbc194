/*
 * Holds English constant texts for debug log lines; the {0} texts are composite format strings
 * with one argument, and the PrintDebugInfo texts end in CRLF so that joined lines stay separate.
 */
namespace DVDYoutubeDownloader.Localization
{
    /// <summary>
    /// English texts of the debug log lines.
    /// </summary>
    internal static class Strings_en_GB
    {
        internal const string AsyncRequestProcess_1 = "Asking the user for the proxy login";
        internal const string AsyncRequestProcess_2 = "Proxy login dialog closed";
        internal const string FindDliById_1 = "Item not found by id";
        internal const string PrintDebugInfo_2 = "Item id: {0}\r\n";
        internal const string PrintDebugInfo_3 = "Item cannot be started\r\n";
        internal const string PrintDebugInfo_4 = "Reason: {0}\r\n";
        internal const string CheckPreset_3 = "Selected preset: {0}";
    }
}
