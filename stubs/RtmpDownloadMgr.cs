// Stands in for the RTMP download manager (RtmpDownloadDotNet, a native plug-in host that the
// engine uses for streamed media). RTMP streaming can't be had here: the manager is never
// initialized and reports no plug-in, so VideoDownloadHelper takes its "not available" paths.
namespace RtmpDownloadDotNet
{
    public delegate void DownloadStartedHandler(ulong id);
    public delegate void DownloadProgressHandler(ulong id, long bytes, float progress, float elapsed, float speed);
    public delegate void DownloadCompleteHandler(ulong id);
    public delegate void DownloadFailedHandler(ulong id, int stage, int error);
    public delegate void DownloadOptionsChangedHandler(ulong id, int changed);

    public class RtmpDownloadMgr
    {
        public DownloadStartedHandler DownloadStartedEvent;
        public DownloadProgressHandler DownloadProgressEvent;
        public DownloadCompleteHandler DownloadCompleteEvent;
        public DownloadFailedHandler DownloadFailedEvent;
        public DownloadOptionsChangedHandler DownloadOptionsChangedEvent;

        // There is no plug-in to load, so this does nothing and isInitialized stays false.
        public void initialize(string pluginDir)
        {
        }

        public bool isInitialized()
        {
            return false;
        }

        public bool is3rdPluginInstalled()
        {
            return false;
        }

        // Fails at once with 4000 (protocol not supported), so a waiting caller is released.
        public long startDownload(string kind, string url, string title, string outPath, int formatId)
        {
            if (DownloadFailedEvent != null)
                DownloadFailedEvent(0, 0, 4000);
            return 0;
        }

        public bool existsDownload(ulong id)
        {
            return false;
        }

        public void stopDownload(ulong id)
        {
        }

        public void stopDownloadAll()
        {
        }

        public void uninitialize()
        {
        }

        public string getDownloadOutput(ulong id)
        {
            return null;
        }
    }
}
