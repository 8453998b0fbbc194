/*
 * Event handlers for the playlist form. They scroll the list to the current item, check only the
 * subitems whose output file is not yet on disk, pass failed item URLs or the selected items to
 * callbacks, and detach item-update handlers on close. When a callback field is null, its command
 * does nothing.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls.AdaptiveBalloon;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using VideoDownloader;

namespace FreeAllDownload
{
	public partial class PlaylistForm : LocalizableForm, IPlaylist
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ScrollToCurrent(object e, EventArgs m)
		{
			this.downloadView.JumpToCurrent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyFileNames(object e, EventArgs m)
		{
			// With no checked-subitem list there is nothing to adjust. Otherwise every subitem is
			// re-evaluated, not just the checked ones.
			if ((this.currentItem.UserData as DliItemInfo).CheckedSubItems == null)
			{
				return;
			}
			string text = (this.currentItem.UserData as DliItemInfo).OutputFolder;
			foreach (DliItem current in (this.currentItem.UserData as DliItemInfo).SubItems)
			{
				// Builds the same output path the download would use, from the output folder,
				// conversion preset extension and index setting.
				string text2 = Path.Combine(text, (string)DownloadHelpers.BuildOutputFileName(this.propsProvider, current, this.conversionPreset.Extension, (this.currentItem.UserData as DliItemInfo).IndexToAddToFileName, true));
				// An existing file unchecks the item, so already downloaded items are skipped.
				this.SetItemChecked(current, !File.Exists(text2));
			}
			// Bulk changes can leave the select-all box stale.
			this.UpdateSelectAllState();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SendItemUrls(object e, EventArgs m)
		{
			if (this.redownloadHandler != null)
			{
				foreach (DliItem current in this.playlistInfo.SubItems)
				{
					// Only failed items are handed back for another download.
					if (current.State == DliItem.ItemState.Failed)
					{
						this.redownloadHandler(current.Url);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void NotifyItemsSelected(object e, EventArgs m)
		{
			if (this.itemsSelectedHandler != null)
			{
				this.itemsSelectedHandler(this.GetSelectedVideoItems());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnFormClosing(object e, FormClosingEventArgs m)
		{
			foreach (DliItem current in this.playlistInfo.SubItems)
			{
				// Removing the handler stops items from calling back into the closing form.
				current.FieldUpdatedEventHandler -= new EventHandler<FieldUpdatedEventArgs>(this.OnItemFieldUpdated);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
