namespace FreeAllDownload
{
    internal static class YouTubeHelper
    {
        /// <summary>
        /// The text every command-line switch starts with, as in "-dir".
        /// </summary>
        internal const string YoutubePrefix = "-";
    }
}
