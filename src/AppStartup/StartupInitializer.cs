// The obfuscator's module and per-class initializers under their several names. They hold no
// work of the program's own: each does nothing.
namespace AppStartup
{
    public static class StartupInitializer
    {
        public static void Initialize() { }
    }
}

namespace Startup
{
    public static class Bootstrapper
    {
        public static void Prepare() { }
    }
}

namespace Sorting
{
    partial class StreamDefComparer
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace FreeInstagramDownload
{
    partial class DliItemComparer
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace FreeAllDownload
{
    public partial class VideoDownloadHelper
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace VideoDownloader
{
    internal partial class DownloadHelpers
    {
        static void InitializeInstance(object instance) { }
    }
}

namespace YouTubeDownloadQueue
{
    internal partial class DownloadListStore
    {
        static void AttachInstance(object instance) { }
    }
}
