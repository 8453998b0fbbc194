using AlnoZa.Utils;

namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// Writes tags (title, artist, album, genre, year, track, comment) and the cover picture into
    /// a media file.
    /// </summary>
    public interface IMediaTagsWriter
    {
        void Write(string path, ConversionInfo info);
    }
}
