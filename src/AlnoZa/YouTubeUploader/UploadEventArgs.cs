using System;

namespace AlnoZa.YouTubeUploader
{
    /// <summary>Names the upload an uploader event is about.</summary>
    public class UploadEventArgs : EventArgs
    {
        public UploadEventArgs(ulong id)
        {
            Id = id;
        }

        public ulong Id { get; private set; }
    }
}
