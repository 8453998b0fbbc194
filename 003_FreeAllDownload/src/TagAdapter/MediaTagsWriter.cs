using System.IO;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace TagAdapter
{
    /// <summary>
    /// Writes the tags of a converted or downloaded file through TagLib#. Empty fields leave the
    /// file's own values; the cover is attached when AttachPicture is set and ArtworkFileName names
    /// an existing picture. A file type TagLib# can't tag throws TagLib.UnsupportedFormatException.
    /// </summary>
    public class MediaTagsWriter : IMediaTagsWriter
    {
        public void Write(string path, ConversionInfo info)
        {
            using (TagLib.File file = TagLib.File.Create(dlhpr.LocalPath(path)))
            {
                TagLib.Tag tag = file.Tag;
                if (!string.IsNullOrEmpty(info.Title))
                    tag.Title = info.Title;
                if (!string.IsNullOrEmpty(info.Artist))
                    tag.Performers = new[] { info.Artist };
                if (!string.IsNullOrEmpty(info.Album))
                    tag.Album = info.Album;
                if (!string.IsNullOrEmpty(info.Genre))
                    tag.Genres = new[] { info.Genre };
                uint year;
                if (uint.TryParse(info.Year, out year))
                    tag.Year = year;
                if (info.Track > 0)
                    tag.Track = (uint)info.Track;
                if (!string.IsNullOrEmpty(info.Comment))
                    tag.Comment = info.Comment;

                string artwork = string.IsNullOrEmpty(info.ArtworkFileName) ? null : dlhpr.LocalPath(info.ArtworkFileName);
                if (info.AttachPicture && artwork != null && File.Exists(artwork))
                    tag.Pictures = new TagLib.IPicture[] { new TagLib.Picture(artwork) { Type = TagLib.PictureType.FrontCover } };

                file.Save();
            }
        }
    }
}
