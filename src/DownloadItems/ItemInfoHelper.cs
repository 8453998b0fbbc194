using AlnoZa.Utils;

namespace DownloadItems
{
    internal static class ItemInfoHelper
    {
        /// <summary>
        /// The engine's info of a list item; false (info null) when the item is null or has none.
        /// </summary>
        public static bool TryGetInfo(DliItem item, out DliItemInfo info)
        {
            info = item != null ? item.UserData as DliItemInfo : null;
            return info != null;
        }
    }
}
