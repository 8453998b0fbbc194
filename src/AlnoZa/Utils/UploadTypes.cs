namespace AlnoZa.Utils.UploadTypes
{
    /// <summary>
    /// The outcome of one video upload.
    /// </summary>
    public enum UploadResult
    {
        ItemUploadNone,
        ItemUploadSuccess,
        ItemUploadFailed,
        ItemUploadCancelled
    }

    public static class YouTubePermissions
    {
        /// <summary>
        /// One permission set on an uploaded video (comments, embedding, rating, ...): its name
        /// and whether it is allowed.
        /// </summary>
        public interface IVideoPermission
        {
            string Name { get; }
            bool Allowed { get; }
        }
    }
}
