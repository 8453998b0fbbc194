namespace AlnoZa.Utils
{
    public static class MediaFormatHelper
    {
        /// <summary>
        /// The keys a list of items can be sorted by; ById is the default.
        /// </summary>
        public enum SortType
        {
            ById,
            ByTitle,
            ByDuration,
            BySize,
            ByUploadDate,
            ByDownloadDate
        }
    }
}
