/*
 * Builds the context menu of stream formats for a download item, and applies the chosen format
 * back to that item; the file also holds several form event handlers. PopulateStreamMenu stores
 * the item info in contextMenu.Tag and each format entry's StreamDef in that entry's Tag. The
 * click handler reads both Tags and passes the stream Id to UpdateItemStreamInfo, so the menu must
 * be populated before a click can do anything.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		private void PopulateStreamMenu(DliItemInfo DliInfo)
		{
			contextMenu.Items.Clear();
			contextMenu.Tag = DliInfo;

			VssHelpers.StreamDef selectedStream = DliInfo.GetSelectedFormat();
			VssHelpers.StreamDef audioStream = DliInfo.GetBestAudioStream();
			// The best audio stream's size is passed to every format label; with no audio stream
			// it is 0.
			long sizeEstimated = audioStream != null ? (long)audioStream.Size : 0;
			ulong DliSize = (ulong)sizeEstimated;

			foreach (VssHelpers.StreamDef Stream in DliInfo.StreamDefs)
			{
				ToolStripMenuItem fileFormatContextMenuItem = new ToolStripMenuItem(
					VssHelpers.StreamDefToLongString(Stream, DliSize));

				fileFormatContextMenuItem.Click += new EventHandler(fileFormatContextMenu_Click);
				fileFormatContextMenuItem.Tag = Stream;

				// Only the entry equal to the currently selected format is checked.
				if (selectedStream.Equals(Stream))
				{
					fileFormatContextMenuItem.Checked = true;
				}
				contextMenu.Items.Add(fileFormatContextMenuItem);
			}

			// Clear removed the shared audio and subtitle items, so each rebuild adds them again
			// after the format entries.
			contextMenu.Items.Add(new ToolStripSeparator());
			contextMenu.Items.Add(audioMenuItem);
			contextMenu.Items.Add(new ToolStripSeparator());
			contextMenu.Items.Add(subtitleMenuItem);
		}

		private void fileFormatContextMenu_Click(object sender, EventArgs e)
		{
			// If the Tag set by PopulateStreamMenu is not a DliItemInfo, the click does nothing.
			DliItemInfo DliInfo = contextMenu.Tag as DliItemInfo;
			if (DliInfo != null)
			{
				if (sender is ToolStripMenuItem &&
					(sender as ToolStripMenuItem).Tag != null)
				{
					ulong ItemFileId = ((sender as ToolStripMenuItem).Tag as VssHelpers.StreamDef).Id;
					UpdateItemStreamInfo(DliInfo, ItemFileId);
				}
			}
		}

		private void OnMainFormLoad2(object o, EventArgs e)
		{
			if (Log.IsDebugEnabled)
				Log.Debug("[function trace] ===> CheckProcessData");
			bool Cancelled;
			// If cancellation was requested, the handler returns before the banner and the
			// downloads start.
			CheckCancelRequested(out Cancelled);

			if (Cancelled)
				return;

			bannerShown = true;
			getBannerParamsAndShowBannerInThread(100);
			StartDownloads(null);
		}

		private void OnOpenFolderClick(object sender, EventArgs e)
		{
			if (addButton.Enabled == false)
				return;

			if (!Clipboard.ContainsText())
				return;

			// The whole clipboard text goes to ProcessUrls as it is.
			string url = Clipboard.GetText();
			ProcessUrls(url, false, false, true, false, false);
		}

		private void OnProgressReset(object sender, EventArgs e)
		{
			if (Log.IsDebugEnabled)
				Log.Debug("[function trace] ===> isVisibleChangedHandler");
			// Clearing bannerShown lets the banner be shown again later.
			bannerShown = false;
			changeProgressState(UIProgressState.NoProgress);
			ClearAllDownloads(null);
		}

		#region ContextMenu
		private void UpdateItemStreamInfo(DliItemInfo DliInfo, ulong ItemFileId)
		{
			if (Log.IsDebugEnabled)
				Log.Debug("[function trace] ==> SetSelectedFormatForItem");
			DliItem DliInfo_item;
			// If no list item matches the info's Id, nothing changes.
			if (TryFindItemById(DliInfo.Id, out DliInfo_item) == false)
				return;
			VssHelpers.StreamDef audioStream = DliInfo.GetBestAudioStream();
			long SizeEstimated;
			SizeEstimated = audioStream != null ? (long)audioStream.Size : 0;
			UInt64 DliSize;
			DliSize = (UInt64)SizeEstimated;

			// An item that is downloading keeps its format; the size computed above is then
			// unused.
			if (DliInfo_item.State == DliItem.ItemState.Downloading)
				return;

			// The Id is set first so that both GetSelectedFormat calls below return the new
			// choice.
			DliInfo.SelectedItemFileId = ItemFileId;
			DliInfo_item.SelectedFormat = VssHelpers.StreamDefToLongString(DliInfo.GetSelectedFormat(), DliSize);
			DliInfo_item.EstimatedSize = VssHelpers.GetStreamSizeStr(DliInfo.GetSelectedFormat(), DliSize);

			if (Log.IsDebugEnabled)
				Log.Debug("[function trace] <== SetSelectedFormatForItem");
		}

		private string JoinParts(string msg, string temp, string url)
		{
			string[] strArray = new string[]
			{
				msg,
				temp,
				" ",
				url,
				"."
			};
			// For example, ("Error", ":", "x") gives "Error: x.".
			return string.Concat(strArray);
		}

		private string SerializeStorableProps(PropsProvider dp)
		{
			string ret = "";
			IList<string> keys = dp.StorableKeys;
			for (int i = 0; i < keys.Count; i++)
			{
				string str = dp.getAsString(keys[i]);

				// Pairs are appended with no separator, so keys a and b with values 1 and 2 give
				// a="1">b="2">; an empty key list gives "".
				ret += keys[i] + "=\"" + str + "\">";
			}
			return ret;
		}
		#endregion ContextMenu
	}
}
