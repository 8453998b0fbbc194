using System;
using System.Collections.Generic;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The engine's data about one download list item: its job id, streams, choice and outcome.
    /// </summary>
    public class DliItemInfo
    {
        public uint Id { get; set; }
        public int VideoIndex { get; set; }
        public DateTime UploadDate { get; set; }
        public DateTime DownloadDate { get; set; }
        public ulong SelectedItemFileId { get; set; }
        public List<VssHelpers.StreamDef> StreamDefs { get; set; }

        public VssHelpers.StreamDef GetSelectedFormat()
        {
            return StreamDefs.Find(s => s.Id == SelectedItemFileId);
        }
    }
}
