using System;
using AlnoZa.dlhpr_extern;

namespace AlnoZa.Utils
{
    public static class MediaFormatHelper
    {
        /// <summary>
        /// The keys a list of items can be sorted by; ById is the default.
        /// </summary>
        public enum SortType
        {
            ById,
            ByTitle,
            ByDuration,
            BySize,
            ByUploadDate,
            ByDownloadDate
        }

        /// <summary>
        /// The kinds of entries of the popular menu.
        /// </summary>
        public enum PopularListCategory
        {
            Latest,
            LatestFunny
        }

        /// <summary>
        /// One entry of the popular menu: a channel or list address with its title, group and
        /// picture.
        /// </summary>
        public class PopularListItem
        {
            public PopularListItem(string url, string title, uint groupId, PopularListCategory category, string imageResourceName)
            {
                Url = url;
                Title = title;
                GroupId = groupId;
                Category = category;
                ImageResourceName = imageResourceName;
            }

            public string Url { get; set; }
            public string Title { get; set; }
            public uint GroupId { get; set; }
            public PopularListCategory Category { get; set; }
            public string ImageResourceName { get; set; }
        }

        /// <summary>
        /// The file extension (without the dot) a stream of the format is saved with.
        /// </summary>
        public static string fileExtensionByFormat(WebMediaFormatType format)
        {
            switch (format)
            {
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_FLV: return "flv";
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_3GP: return "3gp";
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_WEBM: return "webm";
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO: return "m4a";
                case WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG: return "jpg";
                default: return "mp4";
            }
        }

        /// <summary>
        /// The stream format that matches a file extension, with or without its dot; audio
        /// extensions give the audio format, anything unknown gives MEDIA_FORMAT_TYPE_UNKNOWN.
        /// </summary>
        public static WebMediaFormatType GetFormatByExt(string extension)
        {
            switch ((extension ?? "").Trim().TrimStart('.').ToLowerInvariant())
            {
                case "mp4":
                case "m4v":
                    return WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4;
                case "flv":
                    return WebMediaFormatType.MEDIA_FORMAT_TYPE_FLV;
                case "3gp":
                    return WebMediaFormatType.MEDIA_FORMAT_TYPE_3GP;
                case "webm":
                    return WebMediaFormatType.MEDIA_FORMAT_TYPE_WEBM;
                case "m4a":
                case "mp3":
                case "aac":
                case "ogg":
                case "wav":
                case "wma":
                case "flac":
                    return WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO;
                case "jpg":
                case "jpeg":
                    return WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG;
                default:
                    return WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN;
            }
        }
    }
}
