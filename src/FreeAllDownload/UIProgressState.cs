namespace FreeAllDownload
{
    /// <summary>
    /// What the main window shows of the overall download progress: nothing, the running
    /// progress, or the progress held while downloads are paused.
    /// </summary>
    public enum UIProgressState
    {
        NoProgress,
        Normal,
        Paused
    }
}
