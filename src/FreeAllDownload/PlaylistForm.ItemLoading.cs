/*
 * Fills the playlist dialog with its sub-items and keeps its checkboxes, select-all bar, search
 * box and format menus in step with whether the current item can still be edited. On load,
 * IsItemEditable decides editability, UpdateControlsState lays out the controls, and ReloadItems
 * pushes the items into one of two views: itemListView for large playlists, downloadView
 * otherwise. UpdateItemState locks each row by its download state as it is added. The right-click
 * menu is rebuilt per item from its stream definitions and reuses the presets submenu that
 * BuildPresetsMenu creates. The shared autoWidthEnabled flag must be set before
 * UpdateSelectAllState runs, because that method reads it to place the search box.
 */
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using VideoDownloader;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsItemEditable()
        {
            // The item stays editable only while it is not in a finished state (Completed,
            // Cancelled or Failed) and CheckHelperState also returns false for it.
            return currentItem.State != DliItem.ItemState.Completed && currentItem.State != DliItem.ItemState.Cancelled && currentItem.State != DliItem.ItemState.Failed && !CheckHelperState(currentItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPlaylistLoad(object sender, EventArgs e)
        {
            // The timer is stopped first so no periodic update runs while the views are being
            // filled.
            updateTimer.Enabled = false;
            bool editable = IsItemEditable();
            if (playlistInfo.SubItems == null)
            {
                return;
            }
            UpdateControlsState(editable);
            // An empty list forces editable to false, so the item checkboxes are switched off
            // further down even for an item that is still running.
            if (playlistInfo.SubItems == null || playlistInfo.SubItems.Count == 0)
            {
                editable = false;
                UpdateVideosInfo();
            }
            else
            {
                ReloadItems(playlistInfo.SubItems);
            }
            if (!editable)
            {
                SetItemChecksEnabled(false);
            }
            UpdateSelectAllState();
            if (IsLargePlaylist())
            {
                // Subscribed only after the list has been filled, so check changes made while
                // items are created do not reach OnListItemChecked.
                itemListView.ItemChecked += OnListItemChecked;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddItemsToView(IList<DliItem> items)
        {
            logWriter.Debug(StringTable.Get(44458));
            // Both views are cleared because only one of them is shown, and switching between them
            // must not leave stale rows behind.
            downloadView.Items.Clear();
            itemListView.Items.Clear();
            // Automatic refresh on count changes is turned off while adding; rows are repainted
            // explicitly instead.
            downloadView.RefreshUpdateOnItemCountChanged = false;
            for (int i = 0; i < items.Count; i++)
            {
                DliItem item = items[i];
                if (IsLargePlaylist())
                {
                    CreateListViewItem(item);
                    itemListView.Refresh();
                }
                else
                {
                    downloadView.Items.Add(item);
                    // Repaints once the visible rows are full or the last item arrives before
                    // that. With VisibleCount 10, a 30-item list repaints at i = 9; a 4-item list
                    // repaints at i = 3.
                    if (i == downloadView.VisibleCount - 1 || (i == items.Count - 1 && i < downloadView.VisibleCount))
                    {
                        downloadView.Refresh(justUpdateVisibleRows: true);
                    }
                }
                UpdateItemState(item);
                // Loading stops early once the dialog is hidden or already closed with OK or
                // Cancel, so a long list is not filled for a form the user has left.
                if (!Visible || DialogResult == DialogResult.OK || DialogResult == DialogResult.Cancel)
                {
                    return;
                }
            }
            downloadView.RefreshUpdateOnItemCountChanged = true;
            downloadView.Refresh(justUpdateVisibleRows: true);
            itemListView.Refresh();
            logWriter.Debug(StringTable.Get(44512));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReloadItems(IList<DliItem> items)
        {
            AddItemsToView(items);
            UpdateVideosInfo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateItemState(DliItem item)
        {
            // Items with no item info are left untouched.
            if (!DownloadHelpers.TryGetItemInfo(item, out _))
            {
                return;
            }
            switch (item.State)
            {
                case DliItem.ItemState.Completed:
                    item.Enabled = false;
                    // Completed items stay checked but locked; cancelled and failed ones are
                    // unchecked and locked; all others follow the playlist's editability.
                    item.Checked = true;
                    break;
                case DliItem.ItemState.Cancelled:
                case DliItem.ItemState.Failed:
                    item.Enabled = false;
                    item.Checked = false;
                    break;
                default:
                    item.Enabled = IsItemEditable();
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFreeSpaceText()
        {
            double num = 0.0;
            try
            {
                // The drive value is divided by 1024 three times, so 2147483648 becomes 2. Any
                // exception yields the alternate localized text instead of a number.
                num = FileUtils.GetFreeSpaceOnDriveEx(outputFolder) / 1024uL / 1024uL / 1024uL;
            }
            catch (Exception)
            {
                return GetLocalizedString(StringTable.Get(44564));
            }
            return GetLocalizedString(StringTable.Get(44576), num);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateControlsState(bool editable)
        {
            Text = currentItem.Title;
            // Must be set before UpdateSelectAllState below, which reads it to position the search
            // box.
            autoWidthEnabled = !editable;
            itemListView.Visible = IsLargePlaylist();
            downloadView.Visible = !IsLargePlaylist();
            UpdateSelectAllState(editable);
            UpdateVideosInfo();
            UpdateSelectAllState();
            RefillPresets(presets);
            tagsMenuItem.Visible = propsProvider.getBool(Defs.PN.TagsEditingEnabled.ToString());
            tagsSeparator.Visible = propsProvider.getBool(Defs.PN.TagsEditingEnabled.ToString());
            // Rebuilds presetsMenu, which BuildFormatMenu later attaches to the context menu.
            BuildPresetsMenu();
            CreateShowAllFormatsItem();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetItemChecksEnabled(bool enabled)
        {
            downloadView.SetChecksEnabled(enabled);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSelectAllState(bool enabled)
        {
            selectAllCheckBox.Enabled = enabled;
            selectAllCheckBox.Visible = enabled;
            statusLabel.Visible = enabled;
            // When autoWidthEnabled, the search box starts at the left edge; otherwise it starts
            // at defaultWidth and stretches to sizeLabel. With defaultWidth 120 and sizeLabel.Left
            // 500 the width is 380.
            GetSearchBox().Left = autoWidthEnabled ? 0 : defaultWidth;
            GetSearchBox().Width = sizeLabel.Left - GetSearchBox().Left;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSelectionEnabled(bool enabled)
        {
            // The flag is the inverse of selection, so disabling selection lets the search box
            // take the freed width.
            autoWidthEnabled = !enabled;
            SetItemChecksEnabled(enabled);
            UpdateSelectAllState(enabled);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DisableControls(ulong taskId)
        {
            // Only notifications for this playlist's own task id lock the selection; ids of other
            // tasks are ignored.
            if (playlistInfo.Id == taskId)
            {
                SetSelectionEnabled(enabled: false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowItemContextMenu(DliItem item)
        {
            // No menu is shown for an item without info or with no stream definitions to choose
            // from.
            if (!DownloadHelpers.TryGetItemInfo(item, out var info) || info.StreamDefs == null || info.StreamDefs.Count == 0)
            {
                return;
            }
            BuildFormatMenu(info);
            contextMenu.Show(downloadView.GetRowSpecialPoint(item));
            UpdateVideosInfo();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BuildFormatMenu(DliItemInfo info)
        {
            contextMenu.Items.Clear();
            // The info is stored on the menu so the click handlers can tell which item the chosen
            // format belongs to.
            contextMenu.Tag = info;
            VssHelpers.StreamDef selectedFormat = info.GetSelectedFormat();
            foreach (VssHelpers.StreamDef streamDef in info.StreamDefs)
            {
                ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(VssHelpers.StreamDefToLongString(streamDef, 0uL));
                toolStripMenuItem.Click += OnFormatSelected;
                toolStripMenuItem.Tag = streamDef;
                // The currently selected format is matched by Equals and shown checked.
                if (selectedFormat.Equals(streamDef))
                {
                    toolStripMenuItem.Checked = true;
                }
                contextMenu.Items.Add(toolStripMenuItem);
            }
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(presetsMenu);
            contextMenu.Items.Add(new ToolStripSeparator());
            contextMenu.Items.Add(showAllFormatsMenuItem);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ToolStripMenuItem BuildPresetsMenu()
        {
            presetsMenu = new ToolStripMenuItem(GetLocalizedString(StringTable.Get(93)));
            presetsMenu.DropDownItemClicked += OnFormatMenuItemClicked;
            presetsMenu.DropDownOpening += OnPresetsMenuOpening;
            // Preset names are looked up as resource keys; a missing or empty translation falls
            // back to the raw preset name.
            ResourceManager resourceManager = new ResourceManager(StringTable.Get(44598), typeof(CommonData).Assembly);
            foreach (Preset item in presetList)
            {
                string text = resourceManager.GetString(item.Name);
                ToolStripItem toolStripItem = presetsMenu.DropDownItems.Add(string.IsNullOrEmpty(text) ? item.Name : text);
                toolStripItem.Tag = item;
            }
            return presetsMenu;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPresetsMenuOpening(object sender, EventArgs e)
        {
            foreach (ToolStripItem toolStripItem in presetsMenu.DropDownItems)
            {
                (toolStripItem as ToolStripMenuItem).Checked = false;
            }
            // The DesiredVideoQuality setting is used as an index into the presets in list order;
            // when it is not below the item count, no entry is checked.
            int quality = propsProvider.getInt(Defs.PN.DesiredVideoQuality.ToString());
            if (presetsMenu.DropDownItems.Count > quality)
            {
                (presetsMenu.DropDownItems[quality] as ToolStripMenuItem).Checked = true;
            }
        }

        public event VoidDelegate setDefaultFormatClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                // Lock-free add: read the field, combine, and swap in only if no other thread
                // changed it meanwhile; otherwise retry with the new value. Handlers are stored in
                // refreshHandler.
                VoidDelegate voidDelegate = refreshHandler;
                VoidDelegate voidDelegate2;
                do
                {
                    voidDelegate2 = voidDelegate;
                    VoidDelegate value2 = (VoidDelegate)Delegate.Combine(voidDelegate2, value);
                    voidDelegate = System.Threading.Interlocked.CompareExchange(ref refreshHandler, value2, voidDelegate2);
                }
                while (voidDelegate != voidDelegate2);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                // Same compare-and-swap retry loop as add, using Delegate.Remove instead of
                // Combine.
                VoidDelegate voidDelegate = refreshHandler;
                VoidDelegate voidDelegate2;
                do
                {
                    voidDelegate2 = voidDelegate;
                    VoidDelegate value2 = (VoidDelegate)Delegate.Remove(voidDelegate2, value);
                    voidDelegate = System.Threading.Interlocked.CompareExchange(ref refreshHandler, value2, voidDelegate2);
                }
                while (voidDelegate != voidDelegate2);
            }
        }
    }
}
