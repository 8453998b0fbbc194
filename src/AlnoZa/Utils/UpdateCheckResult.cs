namespace AlnoZa.Utils
{
    /// <summary>
    /// The outcome of asking the update server for a newer version.
    /// </summary>
    public enum UpdateCheckResult
    {
        VersionIsUpToDate = 0,
        NoUpdates = VersionIsUpToDate,
        UpdateIsAvailable = 1,
        NoConnection = 2
    }
}
