/*
 * Orders DliItem entries by one key, chosen through SortBy, and a direction, chosen through Order.
 * Compare reads size, upload date, download date and id from each item's UserData as a
 * DliItemInfo, and reads duration and title from the item itself. Each DliItemInfo read sits in a
 * try, so a pair whose read throws counts as equal, as when UserData is not a DliItemInfo. The raw
 * result is kept for ascending and negated for descending.
 */
namespace FreeInstagramDownload {
    using System.Collections.Generic;
    using AlnoZa.Utils;
    using System.Windows.Forms;
    using System.Runtime.CompilerServices;

    partial class DliItemComparer : IComparer<DliItem> {
        SortOrder sortOrder;
        MediaFormatHelper.SortType sortType;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal DliItemComparer() {
            AppStartup.StartupInitializer.Initialize();
            InitializeInstance(this);
            // A new comparer sorts ascending by Id until SortBy or Order is changed.
            Order = SortOrder.Ascending;
            SortBy = MediaFormatHelper.SortType.ById;
        }

        internal MediaFormatHelper.SortType SortBy {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return sortType;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                sortType = value;
            }
        }

        internal SortOrder Order {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                return sortOrder;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                sortOrder = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(DliItem e, DliItem m) {
            DliItemInfo x = e.UserData as DliItemInfo;
            DliItemInfo y = m.UserData as DliItemInfo;
            int result;
            switch (SortBy) {
             case MediaFormatHelper.SortType.BySize:
              try
              {
                  ulong sizeX = x.GetSelectedFormat().Size;
                  ulong sizeY = y.GetSelectedFormat().Size;
                  // Explicit comparisons give -1, 0 or 1 for the unsigned sizes: sizes 100 and 200
                  // give -1, which becomes 1 when the order is descending.
                  if (sizeX < sizeY)
                      result = -1;
                  else if (sizeX > sizeY)
                      result = 1;
                  else
                      result = 0;
              }
              catch (System.Exception) { result = 0; }
              break;
             case MediaFormatHelper.SortType.ByUploadDate:
              try
              {
                  System.DateTime uploadDate = x.UploadDate;
                  result = uploadDate.CompareTo(y.UploadDate);
              }
              catch (System.Exception) { result = 0; }
              break;
             case MediaFormatHelper.SortType.ByDownloadDate:
              try
              {
                  System.DateTime downloadDate = x.DownloadDate;
                  result = downloadDate.CompareTo(y.DownloadDate);
              }
              catch (System.Exception) { result = 0; }
              break;
             case MediaFormatHelper.SortType.ByDuration:
              // Duration is read without a try. A NaN duration fails both tests below, so it
              // compares equal to every other item.
              double durationX = e.Duration;
              double durationY = m.Duration;
              if (durationX < durationY)
                  result = -1;
              else if (durationX > durationY)
                  result = 1;
              else
                  result = 0;
              break;
             case MediaFormatHelper.SortType.ById:
              try
              {
                  uint id = x.Id;
                  result = id.CompareTo(y.Id);
              }
              catch (System.Exception) { result = 0; }
              break;
             case MediaFormatHelper.SortType.ByTitle:
              // string.Compare sorts a null title before any non-null title, and equal titles fall
              // through to 0.
              if (string.Compare(e.Title, m.Title) < 0)
                  result = -1;
              else if (string.Compare(e.Title, m.Title) > 0)
                  result = 1;
              else
                  result = 0;
              break;
             // Sort types without a case leave every pair equal, so the list keeps no order.
             default:
              result = 0;
              break;
            }

            if (Order == SortOrder.Ascending)
                return result;
            if (Order == SortOrder.Descending)
                return -result;
            // SortOrder.None, or any other value, makes every pair equal whatever the key.
            return 0;
        }
    }
}
