namespace AlnoZa.VideoFileToIPOD_EXTERN
{
    /// <summary>
    /// The kind of graphics card the video encoder can use; stored as an int, where 0 means none.
    /// </summary>
    public enum EGpuTranscoder
    {
        kGpu_None = 0,
        kGpu_CUDA = 1,
        kGpu_ATI = 2
    }
}
