namespace FreeAllDownload
{
    /// <summary>
    /// YouTube addresses.
    /// </summary>
    public static class yt
    {
        /// <summary>
        /// The watch page of the video with this id; an entry that already is a full address
        /// ("http://...", "https://...") is returned unchanged.
        /// </summary>
        public static string makeVideoUrl(string id, bool secure)
        {
            if (string.IsNullOrEmpty(id) || id.Contains("://"))
                return id;
            return (secure ? "https" : "http") + "://www.youtube.com/watch?v=" + id;
        }
    }
}
