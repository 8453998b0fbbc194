/*
 * Starts, pauses and resumes download items by moving each item and its checked sub-items between
 * states such as Ready, Enqueued, Downloading, Processing and Paused. AddDownloadItem checks disk
 * space first, then either enqueues and queues a new item or resumes a paused one. Pausing and
 * resuming call the download helper, then PauseSubItems (on a zero result only) or RequeueItem
 * brings the item's states back into line.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AlnoZa.AppFx;
using static AlnoZa.AppFxApi.Defs;
using AlnoZa.Utils;
using VideoDownloader;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
	public partial class Main : DvsMain
	{
		/// <summary>
		/// The m output carries the bytes needed: the item's own selected size, or, when e is null,
		/// the total for every item not Completed, Failed or Cancelled whose info can be read. An
		/// item whose info can't be read counts as fitting.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasEnoughDiskSpace(DliItem e, out ulong m)
		{
			DliItemInfo dliItemInfo = null;
			m = 0UL;
			if (e != null)
			{
				if (!DownloadHelpers.TryGetItemInfo(e, out dliItemInfo))
				{
					return true;
				}
				m = dliItemInfo.SelectedVideosSize;
			}
			else
			{
				foreach (DliItem current in downloadView.Items)
				{
					if (current.State == DliItem.ItemState.Completed || current.State == DliItem.ItemState.Failed || current.State == DliItem.ItemState.Cancelled)
					{
						continue;
					}
					if (DownloadHelpers.TryGetItemInfo(current, out dliItemInfo))
					{
						m += dliItemInfo.SelectedVideosSize;
					}
				}
			}
			ulong freeSpace;
			if (e != null && dliItemInfo != null)
			{
				freeSpace = FileUtils.GetFreeSpaceOnDriveEx(dliItemInfo.OutputFolder);
			}
			else
			{
				freeSpace = FileUtils.GetFreeSpaceOnDriveEx(getOutputFolder());
			}
			// A zero free-space reading resets the output folder setting to the default folder,
			// and the space is measured again there.
			if (freeSpace == 0UL)
			{
				GetProvider().set(PN.OutputFolder.ToString(), defaultOutputFolder);
				freeSpace = FileUtils.GetFreeSpaceOnDriveEx(getOutputFolder());
			}
			// The comparison is strict: with 500 bytes free and 500 needed, the result is false.
			return freeSpace > m;
		}

		/// <summary>
		/// Accepts any info, null included.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool AcceptItemInfo(DliItemInfo e)
		{
			return true;
		}

		/// <summary>
		/// When space is short, it shows the needed size and the output drive root and stops.
		/// Otherwise a Ready or PreReady item is enqueued and then queued, and a Paused one is
		/// resumed. Items in any other state are still added to queuedItems and refreshed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddDownloadItem(DliItem e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(17116));
			}
			ulong m;
			if (!this.HasEnoughDiskSpace(e, out m))
			{
				System.Windows.Forms.MessageBox.Show(string.Format(GetLocalizedString(StringTable.Get(17150), StringTable.Get(17158)), FormatByteSize(m, false), GetDirectoryRootPath(getOutputFolder())), GetAppTitle(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				// Only e is cleared when space runs out; other downloads are kept.
				this.ClearAllDownloads(e);
				return;
			}
			if (e.State == DliItem.ItemState.PreReady || e.State == DliItem.ItemState.Ready)
			{
				this.EnqueueItem(e);
				this.QueueItem(e, false);
			}
			else if (e.State == DliItem.ItemState.Paused)
			{
				this.ResumeItems(e);
			}
			this.queuedItems.Add(e);
			this.RefreshItemStatus(e);
		}

		/// <summary>
		/// The item becomes Enqueued whatever its state. For a multi-item, only checked sub-items
		/// that are Ready move; other sub-item states stay.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EnqueueItem(DliItem e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(17164));
			}
			e.State = DliItem.ItemState.Enqueued;
			if (!e.IsMultiItem)
			{
				return;
			}
			DliItemInfo dliItemInfo;
			if (!DownloadHelpers.TryGetItemInfo(e, out dliItemInfo) || dliItemInfo.SubItems == null)
			{
				return;
			}
			foreach (DliItem current in dliItemInfo.CheckedSubItems)
			{
				if (current.State == DliItem.ItemState.Ready)
				{
					current.State = DliItem.ItemState.Enqueued;
				}
			}
		}

		/// <summary>
		/// A nonzero result from PauseItem leaves states as the caller set them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PauseDownload(DliItem e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(17224));
			}
			int result = this.GetDownloadHelper().PauseItem(e);
			if (result == 0)
			{
				this.PauseSubItems(e);
			}
		}

		/// <summary>
		/// Here m is an item id, not a size. For a multi-item with readable info, only the matching
		/// sub-item is paused, and only if it is Downloading; otherwise e itself is paused if it is
		/// Downloading.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PauseSelectedItems(DliItem e, ulong m)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(17276));
			}
			DliItemInfo dliItemInfo;
			if (m > 0UL && DownloadHelpers.TryGetItemInfo(e, out dliItemInfo) && e.IsMultiItem)
			{
				DliItem dliItem;
				if (DownloadHelpers.TryFindItemById(m, dliItemInfo.SubItems, out dliItem) && dliItem.State == DliItem.ItemState.Downloading)
				{
					dliItem.State = DliItem.ItemState.Paused;
					this.PauseDownload(dliItem);
				}
				return;
			}
			if (e.State == DliItem.ItemState.Downloading)
			{
				e.State = DliItem.ItemState.Paused;
				this.PauseDownload(e);
			}
		}

		/// <summary>
		/// For example, a playlist with checked sub-items that are Downloading, Enqueued and
		/// Completed ends with them Paused, Ready and Completed. Items of the default kind change
		/// only their own state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void PauseSubItems(DliItem e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(17342));
			}
			if (e.State == DliItem.ItemState.Downloading || e.State == DliItem.ItemState.Processing || e.State == DliItem.ItemState.Enqueued)
			{
				e.State = DliItem.ItemState.Paused;
			}
			if (e.Kind == default(DliItem.ItemKind))
			{
				return;
			}
			DliItemInfo dliItemInfo;
			if (!DownloadHelpers.TryGetItemInfo(e, out dliItemInfo) || dliItemInfo.SubItems == null)
			{
				return;
			}
			foreach (DliItem current in dliItemInfo.CheckedSubItems)
			{
				if (current.State == DliItem.ItemState.Downloading)
				{
					current.State = DliItem.ItemState.Paused;
				}
				else if (current.State == DliItem.ItemState.Enqueued)
				{
					current.State = DliItem.ItemState.Ready;
				}
			}
		}

		/// <summary>
		/// RequeueItem runs whatever ResumeItem returns; a nonzero result is only logged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ResumeDownload(DliItem e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(17396));
			}
			int result = this.GetDownloadHelper().ResumeItem(e);
			this.RequeueItem(e);
			if (result != 0)
			{
				Log.Debug(string.Format(StringTable.Get(17450), result));
			}
		}

		/// <summary>
		/// As in PauseSelectedItems, m is a sub-item id. The item is set to Downloading before
		/// ResumeDownload, so RequeueItem's Paused branch does not fire for a default-kind item.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ResumeSelectedItems(DliItem e, ulong m)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(17500));
			}
			DliItemInfo dliItemInfo;
			if (m > 0UL && DownloadHelpers.TryGetItemInfo(e, out dliItemInfo) && e.IsMultiItem)
			{
				DliItem dliItem;
				if (DownloadHelpers.TryFindItemById(m, dliItemInfo.SubItems, out dliItem) && dliItem.State == DliItem.ItemState.Paused)
				{
					dliItem.State = DliItem.ItemState.Downloading;
					this.ResumeDownload(dliItem);
					// The pause dropped the playlist's task, so its checked videos still queued follow.
					foreach (DliItem owed in dliItemInfo.CheckedSubItems)
					{
						if (owed.State == DliItem.ItemState.Enqueued)
						{
							this.GetDownloadHelper().AddTask(owed, VideoDownloadHelper.Mode.Download, -1);
						}
					}
				}
				return;
			}
			if (e.State == DliItem.ItemState.Paused)
			{
				e.State = DliItem.ItemState.Downloading;
				this.ResumeDownload(e);
			}
		}

		/// <summary>
		/// Reverses the sub-item mapping of PauseSubItems: Paused goes to Downloading and Ready
		/// goes to Enqueued. An item of any other than the default kind is itself set to
		/// Processing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RequeueItem(DliItem e)
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.Get(17568));
			}
			if (e.Kind == default(DliItem.ItemKind))
			{
				if (e.State == DliItem.ItemState.Paused)
				{
					e.State = DliItem.ItemState.Downloading;
				}
				else if (e.State == DliItem.ItemState.Ready)
				{
					e.State = DliItem.ItemState.Enqueued;
				}
				return;
			}
			e.State = DliItem.ItemState.Processing;
			DliItemInfo dliItemInfo;
			if (!DownloadHelpers.TryGetItemInfo(e, out dliItemInfo) || dliItemInfo.SubItems == null)
			{
				return;
			}
			foreach (DliItem current in dliItemInfo.CheckedSubItems)
			{
				if (current.State == DliItem.ItemState.Paused)
				{
					current.State = DliItem.ItemState.Downloading;
				}
				else if (current.State == DliItem.ItemState.Ready)
				{
					current.State = DliItem.ItemState.Enqueued;
				}
			}
		}
	}
}
