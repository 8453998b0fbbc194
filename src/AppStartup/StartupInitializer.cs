// The obfuscator's module and per-class initializers under their several names. They hold no
// work of the program's own: each does nothing.
namespace AppStartup
{
    public static class StartupInitializer
    {
        public static void Initialize() { }

        public static void nRhxk2pzINmia() { }
    }
}

namespace Startup
{
    public static class Bootstrapper
    {
        public static void Prepare() { }
    }
}

namespace Dg5W8QsLB5qZt3EVeC
{
    public static class Sxgpogf62OMMmusou6
    {
        public static void Initialize() { }
    }
}

namespace SlIZ5K1JBTIjYtrHLJ
{
    public static class XjLcM240d3pYjC9BlC
    {
        public static void uxkCFypzyIotV() { }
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
        static void PUwns2vXNVSEtEmIVKG(object instance) { }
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
