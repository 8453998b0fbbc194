using System;
using System.Runtime.InteropServices;

namespace YouTubeUploaderBridge
{
    /// <summary>
    /// The native uploader engine's callback table for one item's upload, handed to the bridge by
    /// pointer: the engine's context and its functions for progress and completion.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct YTU_ItemUploadCallback
    {
        public IntPtr pContext;
        public IntPtr pfnOnProgress;
        public IntPtr pfnOnComplete;
    }
}
