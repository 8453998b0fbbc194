/*
 * Orders StreamDef entries by format, frame size or byte size for sorting. Compare first computes
 * an ascending result from whichever criteria the three flags select, and a later enabled
 * criterion replaces an earlier result rather than breaking ties. It then applies the sort order,
 * which the constructor sets to descending. Two audio entries are compared by Size whatever the
 * flags say.
 */
using System;
using System.Collections.Generic;

using static AlnoZa.Utils.VssHelpers;
using AlnoZa.dlhpr_extern;
using SortOrder = System.Windows.Forms.SortOrder;
using System.Runtime.CompilerServices;

namespace Sorting
{
    partial class StreamDefComparer : IComparer<StreamDef>
    {
        /// <summary>
        /// Starts as SortOrder.None, for which Compare returns 0 for every pair; the constructor
        /// replaces it with Descending.
        /// </summary>
        private SortOrder sortOrder = default(SortOrder);
        private Boolean useFrameDimensions = default(Boolean);
        private Boolean useFileSize = default(Boolean);
        private Boolean useVideoFormat = default(Boolean);

        public Boolean UseFrameDimensions
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return this.useFrameDimensions; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { this.useFrameDimensions = value; }
        }

        public Boolean UseFileSize
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return this.useFileSize; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { this.useFileSize = value; }
        }

        public Boolean UseVideoFormat
        {
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            get { return this.useVideoFormat; }
            [MethodImplAttribute(MethodImplOptions.NoInlining)]
            set { this.useVideoFormat = value; }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal StreamDefComparer()
        {
            InitializeStartup();
            InitializeInstance(this);
            // With these defaults and UseVideoFormat off, entries are ordered by frame height and
            // then width, largest first.
            this.sortOrder = SortOrder.Descending;
            this.UseFileSize = true;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public Int32 Compare(StreamDef x, StreamDef y)
        {
            int iResult = 0;

            // Two audio entries are compared by Size only, and all three flags are ignored.
            if (x.VideoFormat == y.VideoFormat && x.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
            {
                if (x.Size < y.Size)
                    iResult = -1;
                else if (x.Size > y.Size)
                    iResult = 1;
                else
                    iResult = 0;
            }
            else if (this.UseVideoFormat)
            {
                // Differing formats are ordered by their numeric value; equal non-audio formats go
                // to the else branch.
                if (x.VideoFormat != y.VideoFormat || x.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
                {
                    // Among positive values the larger gets -1, so after the descending reversal
                    // the smaller sorts first. For example, x=2 and y=3 give 1, negated to -1, so
                    // x comes before y. An entry with format 0 ends up after the other entry.
                    if ((int)x.VideoFormat > 0 && (int)y.VideoFormat > 0)
                        iResult = (int)x.VideoFormat > (int)y.VideoFormat ? -1 : 1;
                    else
                        iResult = (int)x.VideoFormat == 0 ? -1 : 1;
                }
                else
                {
                    // This compares Size. If UseFileSize is also set, its FrameHeight comparison
                    // overwrites this result instead of breaking ties.
                    if (this.UseFrameDimensions)
                    {
                        if (x.Size < y.Size)
                            iResult = -1;
                        else if (x.Size > y.Size)
                            iResult = 1;
                        else
                            iResult = 0;
                    }

                    if (this.UseFileSize)
                    {
                        if (x.FrameHeight < y.FrameHeight)
                            iResult = -1;
                        else if (x.FrameHeight > y.FrameHeight)
                            iResult = 1;
                        else
                            iResult = 0;
                    }
                }
            }
            else
            {
                // Frame height decides first and width breaks ties. For example, 1280x720 against
                // 1920x1080 gives -1, which descending order turns into 1, so the 1080 entry sorts
                // first.
                if (this.UseFileSize)
                {
                    if (x.FrameHeight < y.FrameHeight)
                        iResult = -1;
                    else if (x.FrameHeight > y.FrameHeight)
                        iResult = 1;
                    else if (x.FrameWidth < y.FrameWidth)
                        iResult = -1;
                    else if (x.FrameWidth > y.FrameWidth)
                        iResult = 1;
                    else
                        iResult = 0;
                }

                // When this flag is set, the Size comparison replaces the frame result entirely.
                if (this.UseFrameDimensions)
                {
                    if (x.Size < y.Size)
                        iResult = -1;
                    else if (x.Size > y.Size)
                        iResult = 1;
                    else
                        iResult = 0;
                }
            }

            // Ascending keeps the result and Descending negates it; any other order makes every
            // pair compare equal.
            if (this.sortOrder == SortOrder.Ascending)
                return iResult;
            if (this.sortOrder == SortOrder.Descending)
                return -iResult;
            return 0;
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        internal static void InitializeStartup()
        {
            AppStartup.StartupInitializer.Initialize();
        }
    }
}
