/*
 * Orders stream descriptions for sorting, by default putting the tallest frame first. Compare
 * picks a key from the three public flags and gets a -1, 0 or 1 result from one of the static
 * helpers. It then flips the sign of that result for descending order. A pair of audio streams is
 * always ranked by size, whatever the flags say.
 */
namespace FreeInstagramDownload
{
    using AlnoZa.Utils;
    using System.Collections.Generic;
    using System.Windows.Forms;

    internal class StreamDefComparer : IComparer<VssHelpers.StreamDef>
    {
        /// <summary>
        /// Compare returns the raw result for Ascending and negates it for Descending.
        /// </summary>
        private SortOrder sortOrder;
        private bool compareBySize;
        private bool compareByResolution;
        private bool compareByFormat;

        public bool CompareBySize
        {
            get
            {
                return this.compareBySize;
            }
            set
            {
                this.compareBySize = value;
            }
        }

        public bool CompareByResolution
        {
            get
            {
                return this.compareByResolution;
            }
            set
            {
                this.compareByResolution = value;
            }
        }

        public bool CompareByFormat
        {
            get
            {
                return this.compareByFormat;
            }
            set
            {
                this.compareByFormat = value;
            }
        }

        internal StreamDefComparer()
        {
            // Together with the next line, a new comparer ranks by resolution, largest first.
            this.sortOrder = SortOrder.Descending;
            this.CompareByResolution = true;
        }

        public int Compare(VssHelpers.StreamDef e, VssHelpers.StreamDef m)
        {
            int num = 0;
            // Two audio streams are ranked by size alone, before any flag is checked.
            if (e.VideoFormat == m.VideoFormat && e.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
            {
                num = CompareSize(e, m);
            }
            else if (this.CompareByFormat)
            {
                if (e.VideoFormat != m.VideoFormat)
                {
                    num = CompareFormat(e, m);
                }
                else
                {
                    if (this.CompareBySize)
                    {
                        num = CompareSize(e, m);
                    }
                    // Because this assignment comes last, the height result replaces the size
                    // result when both flags are set.
                    if (this.CompareByResolution)
                    {
                        num = CompareHeight(e, m);
                    }
                }
            }
            else
            {
                if (this.CompareByResolution)
                {
                    num = CompareHeight(e, m);
                    if (num == 0)
                    {
                        // Width only breaks ties between equal heights.
                        num = CompareWidth(e, m);
                    }
                }
                if (this.CompareBySize)
                {
                    // Assigned after the resolution result, so size decides whenever this flag is
                    // set.
                    num = CompareSize(e, m);
                }
            }

            // Example: heights 720 and 1080 give a raw -1, and Descending turns it into 1, so the
            // 1080 stream sorts first.
            if (this.sortOrder == SortOrder.Ascending)
            {
                return num;
            }
            if (this.sortOrder == SortOrder.Descending)
            {
                return -num;
            }
            return 0;
        }

        private static int CompareFormat(VssHelpers.StreamDef e, VssHelpers.StreamDef m)
        {
            int eFormat = (int) e.VideoFormat;
            int mFormat = (int) m.VideoFormat;
            // Compare calls this only for differing formats. If either value is zero or negative,
            // the first stream ranks lower when its own value is zero, and higher otherwise.
            if (eFormat <= 0 || mFormat <= 0)
            {
                return eFormat == 0 ? -1 : 1;
            }
            // A larger format value gives a raw -1, so after the descending flip that stream sorts
            // later.
            return eFormat > mFormat ? -1 : 1;
        }

        private static int CompareSize(VssHelpers.StreamDef e, VssHelpers.StreamDef m)
        {
            // Like the height and width helpers, this returns -1, 0 or 1 from a plain comparison.
            if (e.Size < m.Size)
            {
                return -1;
            }
            if (e.Size > m.Size)
            {
                return 1;
            }
            return 0;
        }

        private static int CompareHeight(VssHelpers.StreamDef e, VssHelpers.StreamDef m)
        {
            if (e.FrameHeight < m.FrameHeight)
            {
                return -1;
            }
            if (e.FrameHeight > m.FrameHeight)
            {
                return 1;
            }
            return 0;
        }

        private static int CompareWidth(VssHelpers.StreamDef e, VssHelpers.StreamDef m)
        {
            if (e.FrameWidth < m.FrameWidth)
            {
                return -1;
            }
            if (e.FrameWidth > m.FrameWidth)
            {
                return 1;
            }
            return 0;
        }
    }
}
