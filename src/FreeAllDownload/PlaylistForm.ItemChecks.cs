/*
 * Handles check changes and row button actions for the playlist's child items, along with the
 * menu, search and sort handlers. Every check change, whether bulk or for a single row, runs each
 * item through IsItemSelectable, which can pause an active download and ask the user before it
 * decides. After a change the control is invalidated, and UpdateVideosInfo and
 * UpdateSelectAllState refresh the totals and the select-all box. A single-row check also goes
 * through RefreshSelectionState, which may fire the start callback and disable selection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Utils;
using VideoDownloader;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        #region private

		private void OnPlaylistSelectAllClicked(Object sender, EventArgs e)
        {
			// The select-all checkbox's new state is applied to all sub-items of the playlist, not
			// just the visible rows.
			SetAllItemsChecked((sender as CheckBox).Checked, false);
        }

		private void InvertSelection(Object sender, EventArgs e)
		{
			// Items rejected by IsItemSelectable keep their state, so completed, failed and
			// cancelled items are never flipped.
			foreach (DliItem childItem in playlistInfo.SubItems)
				if (IsItemSelectable(childItem))
					childItem.Checked = !childItem.Checked;

			GetPlaylistControl().Invalidate();

			UpdateVideosInfo();

			UpdateSelectAllState();
		}

		private void CheckAllAvailableItems(Object sender, EventArgs e)
        {
			// For a large playlist the items come from the list view rows' tags; otherwise they
			// come from the download view's items.
			foreach (DliItem childItem in IsLargePlaylist() ? itemListView.Items.Cast<ListViewItem>().Select(row => row.Tag as DliItem) : downloadView.Items)
				if (IsItemSelectable(childItem))
					childItem.Checked = true;

			GetPlaylistControl().Invalidate();

            UpdateVideosInfo();

            UpdateSelectAllState();
        }

		private void SetAllItemsChecked(bool chk, bool bVisibleOnly = false)
		{
			// The handler is detached so the bulk loop does not raise ItemChecked once per item,
			// and it is attached again after the loop.
			if (itemListView.CheckBoxes)
				itemListView.ItemChecked -= OnListItemChecked;

		    // When bVisibleOnly is set, only GetSelectedVideoItems is changed; otherwise every
		    // sub-item of the playlist is.
		    IList<DliItem> items = (bVisibleOnly
				? GetSelectedVideoItems()
				: (IList<DliItem>)this.playlistInfo.SubItems);

			foreach (DliItem child in items)
				if (IsItemSelectable(child))
					child.Checked = chk;

			GetPlaylistControl().Invalidate();

			if (itemListView.CheckBoxes)
				itemListView.ItemChecked += OnListItemChecked;

			UpdateVideosInfo();

			UpdateSelectAllState();
		}

		private void OnRowAction(Object sender, Dl2View.RowActionEventArgs e)
		{
			DliItemInfo dii;

			switch(e.ActionType)
			{
				case ListItemActionType.CheckClicked:
				{
					SetItemChecked(e.Item, (bool)e.Param);

					UpdateSelectAllState();
					break;
				}
				case ListItemActionType.OutputFolderButtonClicked:
				{
					OpenItemOutputFolder(e.Item);
					break;
				}
				case ListItemActionType.FormatButtonClicked:
				{
					ShowItemContextMenu(e.Item);
					break;
				}
				case ListItemActionType.StartButtonClicked:
				{
					// A row without item info is ignored, and return leaves the handler straight
					// away.
					if(!DownloadHelpers.TryGetItemInfo(e.Item, out dii))
						return;

					// Start and pause each pass the current playlist item and the child's Id to
					// their callback.
					onItemIdAction(currentItem, dii.Id);
					break;
				}
                case ListItemActionType.PauseButtonClicked:
				{
					if(!DownloadHelpers.TryGetItemInfo(e.Item, out dii))
						return;

					if(onItemAction != null)
						onItemAction(currentItem, dii.Id);
					break;
				}
                case ListItemActionType.PlayButtonClicked:
				{
					if(!DownloadHelpers.TryGetItemInfo(e.Item, out dii))
						return;

					// The converted file is tried first, then the downloaded file; if neither
					// exists, nothing opens.
					string fileName = dii.OutputFileNameAfterConversion;

					if(!File.Exists(fileName))
						fileName = dii.OutputFileNameAfterDownloading;

					if(File.Exists(fileName))
						Process.Start(fileName);
					break;
				}
				case ListItemActionType.LearnMoreButtonClicked:
				{
					if(this.onLearnMoreAction != null)
						this.onLearnMoreAction(e.Item, 0);
					break;
				}

				default:
					break;
			}
		}

		/// <summary>
		/// Returns true only for states other than downloading, converting, paused, completed,
		/// failed and cancelled, such as Ready. For an active or paused item it returns false but
		/// sets Checked itself. A running item is paused through onItemAction while the yes/no
		/// prompt shows. Yes unchecks the item and leaves it paused; no checks it again and
		/// restarts it through onItemIdAction. An item that was already paused is neither paused
		/// nor restarted.
		/// </summary>
		private bool IsItemSelectable(DliItem item)
		{
			DliItemInfo dii;

			if (!DownloadHelpers.TryGetItemInfo(item, out dii))
				return false;

			if (item.State == DliItem.ItemState.Downloading
				|| item.State == DliItem.ItemState.Converting
				|| item.State == DliItem.ItemState.Paused)
			{
				bool bIsPaused = item.State == DliItem.ItemState.Paused;

				if (!bIsPaused && onItemAction != null)
					onItemAction(currentItem, dii.Id);

				string question = String.Format(StringTable.Get(44338), Environment.NewLine, Environment.NewLine);

				if (ShowYesNoQuestion(question))
				{
					item.Checked = false;
					return false;
				}

				if (!bIsPaused && onItemIdAction != null)
					onItemIdAction(currentItem, dii.Id);

				item.Checked = true;
				return false;
			}

			if (item.State == DliItem.ItemState.Completed)
				return false;

			if (item.State == DliItem.ItemState.Failed)
				return false;

			return item.State != DliItem.ItemState.Cancelled;
		}

		private void SetItemChecked(DliItem item, bool chk)
		{
			if (IsItemSelectable(item))
			{
				item.Checked = chk;

				// A newly checked Ready item takes the playlist's run state when the playlist is
				// checked: Paused if the playlist is paused, otherwise Pending.
				if (item.State == DliItem.ItemState.Ready && item.Checked && currentItem.Checked)
					item.State = (currentItem.State == DliItem.ItemState.Paused
						? DliItem.ItemState.Paused
						: DliItem.ItemState.Pending);
			}

			// Runs even when the item was not selectable, so the duration and totals still
			// refresh.
			RefreshSelectionState(chk);
		}

		private void RefreshSelectionState(bool eventualChecked)
		{
			// The selected videos' total duration is cast to int.
			currentItem.Duration = (int)playlistInfo.SelectedVideosDuration;

			bool bAnyChecked = false, bAnyDone = false;

			// Only unchecked completed items count as done, and the scan stops once both a checked
			// item and a done item have been seen.
			foreach (DliItem item in this.playlistInfo.SubItems)
			{
				if (item.Checked)
					bAnyChecked = true;
				else if (item.State == DliItem.ItemState.Completed)
					bAnyDone = true;

				if (bAnyChecked && bAnyDone)
					break;
			}

			// Example: no item is checked, one is completed, and the click unchecked a row; the
			// start callback then fires with 0 and selection is disabled.
			if (!bAnyChecked && !eventualChecked && bAnyDone)
			{
				if (onStartAction != null)
					onStartAction(currentItem, 0);

				SetSelectionEnabled(false);
			}

			UpdateVideosInfo();
		}

		private void OnMenuCheckAll(Object sender, EventArgs e)
		{
			SetAllItemsChecked(true, false);
		}

		private void OnMenuUncheckAll(Object sender, EventArgs e)
		{
			SetAllItemsChecked(false, false);
		}

		private void OnButtonCheckAll(Object sender, EventArgs e)
		{
			SetAllItemsChecked(true, false);
		}

		private void OnButtonUncheckAll(Object sender, EventArgs e)
		{
			SetAllItemsChecked(false, false);
		}

		private void OnSearchTextChanged(Object sender, EventArgs e)
		{
			lock (searchBox)
				UpdateSearchResults();
		}

		private void OnSearchKeyPress(Object sender, KeyPressEventArgs e)
		{
			// Backspace forces the search box to repaint.
			if (e.KeyChar == '\b')
				searchBox.Refresh();
		}

		private void OnSortById(Object sender, EventArgs e)
		{
			SortItems(MediaFormatHelper.SortType.ById);
		}

		private void OnSortByTitle(Object sender, EventArgs e)
		{
			SortItems(MediaFormatHelper.SortType.ByTitle);
		}

		private void OnSortByDuration(Object sender, EventArgs e)
		{
			SortItems(MediaFormatHelper.SortType.ByDuration);
		}

		private void OnSortBySize(Object sender, EventArgs e)
		{
			SortItems(MediaFormatHelper.SortType.BySize);
		}

		private void OnSortByUploadDate(Object sender, EventArgs e)
		{
			SortItems(MediaFormatHelper.SortType.ByUploadDate);
		}

		private void OnCheckVisibleClicked(Object sender, EventArgs e)
		{
			SetAllItemsChecked(true, true);
		}

		private void OnUncheckVisibleClicked(Object sender, EventArgs e)
		{
			SetAllItemsChecked(false, true);
		}

		/// <summary>
		/// Returns true at the first failed sub-item, and false for an empty list.
		/// </summary>
		private bool HasFailedItems()
		{
			foreach (DliItem item in this.playlistInfo.SubItems)
				if (item.State == DliItem.ItemState.Failed)
					return true;

			return false;
		}

	    #endregion
    };
};
