using System.Collections.Generic;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Where a cover picture came from.
    /// </summary>
    public enum ArtworkType
    {
        None,
        Original,
        FromYoutube,
        FrameAsArtwork
    }

    /// <summary>
    /// The cover pictures known for a file, by origin, and which of them is to be written.
    /// </summary>
    public class ArtworkCollection
    {
        public ArtworkCollection()
        {
            Items = new Dictionary<ArtworkType, string>();
        }

        public ArtworkCollection(ArtworkCollection other)
        {
            Items = new Dictionary<ArtworkType, string>(other.Items);
            UsableArtwork = other.UsableArtwork;
        }

        public IDictionary<ArtworkType, string> Items { get; private set; }

        public ArtworkType UsableArtwork { get; set; }

        /// <summary>
        /// Sets the picture file of the given origin, replacing an earlier one.
        /// </summary>
        public void Add(ArtworkType type, string fileName)
        {
            Items[type] = fileName;
        }

        /// <summary>
        /// The file of UsableArtwork, or null when there is none of that origin.
        /// </summary>
        public string GetUsableArtworkFile()
        {
            string fileName;
            return Items.TryGetValue(UsableArtwork, out fileName) ? fileName : null;
        }
    }

    /// <summary>
    /// The tags written into a media file.
    /// </summary>
    public class TagsInfo
    {
        public TagsInfo()
        {
            Artworks = new ArtworkCollection();
        }

        public TagsInfo(TagsInfo other)
        {
            Artist = other.Artist;
            Title = other.Title;
            Album = other.Album;
            Genre = other.Genre;
            Year = other.Year;
            Comment = other.Comment;
            Track = other.Track;
            ArtworkFileName = other.ArtworkFileName;
            Artworks = new ArtworkCollection(other.Artworks);
        }

        public string Artist { get; set; }
        public string Title { get; set; }
        public string Album { get; set; }
        public string Genre { get; set; }
        public string Year { get; set; }
        public string Comment { get; set; }
        public int Track { get; set; }
        public ArtworkCollection Artworks { get; private set; }

        /// <summary>
        /// The picture file that goes into the file's tags.
        /// </summary>
        public string ArtworkFileName { get; set; }
    }

    /// <summary>
    /// The tags of one converted file, and whether its cover picture is attached.
    /// </summary>
    public class ConversionInfo : TagsInfo
    {
        public ConversionInfo()
        {
        }

        public ConversionInfo(ConversionInfo other)
            : base(other)
        {
            AttachPicture = other.AttachPicture;
        }

        public bool AttachPicture { get; set; }
    }

    /// <summary>
    /// The choices of the tags dialog that apply to a whole playlist.
    /// </summary>
    public class TagsFormStateData
    {
        public TagsFormStateData()
        {
        }

        public TagsFormStateData(TagsFormStateData other)
        {
            AutoNumberTracks = other.AutoNumberTracks;
            UseYear = other.UseYear;
            UseTitle = other.UseTitle;
        }

        public bool AutoNumberTracks { get; set; }
        public bool UseYear { get; set; }
        public bool UseTitle { get; set; }
    }

    /// <summary>
    /// One file to convert: its input and output paths, its tags (Info) and the tags dialog's
    /// state for it.
    /// </summary>
    public class ConversionItem
    {
        public ConversionItem(string inFilePath, string outFilePath, object info, object userData, TagsFormStateData stateData)
        {
            InFilePath = inFilePath;
            OutFilePath = outFilePath;
            Info = info;
            UserData = userData;
            StateData = stateData;
        }

        public string InFilePath { get; set; }
        public string OutFilePath { get; set; }
        public object Info { get; set; }
        public object UserData { get; set; }
        public TagsFormStateData StateData { get; set; }
    }
}
