using System.IO;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace TagAdapter
{
    /// <summary>
    /// Writes the tags of a converted or downloaded file through TagLib#. Empty fields leave the
    /// file's own values; the cover is attached when AttachPicture is set and ArtworkFileName names
    /// an existing picture. A file whose name tells no type is known by its first bytes; a file
    /// type TagLib# can't tag throws TagLib.UnsupportedFormatException.
    /// </summary>
    public class MediaTagsWriter : IMediaTagsWriter
    {
        public void Write(string path, ConversionInfo info)
        {
            using (TagLib.File file = Open(dlhpr.LocalPath(path)))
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
                {
                    var picture = new TagLib.Picture(artwork) { Type = TagLib.PictureType.FrontCover };
                    // A picture file whose name tells no type (a downloaded thumbnail) is known by its bytes.
                    if (picture.MimeType == "application/octet-stream" && picture.Data.Count > 4)
                        picture.MimeType = picture.Data[0] == 0xFF && picture.Data[1] == 0xD8 ? "image/jpeg"
                            : picture.Data[0] == 0x89 && picture.Data[1] == 'P' ? "image/png"
                            : picture.Data[0] == 'G' && picture.Data[1] == 'I' ? "image/gif"
                            : picture.Data[0] == 'B' && picture.Data[1] == 'M' ? "image/bmp" : picture.MimeType;
                    tag.Pictures = new TagLib.IPicture[] { picture };
                }

                file.Save();
            }
        }

        static TagLib.File Open(string path)
        {
            try
            {
                return TagLib.File.Create(path);
            }
            catch (TagLib.UnsupportedFormatException)
            {
                string type = TypeByContent(path);
                if (type == null)
                    throw;
                return TagLib.File.Create(path, type, TagLib.ReadStyle.Average);
            }
        }

        /// <summary>TagLib#'s type name for the file's first bytes, or null.</summary>
        static string TypeByContent(string path)
        {
            var head = new byte[12];
            using (FileStream stream = File.OpenRead(path))
                if (stream.Read(head, 0, head.Length) < head.Length)
                    return null;
            string text = System.Text.Encoding.ASCII.GetString(head);
            if (text.StartsWith("ID3") || (head[0] == 0xFF && (head[1] & 0xE0) == 0xE0))
                return "taglib/mp3";
            if (text.Substring(4, 4) == "ftyp")
                return "taglib/m4a";
            if (text.StartsWith("RIFF"))
                return text.Substring(8, 4) == "AVI " ? "taglib/avi" : "taglib/wav";
            if (text.StartsWith("OggS"))
                return "taglib/ogg";
            if (text.StartsWith("fLaC"))
                return "taglib/flac";
            if (head[0] == 0x1A && head[1] == 0x45 && head[2] == 0xDF && head[3] == 0xA3)
                return "taglib/mkv";
            if (head[0] == 0 && head[1] == 0 && head[2] == 1 && head[3] == 0xBA)
                return "taglib/mpg";
            return null;
        }
    }
}
