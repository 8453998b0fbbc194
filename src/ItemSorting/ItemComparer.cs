/*
 * Orders DliItem objects by the field chosen in SortType. Size, upload date, download date and
 * index come from the DliItemInfo in each item's UserData, while title and duration come from the
 * item itself. Each case first works out an ascending result, and the sort order is applied once
 * at the end. Callers set SortType and SortOrder before handing the comparer to a sort; a new
 * instance sorts by id, ascending.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using AlnoZa.Utils;

namespace ItemSorting
{
    class ItemComparer : System.Collections.Generic.IComparer<AlnoZa.Utils.DliItem>
    {
        /// <summary>
        /// Picks which switch case in Compare runs; a value with no case makes every pair compare
        /// equal.
        /// </summary>
        private MediaFormatHelper.SortType _sortType;
        /// <summary>
        /// Ascending keeps the raw result, Descending negates it, and any other value makes Compare
        /// return 0 for every pair.
        /// </summary>
        private SortOrder _sortOrder;

        internal ItemComparer()
        {
            _sortType = MediaFormatHelper.SortType.ById;
            _sortOrder = SortOrder.Ascending;
        }

        internal MediaFormatHelper.SortType SortType
        {
            get
            {
                return _sortType;
            }
            set
            {
                _sortType = value;
            }
        }

        internal SortOrder SortOrder
        {
            get
            {
                return _sortOrder;
            }
            set
            {
                _sortOrder = value;
            }
        }

        public int Compare(DliItem x, DliItem y)
        {
            int res = 0;
            DliItemInfo itemInfoX = null, itemInfoY = null;
            double duraX = 0, duraY = 0;
            ulong sizeX = 0, sizeY = 0;

            // The as casts give null when UserData holds something else, so the member reads in
            // the cases below would throw; each try block catches that and treats the pair as
            // equal.
            itemInfoX = x.UserData as DliItemInfo;
            itemInfoY = y.UserData as DliItemInfo;

            switch (this.SortType)
            {
                case MediaFormatHelper.SortType.BySize:
                    try
                    {
                        // The values are compared with explicit branches because subtracting two
                        // ulong values can never give a negative result.
                        sizeX = itemInfoX.GetSelectedFormat().Size;
                        sizeY = itemInfoY.GetSelectedFormat().Size;
                        if (sizeX < sizeY)
                            res = -1;
                        else if (sizeX > sizeY)
                            res = 1;
                        else
                            res = 0;
                    }
                    catch (Exception) { res = 0; }
                    break;

                case MediaFormatHelper.SortType.ByUploadDate:
                    try
                    {
                        res = itemInfoX.UploadDate.CompareTo(itemInfoY.UploadDate);
                    }
                    catch (Exception) { res = 0; }
                    break;

                case MediaFormatHelper.SortType.ByDownloadDate:
                    try
                    {
                        res = itemInfoX.DownloadDate.CompareTo(itemInfoY.DownloadDate);
                    }
                    catch (Exception) { res = 0; }
                    break;

                case MediaFormatHelper.SortType.ById:
                    try
                    {
                        res = itemInfoX.VideoIndex.CompareTo(itemInfoY.VideoIndex);
                    }
                    catch (Exception) { res = 0; }
                    break;

                case MediaFormatHelper.SortType.ByTitle:
                    // Titles use String.Compare, so a null title sorts before any string and two
                    // null titles count as equal.
                    if (CompareTitles(x.Title, y.Title) < 0)
                        res = -1;
                    else if (CompareTitles(x.Title, y.Title) > 0)
                        res = 1;
                    else
                        res = 0;
                    break;

                case MediaFormatHelper.SortType.ByDuration:
                    // If either duration is NaN, both tests fail and the pair is treated as equal.
                    duraX = x.Duration;
                    duraY = y.Duration;
                    if (duraX < duraY)
                        res = -1;
                    else if (duraX > duraY)
                        res = 1;
                    else
                        res = 0;
                    break;

                default:
                    res = 0;
                    break;
            }

            // Example: sizes 10 and 20 give res -1; Ascending returns -1, and Descending returns
            // 1, which puts the larger item first.
            if (SortOrder == SortOrder.Ascending)
                return res;
            if (SortOrder == SortOrder.Descending)
                return -res;
            return 0;
        }

        internal static int CompareTitles(object x, object y)
        {
            // Uses a culture-sensitive comparison under the current culture, not an ordinal one.
            return String.Compare((String)x, (String)y);
        }
    }
}
