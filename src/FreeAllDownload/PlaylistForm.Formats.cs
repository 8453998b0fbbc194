/*
 * Handles the format and sorting menus of the playlist form, working on the entries in
 * playlistInfo.SubItems, each of which carries a DliItemInfo in UserData. Picking a stream from
 * the context menu looks up the entry by Id, stores the chosen stream and refreshes its format and
 * size text, unless the entry is downloading, converting or paused. Picking a quality preset
 * stores the menu position as a property and asks the owner to refresh. Sorting keeps one shared
 * comparer, flips its direction on a repeated choice and reorders the view and both item lists
 * under syncRoot.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.Utils;
using AlnoZa.AppFx;
using AlnoZa.AppFx.Resources;
using System.Collections;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using ItemSorting;
namespace FreeAllDownload
{
    /// <summary>
    /// Позволяет пользователю отметить видеозаписи из одного или нескольких плейлистов и скачать их.
    /// </summary>
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        /// <summary>
        /// Событие - запрос на показ страницы со всеми форматаи для конкретного файла.
        /// </summary>
        public event TaskActionClickDelegate showAllFormatsClick
        {
            // The event only forwards subscriptions to the showAllFormatsClickHandler field, which
            // OnShowAllFormatsItemClick invokes.
            add { showAllFormatsClickHandler += value; }
            remove { showAllFormatsClickHandler -= value; }
        }

        /// <summary>
        /// Raises the request for the current playlist item and the Id of the entry whose context
        /// menu is open, taken from contextMenu.Tag.
        /// </summary>
        private void OnShowAllFormatsItemClick(object sender, EventArgs e)
        {
            if (showAllFormatsClickHandler != null)
                showAllFormatsClickHandler(currentItem, (contextMenu.Tag as DliItemInfo).Id);
        }

        /// <summary>
        /// Choosing the preset that is already checked does nothing, so no refresh is triggered.
        /// </summary>
        void OnFormatMenuItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if ((e.ClickedItem as ToolStripMenuItem).Checked)
                return;

            if (refreshHandler != null)
            {
                // The stored quality is the clicked item's position in presetsMenu, so reordering
                // that menu changes what saved values mean.
                propsProvider.set(
                        AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString(),
                        presetsMenu.DropDownItems.IndexOf(e.ClickedItem));
                refreshHandler();
            }
        }

        /// <summary>
        /// Keeps the new item in showAllFormatsMenuItem as well as returning it.
        /// </summary>
        private ToolStripMenuItem CreateShowAllFormatsItem()
        {
            showAllFormatsMenuItem = new ToolStripMenuItem(SR.GetString("SelectFormat"));
            showAllFormatsMenuItem.Click += new EventHandler(OnShowAllFormatsItemClick);

            return showAllFormatsMenuItem;
        }

        /// <summary>
        /// Returns silently when the menu has no entry attached, or the sender is not a menu item
        /// or has no Tag; otherwise the Tag's StreamDef Id is the stream to apply.
        /// </summary>
        private void OnFormatSelected(object sender, EventArgs e)
        {
            DliItemInfo item = contextMenu.Tag as DliItemInfo;
            ulong id = 0ul;

            if (item == null)
                return;

            if ((sender as ToolStripMenuItem) == null)
                return;

            if ((sender as ToolStripMenuItem).Tag == null)
                return;

            id = (((sender as ToolStripMenuItem).Tag as
                    AlnoZa.Utils.VssHelpers.StreamDef).Id);

            ApplySelectedFormat(item, id);
        }

        /// <summary>
        /// The id argument plays no part in the lookup, which uses itemInfo.Id. A found entry is
        /// refused while downloading, converting or paused, so its format cannot change mid-work.
        /// </summary>
        private bool TryFindItem(DliItemInfo itemInfo, ulong id, out DliItem dli)
        {
            if (!FindSubItemById(itemInfo.Id, out dli))
                return false;

            if (dli.State == DliItem.ItemState.Downloading)
                return false;
            if (dli.State == DliItem.ItemState.Converting)
                return false;
            if (dli.State == DliItem.ItemState.Paused)
                return false;

            return true;
        }

        private void ApplySelectedFormat(DliItemInfo itemInfo, ulong id)
        {
            DliItem newSelectedFormatDli;
            if (TryFindItem(itemInfo, id, out newSelectedFormatDli))
            {
                // An id of 0 keeps the earlier stream choice but still rewrites the format and
                // size text from GetSelectedFormat.
                if (id > 0)
                {
                    itemInfo.SelectedItemFileId = id;
                }

                newSelectedFormatDli.SelectedFormat = AlnoZa.Utils.VssHelpers.StreamDefToLongString(
                        itemInfo.GetSelectedFormat(), 0);
                newSelectedFormatDli.EstimatedSize = AlnoZa.Utils.VssHelpers.GetStreamSizeStr(
                        itemInfo.GetSelectedFormat(), 0);
            }

            // Runs even when the entry was refused, so duration and video info are refreshed on
            // every call.
            currentItem.Duration = (int)playlistInfo.SelectedVideosDuration;
            UpdateVideosInfo();
        }

        /// <summary>
        /// Linear scan; the first entry whose Id matches wins, and dli is null when the result is
        /// false.
        /// </summary>
        private bool FindSubItemById(ulong p, out DliItem dli)
        {
            dli = null;
            foreach (DliItem item in playlistInfo.SubItems)
            {
                if ((item.UserData as DliItemInfo).Id == p)
                {
                    dli = item;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A preset matches when a stream has the video format implied by the preset's extension
        /// and the DR standard derived from its height. Entries without info or streams are
        /// skipped.
        /// </summary>
        private bool MatchesAnyStream(Preset preset)
        {
            foreach (DliItem item in playlistInfo.SubItems)
            {
                DliItemInfo info = item.UserData as DliItemInfo;
                if (info == null || info.StreamDefs == null)
                    continue;

                foreach (VssHelpers.StreamDef stream in info.StreamDefs)
                {
                    if (MediaFormatHelper.GetFormatByExt(preset.Extension) != stream.VideoFormat)
                        continue;
                    if (VssHelpers.GetDRStandard((uint)preset.VideoHeight) != stream.DRStandard)
                        continue;
                    return true;
                }
            }
            return false;
        }

        private bool AddFormatItemsIfNeeded()
        {
            // The first preset is always added, so the count is at least one once this line
            // succeeds. Example: presetList A, B, C with only C matching a stream gives presets A,
            // C.
            presets.Add(presetList[0]);

            IEnumerator vsFormatsEnumerator = presetList.GetEnumerator();
            while (vsFormatsEnumerator.MoveNext())
            {
                Preset vsFormat = (Preset)vsFormatsEnumerator.Current;

                if (!MatchesAnyStream(vsFormat))
                    continue;

                // Prevents duplicates, including the first preset when it also matches.
                if (presets.IndexOf(vsFormat) >= 0)
                    continue;

                presets.Add(vsFormat);
            }

            int count = presets.Count;
            return count != 0;
        }

        /// <summary>
        /// Created once and reused, so sort type and direction carry over between calls.
        /// </summary>
        private ItemComparer GetSortComparer()
        {
            if (sortComparer == null)
                sortComparer = new ItemComparer();
            return sortComparer;
        }

        private void SortItems(MediaFormatHelper.SortType sortType)
        {
            foreach (ToolStripMenuItem item in sortMenu.DropDownItems)
            {
                // Menu position must equal the integer value of the sort type for the check mark
                // to land on the right item.
                item.Checked = (sortMenu.DropDownItems.IndexOf(item) == (int)sortType);
            }

            (currentItem.UserData as DliItemInfo).LastSortType = sortType;

            lock (syncRoot)
            {
                // Choosing the same non-default type again toggles direction: X gives ascending, X
                // again descending. The default type is never toggled and always sorts ascending.
                if (GetSortComparer().SortType == sortType &&
                        sortType != default(MediaFormatHelper.SortType)) // Revert sort direction
                {
                    GetSortComparer().SortOrder = GetSortComparer().SortOrder == SortOrder.Ascending ?
                                                 SortOrder.Descending : SortOrder.Ascending;
                }
                else
                {
                    GetSortComparer().SortType = sortType;
                    GetSortComparer().SortOrder = SortOrder.Ascending;
                }

                logWriter.Debug("Sorting format '" + sortType + "' with order '" +
                        GetSortComparer().SortOrder);

                List<DliItem> items = CopySubItems();
                items.Sort(GetSortComparer());
                AddItemsToView(items);
                // Sorting both lists with the same comparer keeps them in the order shown in the
                // view.
                playlistInfo.SubItems.Sort(GetSortComparer());
                playlistInfo.CheckedSubItems.Sort(GetSortComparer());
            }
        }

        /// <summary>
        /// Numbers only checked entries, in current SubItems order: checked, unchecked, checked
        /// gives 0, none, 1.
        /// </summary>
        private void AssignFileIndexes()
        {
            int convertIndex = 0;
            foreach (DliItem item in playlistInfo.SubItems)
            {
                if (!item.Checked)
                    continue;

                (item.UserData as DliItemInfo).IndexToAddToFileName = convertIndex++;
            }
        }

        /// <summary>
        /// Returns a new list holding the same item references.
        /// </summary>
        private List<DliItem> CopySubItems()
        {
            List<DliItem> list = new List<DliItem>();
            foreach (DliItem item in playlistInfo.SubItems)
            {
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Restores the check mark from the current item's LastSortType, since the sort menu is
        /// shared across items.
        /// </summary>
        private void OnSortMenuOpening(object sender, EventArgs e)
        {
            foreach (ToolStripMenuItem item in
                 sortMenu.DropDownItems)
            {
                item.Checked = (sortMenu.DropDownItems.IndexOf(item) ==
                        (int)(currentItem.UserData as DliItemInfo).LastSortType);
            }

            downloadMenuItem.Enabled = playlistInfo.ItemsReadyToDownload;
            downloadAllMenuItem.Enabled = playlistInfo.ItemsReadyToDownload;
        }
    }
}
