/*
 * Keeps the list view rows of a playlist's sub-items in step with the DliItem objects behind them,
 * and opens the playlist dialog. Each row holds its DliItem in Tag. The item's
 * FieldUpdatedEventHandler calls back into UpdateListViewItem, which finds the row by DliItemInfo
 * Id and rewrites one column. Check changes go the other way: OnListItemCheck can veto a toggle,
 * and OnListItemChecked writes the new value into the item and refreshes the select-all box. The
 * item-taking ShowDialog fills the fields (currentItem, playlistInfo and others) that the other
 * members read, so it has to run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;

using VideoDownloader;

namespace FreeAllDownload
{
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        /// <summary>
        /// Columns are title (the URL when there is no title), duration, estimated size and state,
        /// and UpdateListViewItem relies on these positions 0 to 3. A duration of 125 seconds shows
        /// as "00:02:05", and 0 or less shows as blank. Each call also subscribes this form to the
        /// item's field updates.
        /// </summary>
        private ListViewItem CreateListViewItem(DliItem item)
        {
            ListViewItem listItem;
            listItem = new ListViewItem();
            listItem.Tag = item;
            listItem.Text = string.IsNullOrEmpty(item.Title) ? item.Url : item.Title;
            listItem.SubItems.Add(item.Duration > 0 ? TimeSpan.FromSeconds(item.Duration).ToString() : "");
            listItem.SubItems.Add(item.EstimatedSize);
            listItem.SubItems.Add(item.State.ToString());
            listItem.Checked = item.Checked;
            item.FieldUpdatedEventHandler += new EventHandler<FieldUpdatedEventArgs>(OnItemFieldUpdated);
            itemListView.Items.Add(listItem);
            return listItem;
        }
        private void OnItemFieldUpdated(object sender, FieldUpdatedEventArgs e)
        {
            UpdateListViewItem(sender as DliItem, e.FieldType);
        }
        /// <summary>
        /// Does nothing while the form is hidden. it.UserData must be a DliItemInfo. Rows whose
        /// item has no DliItemInfo are skipped, and only the first row with a matching Id is
        /// changed.
        /// </summary>
        public void UpdateListViewItem(DliItem it, DliItem.FieldType type)
        {
            ulong itemId;
            ListViewItem listItem;
            DliItemInfo info;
            string stateText;
            IEnumerator enumerator;
            if (!Visible)
            {
                return;
            }
            itemId = (it.UserData as DliItemInfo).Id;
            enumerator = itemListView.Items.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    listItem = (ListViewItem)enumerator.Current;
                    info = (listItem.Tag as DliItem).UserData as DliItemInfo;
                    if (info == null)
                        continue;

                    if (info.Id != itemId)
                        continue;
                    switch (type)
                    {
                        case DliItem.FieldType.Checked:
                            // OnListItemChecked is detached while Checked is set from code, so the
                            // change does not come back through SetItemChecked and
                            // UpdateSelectAllState.
                            itemListView.ItemChecked -= new ItemCheckedEventHandler(OnListItemChecked);
                            listItem.Checked = it.Checked;
                            itemListView.ItemChecked += new ItemCheckedEventHandler(OnListItemChecked);
                            break;
                        case DliItem.FieldType.Duration:
                            listItem.SubItems[1].Text = it.Duration > 0 ? TimeSpan.FromSeconds(it.Duration).ToString() : "";
                            break;
                        case DliItem.FieldType.EstimatedSize:
                            listItem.SubItems[2].Text = it.EstimatedSize;
                            break;
                        case DliItem.FieldType.State:
                            stateText = it.State.ToString();
                            // While downloading, Progress is cast to int, so any fraction is
                            // dropped, for example 42.7 gives 42. Processing and converting pass
                            // Progress as is to a different format string.
                            if (it.State == DliItem.ItemState.Downloading)
                                stateText += string.Format(StringTable.StringTable.Get(44200), (int)it.Progress);
                            if (it.State == DliItem.ItemState.Processing || it.State == DliItem.ItemState.Converting)
                                stateText += string.Format(StringTable.StringTable.Get(44216), it.Progress);
                            listItem.SubItems[3].Text = stateText;
                            break;
                        case DliItem.FieldType.Title:
                            listItem.SubItems[0].Text = string.IsNullOrEmpty(it.Title) ? it.Url : it.Title;
                            break;
                        // These two field types leave the row unchanged, but the search still
                        // stops at the matching row.
                        case DliItem.FieldType.CheckedVideoCount:
                            break;
                        case DliItem.FieldType.Enabled:
                            break;
                    }
                    break;
                }
            }
            finally
            {
                // Disposes the enumerator in the same way a foreach loop would.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }
        private void OnListItemChecked(object sender, ItemCheckedEventArgs e)
        {
            DliItem item;
            item = e.Item.Tag as DliItem;
            SetItemChecked(item, e.Item.Checked);
            UpdateSelectAllState();
        }
        /// <summary>
        /// ItemCheck fires before the value changes, so setting NewValue back to CurrentValue
        /// cancels the toggle for failed, cancelled, completed or disabled items. Rows without a
        /// DliItem are left alone.
        /// </summary>
        private void OnListItemCheck(object sender, ItemCheckEventArgs e)
        {
            DliItem item;
            item = itemListView.Items[e.Index].Tag as DliItem;
            if (item == null)
                return;

            if (item.State == DliItem.ItemState.Failed || item.State == DliItem.ItemState.Cancelled || item.State == DliItem.ItemState.Completed)
            {
                e.NewValue = e.CurrentValue;
                return;
            }
            if (!item.Enabled)
            {
                e.NewValue = e.CurrentValue;
                return;
            }
        }
        /// <summary>
        /// Only the title, duration and size columns sort; clicking the state column (index 3) does
        /// nothing.
        /// </summary>
        private void OnColumnClick(object sender, ColumnClickEventArgs e)
        {
            switch (e.Column)
            {
                case 0:
                    SortItems(MediaFormatHelper.SortType.ByTitle);
                    break;
                case 1:
                    SortItems(MediaFormatHelper.SortType.ByDuration);
                    break;
                case 2:
                    SortItems(MediaFormatHelper.SortType.BySize);
                    break;
            }
        }
        /// <summary>
        /// Hides the base ShowDialog and returns Ignore without showing the form. The owner
        /// overload does the same, so callers have to use the overload that takes an item.
        /// </summary>
        public new DialogResult ShowDialog()
        {
            return DialogResult.Ignore;
        }
        /// <summary>
        /// Write-only, and it only forwards the value to downloadView.
        /// </summary>
        public bool Blind
        {
            set 
            {              
                downloadView.Blind = value;
            }
        }
        public new DialogResult ShowDialog(IWin32Window owner)
        {
            return ShowDialog();
        }
        /// <summary>
        /// All arguments are stored before the check. Returns Cancel without showing anything when
        /// the item has no DliItemInfo or is not a multi-item. AssignFileIndexes runs after the
        /// modal dialog closes, whatever the result was.
        /// </summary>
        public DialogResult ShowDialog(DliItem item, string strOutputFolder, IList<Preset> presets, Preset convPreset = null)
        {
            currentItem = item;
            conversionPreset = convPreset;
            outputFolder = strOutputFolder;
            presetList = presets;
            playlistInfo = currentItem.UserData as DliItemInfo;
            if (playlistInfo == null || !currentItem.IsMultiItem)
                return DialogResult.Cancel;
            isPartialDownload = !playlistInfo.FullDownloadMode;
            DialogResult result = base.ShowDialog();
            AssignFileIndexes();
            return result;
        }
        /// <summary>
        /// Only sub-items of the current playlist are disabled. playlistInfo must already be set by
        /// ShowDialog.
        /// </summary>
        public void DisableVideoItem(DliItem itemToDisable)
        {
            if (playlistInfo.SubItems.Contains(itemToDisable))
                itemToDisable.Enabled = false;
        }
        /// <summary>
        /// Membership is checked against downloadView.Items. Only Checked and Enabled are cleared,
        /// and State is not touched here.
        /// </summary>
        public void ChangeItemStateToFailed(DliItem failedItem)
        {
            if (downloadView.Items.Contains(failedItem))
            {
                failedItem.Checked = false;
                failedItem.Enabled = false;
            }
        }
        /// <summary>
        /// Small playlists use downloadView's selection. Large ones read the Tags of the selected
        /// list view rows, and a Tag that is not a DliItem adds null.
        /// </summary>
        public IList<DliItem> GetSelectedVideoItems()
        {
            IList<DliItem> selectedItems;
            if (!IsLargePlaylist())
                return downloadView.SelectedItems;

            selectedItems = new List<DliItem>();
            foreach (ListViewItem listItem in itemListView.SelectedItems)
                selectedItems.Add(listItem.Tag as DliItem);

            return selectedItems;
        }
        /// <summary>
        /// Adds a suffix to the name when the lower-cased extension contains a string-table value,
        /// then joins the name and the description through a format string.
        /// </summary>
        public static string FormatVideoFormatName(Preset preset)
        {
            string formatName;
            formatName = preset.Name;
            if (preset.Extension.ToLower().Contains(StringTable.StringTable.Get(44238)))
                formatName += StringTable.StringTable.Get(44248);

            return string.Format(StringTable.StringTable.Get(44254), formatName, preset.Description);
        }
        /// <summary>
        /// Failed unchecked items are not counted as unchecked. For example, 2 checked items plus 1
        /// failed unchecked item gives Checked. An empty playlist gives Unchecked. The loop stops
        /// as soon as both kinds have been seen.
        /// </summary>
        private void UpdateSelectAllState()
        {
            bool hasUnchecked, hasChecked;
            hasUnchecked = false;
            hasChecked = false;
            foreach (DliItem item in playlistInfo.SubItems)
            {
                if (item.Checked)
                    hasChecked = true;
                else if (item.State != DliItem.ItemState.Failed)
                    hasUnchecked = true;

                if (hasChecked && hasUnchecked)
                    break;
            }
            selectAllCheckBox.CheckState = hasChecked && hasUnchecked ? CheckState.Indeterminate : hasChecked ? CheckState.Checked : CheckState.Unchecked;
        }
        /// <summary>
        /// The size is re-estimated only while the playlist item is neither completed nor
        /// cancelled. A null CheckedSubItems counts as 0 checked. Layout is suspended while the
        /// status text is rebuilt.
        /// </summary>
        public void UpdateVideosInfo()
        {
            int totalCount;
            int checkedCount;
            SuspendLayout();
            if (currentItem.State != DliItem.ItemState.Completed && currentItem.State != DliItem.ItemState.Cancelled)
                DownloadHelpers.UpdateEstimatedSize(currentItem, isPartialDownload);
            totalCount = playlistInfo.SubItems.Count;
            checkedCount = playlistInfo.CheckedSubItems != null ? playlistInfo.CheckedSubItems.Count : 0;
            statusLabel.Text = string.Format(StringTable.StringTable.Get(44274), new object[] { checkedCount, StringTable.StringTable.Get(44292), totalCount, StringTable.StringTable.Get(44308), currentItem.EstimatedSize, StringTable.StringTable.Get(44322), GetFreeSpaceText() });
            ResumeLayout();
        }
        /// <summary>
        /// If a search is already running, setting isUpdatingResults makes its loop stop early, and
        /// this call then waits for the lock on playlistInfo, which is held through the scan and
        /// AddItemsToView.
        /// </summary>
        public void UpdateSearchResults()
        {
            DliItemInfo lockedInfo;
            if (isSearching)
                isUpdatingResults = true;

            lockedInfo = playlistInfo;
            Monitor.Enter(lockedInfo);
            try
            {
                List<DliItem> foundItems = new List<DliItem>();
                isSearching = true;
                foreach (DliItem item in playlistInfo.SubItems)
                {
                    // Case-insensitive substring match, with a null title treated as empty. Empty
                    // search text matches every item, because IndexOf of an empty string returns
                    // 0.
                    if ((item.Title ?? string.Empty).ToLower().IndexOf(searchBox.Text.ToLower()) >= 0)
                    {
                        foundItems.Add(item);
                        UpdateItemState(item);
                    }
                    if (isUpdatingResults)
                        break;
                }
                AddItemsToView(foundItems);
            }
            finally
            {
                Monitor.Exit(lockedInfo);
            }
            isSearching = false;
            isUpdatingResults = false;
        }
        /// <summary>
        /// Passes form activation on to downloadView.
        /// </summary>
        private void OnFormActivated(object sender, EventArgs e)
        {
            downloadView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
        }
    }
}
