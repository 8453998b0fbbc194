/*
 * Orders stream definitions, with the final result always negated because sortOrder is set only in
 * the constructor, to Descending. Two audio-format streams are compared by size alone. For other
 * pairs, ByFrameWidth chooses between two branches. One branch groups streams by format value
 * first and then compares size or height. The other compares height with width as a tie-break, and
 * then size.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace StreamSorting
{
    class StreamComparer : System.Collections.Generic.IComparer<AlnoZa.Utils.VssHelpers.StreamDef>
    {
        private SortOrder sortOrder;

        /// <summary>
        /// In both branches, when this flag and ByFrameHeight are both set, the check that runs
        /// later replaces the earlier result rather than breaking its tie.
        /// </summary>
        public bool ByVideoFormat { get; set; }
        public bool ByFrameHeight { get; set; }
        public bool ByFrameWidth { get; set; }

        internal StreamComparer()
        {
            sortOrder = SortOrder.Descending;
            ByFrameHeight = true;
        }

        public int Compare(AlnoZa.Utils.VssHelpers.StreamDef x, AlnoZa.Utils.VssHelpers.StreamDef y)
        {
            int res = 0;
            // This is the enum's zero value and marks a stream with no format.
            var noFormat = default(AlnoZa.dlhpr_extern.WebMediaFormatType);

            if (x.VideoFormat == y.VideoFormat && x.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
            {
                if (x.Size < y.Size)
                    res = -1;
                else if (x.Size > y.Size)
                    res = 1;
                else
                    res = 0;
            }
            else if (ByFrameWidth)
            {
                if (x.VideoFormat != y.VideoFormat)
                {
                    // A format at or below zero ranks lowest. Otherwise a larger format gives -1.
                    // Example: formats 3 and 2 give -1, which is negated to 1, so the format-3
                    // stream is placed after the format-2 one.
                    if (x.VideoFormat <= noFormat || y.VideoFormat <= noFormat)
                        res = x.VideoFormat == noFormat ? -1 : 1;
                    else
                        res = x.VideoFormat > y.VideoFormat ? -1 : 1;
                }
                else
                {
                    if (ByVideoFormat)
                    {
                        if (x.Size < y.Size)
                            res = -1;
                        else if (x.Size > y.Size)
                            res = 1;
                        else
                            res = 0;
                    }
                    // This runs after the size check, so with both flags set the height result
                    // decides.
                    if (ByFrameHeight)
                    {
                        if (x.FrameHeight < y.FrameHeight)
                            res = -1;
                        else if (x.FrameHeight > y.FrameHeight)
                            res = 1;
                        else
                            res = 0;
                    }
                }
            }
            else
            {
                if (ByFrameHeight)
                {
                    // Example: heights 1080 and 720 give 1, which is negated to -1, so the taller
                    // stream comes first; equal heights fall back to width.
                    if (x.FrameHeight < y.FrameHeight)
                        res = -1;
                    else if (x.FrameHeight > y.FrameHeight)
                        res = 1;
                    else if (x.FrameWidth < y.FrameWidth)
                        res = -1;
                    else if (x.FrameWidth > y.FrameWidth)
                        res = 1;
                    else
                        res = 0;
                }
                // This runs after the height check, so with both flags set the size result
                // overrides height.
                if (ByVideoFormat)
                {
                    if (x.Size < y.Size)
                        res = -1;
                    else if (x.Size > y.Size)
                        res = 1;
                    else
                        res = 0;
                }
            }

            if (sortOrder == SortOrder.Ascending)
                return res;
            if (sortOrder == SortOrder.Descending)
                return -res;
            return 0;
        }
    }
}
