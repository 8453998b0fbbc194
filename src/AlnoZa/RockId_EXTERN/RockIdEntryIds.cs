namespace AlnoZa.RockId_EXTERN
{
    /// <summary>
    /// Fields of a track recognition result.
    /// </summary>
    public enum RockIdEntryIds
    {
        Artist,
        Track,
        TrackNumber,
        Release,
        ReleaseGenre,
        ReleaseDate,
        ReleaseArtworkUrl
    }
}
