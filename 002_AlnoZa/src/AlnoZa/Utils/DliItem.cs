namespace AlnoZa.Utils
{
    /// <summary>
    /// One row of the download list: a video or a playlist, with what the list shows of it. The
    /// engine's own data about the item is kept in <see cref="UserData"/>.
    /// </summary>
    public class DliItem
    {
        public enum ItemState
        {
            Ready,
            PreReady,
            Opening,
            Enqueued,
            Downloading,
            Paused,
            Converting,
            Processing,
            Completed,
            Failed,
            Cancelled
        }

        public enum ItemKind
        {
            Simple,
            Video,
            Playlist
        }

        public DliItem(string url)
        {
            Url = url;
        }

        public string Url { get; set; }
        public string Title { get; set; }
        public int Duration { get; set; }
        public object UserData { get; set; }
    }
}
