using System;
using System.Collections.Generic;
using AlnoZa.dlhpr_extern;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The engine's data about one download list item: its job ids, streams, choice, output files
    /// and outcome. A playlist's info also holds its videos; CheckedSubItems follows the videos'
    /// check marks by itself.
    /// </summary>
    public class DliItemInfo
    {
        private List<DliItem> subItems;
        private List<DliItem> checkedSubItems;

        public DliItemInfo()
        {
        }

        public DliItemInfo(uint id, List<VssHelpers.StreamDef> streamDefs)
        {
            Id = id;
            StreamDefs = streamDefs;
        }

        /// <summary>
        /// The download helper's job id; ParentId is the playlist's job id for a playlist video.
        /// </summary>
        public uint Id { get; set; }
        public uint ParentId { get; set; }
        public uint DownloadVideoId { get; set; }
        public uint DownloadAudioId { get; set; }
        public ulong ConversionId { get; set; }

        public int UrlType { get; set; }
        public int UrlSubtype { get; set; }
        public int OriginalUrlSubtype { get; set; }
        public string OriginalUrl { get; set; }
        public string Cookies { get; set; }

        /// <summary>
        /// 1-based position of a video in its playlist.
        /// </summary>
        public int VideoIndex { get; set; }
        public int IndexToAddToFileName { get; set; }
        public int DefaultFormatForPlaylist { get; set; }
        public MediaFormatHelper.SortType LastSortType { get; set; }

        public bool BelongsToPlaylist { get; set; }
        public bool InfoDetectedSuccessfully { get; set; }
        public bool ItemsReadyToDownload { get; set; }
        public bool FullDownloadMode { get; set; }
        public bool DownloadDateShouldBePainted { get; set; }

        public string OutputFolder { get; set; }
        public string OutputFileNameAfterDownloading { get; set; }
        public string OutputFileNameAfterConversion { get; set; }
        public string[] CcUrls { get; set; }

        public uint LastError { get; set; }
        public string LastErrorMessage { get; set; }

        public DateTime UploadDate { get; set; }
        /// <summary>
        /// The upload date as the site gave it, when it could not be read as a date.
        /// </summary>
        public string UploadDateStr { get; set; }
        public DateTime DownloadDate { get; set; }
        public DateTime StartDownloadTime { get; set; }
        public DateTime StartConversionTime { get; set; }
        public TimeSpan DownloadTime { get; set; }
        public TimeSpan ConversionTime { get; set; }

        /// <summary>
        /// Current speed in KB/s.
        /// </summary>
        public double DownloadSpeed { get; set; }

        public List<VssHelpers.StreamDef> StreamDefs { get; set; }
        public ulong SelectedItemFileId { get; set; }
        public ConversionItem ConvItem { get; set; }

        /// <summary>
        /// A playlist's videos in list order; null until the first is added.
        /// </summary>
        public List<DliItem> SubItems
        {
            get { return subItems; }
        }

        /// <summary>
        /// The checked videos, in the order of SubItems; null until the first video is added. A
        /// change of a video's check mark replaces the list.
        /// </summary>
        public List<DliItem> CheckedSubItems
        {
            get { return checkedSubItems; }
        }

        /// <summary>
        /// Bytes to download: the chosen stream (with its audio when it is video only), or for a
        /// playlist the sum over its checked videos. Unknown sizes count as 0.
        /// </summary>
        public ulong SelectedVideosSize
        {
            get
            {
                if (subItems != null)
                {
                    ulong sum = 0;
                    foreach (DliItem item in checkedSubItems)
                    {
                        DliItemInfo info = item.UserData as DliItemInfo;
                        if (info != null)
                            sum += info.SelectedVideosSize;
                    }
                    return sum;
                }
                VssHelpers.StreamDef selected = GetSelectedFormat();
                if (selected == null)
                    return 0;
                VssHelpers.StreamDef audio = selected.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY ? GetBestAudioStream() : null;
                return VssHelpers.KnownSize(selected) + (audio != null ? VssHelpers.KnownSize(audio) : 0);
            }
        }

        public ulong TotalSize
        {
            get { return SelectedVideosSize; }
        }

        /// <summary>
        /// Seconds of play: a playlist's checked videos, or the chosen stream's length as the
        /// site gave it (approxDurationMs, kept in the stream's FormatId).
        /// </summary>
        public double TotalDuration
        {
            get
            {
                if (subItems != null)
                    return SelectedVideosDuration;
                VssHelpers.StreamDef selected = GetSelectedFormat();
                return selected != null && selected.FormatId > 0 ? selected.FormatId / 1000.0 : 0;
            }
        }

        /// <summary>
        /// Seconds of a playlist's checked videos.
        /// </summary>
        public double SelectedVideosDuration
        {
            get
            {
                double sum = 0;
                if (checkedSubItems != null)
                {
                    foreach (DliItem item in checkedSubItems)
                        sum += item.Duration;
                }
                return sum;
            }
        }

        /// <summary>
        /// True when every checked video of a playlist has its streams detected, so the sizes
        /// are final.
        /// </summary>
        public bool CheckedItemsReadyToDownload
        {
            get
            {
                if (checkedSubItems == null)
                    return ItemsReadyToDownload;
                foreach (DliItem item in checkedSubItems)
                {
                    DliItemInfo info = item.UserData as DliItemInfo;
                    if (info == null || !info.ItemsReadyToDownload)
                        return false;
                }
                return true;
            }
        }

        public void AddSubItem(DliItem item)
        {
            if (subItems == null)
            {
                subItems = new List<DliItem>();
                checkedSubItems = new List<DliItem>();
            }
            subItems.Add(item);
            if (item.Checked)
                checkedSubItems.Add(item);
            item.FieldUpdatedEventHandler += OnSubItemFieldUpdated;
        }

        private void OnSubItemFieldUpdated(object sender, FieldUpdatedEventArgs e)
        {
            if (e.FieldType != DliItem.FieldType.Checked)
                return;
            // A new list is made rather than the old one changed, so a thread walking the old
            // list is not disturbed.
            List<DliItem> list = new List<DliItem>();
            foreach (DliItem item in subItems)
            {
                if (item.Checked)
                    list.Add(item);
            }
            checkedSubItems = list;
        }

        public VssHelpers.StreamDef GetSelectedFormat()
        {
            return StreamDefs == null ? null : VssHelpers.GetStreamDefById(StreamDefs, SelectedItemFileId);
        }

        /// <summary>
        /// The audio-only streams, best (highest bitrate, then largest) first.
        /// </summary>
        public List<VssHelpers.StreamDef> GetAudioStreams()
        {
            List<VssHelpers.StreamDef> result = new List<VssHelpers.StreamDef>();
            if (StreamDefs == null)
                return result;
            foreach (VssHelpers.StreamDef stream in StreamDefs)
            {
                if (stream.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
                    result.Add(stream);
            }
            result.Sort((a, b) => a.Bitrate != b.Bitrate ? b.Bitrate.CompareTo(a.Bitrate) : VssHelpers.KnownSize(b).CompareTo(VssHelpers.KnownSize(a)));
            return result;
        }

        public VssHelpers.StreamDef GetBestAudioStream()
        {
            List<VssHelpers.StreamDef> audio = GetAudioStreams();
            return audio.Count > 0 ? audio[0] : null;
        }
    }
}
