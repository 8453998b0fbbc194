// Stands in for the usage statistics reporter (a native library in the original): nothing is
// collected or sent.
namespace AlnoZa.SlibPinv
{
    /// <summary>
    /// Stands in for the usage statistics reporter (a native library in the original). The program
    /// reports what it adds, downloads and fails to its methods; nothing is collected or sent.
    /// </summary>
    public class StatMgr
    {
        private bool initialized;

        public bool isInitialized()
        {
            return initialized;
        }

        public void initialize()
        {
            initialized = true;
        }

        public void onAdsShowError(string error) { }

        public void onSignatureError(string data1, string data2, string data3) { }

        public void onMediaItemRequiresAuthAdded() { }

        public void onMediaItemAdded(int urlType) { }

        public void onMediaItemAdded(int urlType, long durationMs) { }

        public void onMediaItemAdded(int urlType, string formatId) { }

        public void onMediaItemDownloaded(int urlType) { }

        public void onMediaItemDownloaded(bool tracked) { }

        public void onMediaItemDownloaded(int urlType, long downloadedBytes) { }

        public void onMediaItemDownloaded(int urlType, string sourceFileName) { }

        public void onMediaItemDownloaded(int urlType, long downloadedBytes, string sourceFileName) { }

        public void onDownloadMediaItemFailed(int errorCode) { }

        public void onDownloadMediaItemFailed(int errorCode, string url) { }

        public void onConvertMediaItemFailed(int errorCode) { }

        public void flushStatistics() { }
    }
}
