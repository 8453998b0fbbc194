/*
 * Handles the media converter's progress, completion and error callbacks for download list items.
 * Each handler first marshals itself onto the UI thread, then finds the parent item and any
 * sub-item by conversion id, and ignores ids it cannot match. Single items are updated directly,
 * while multi-item parents track each sub-item. A parent's final test-log entry, and its optional
 * removal from the view, happen only for single items or for the last entry of CheckedSubItems.
 * Completion and error both end by checking AllItemsFinished. A playlist parser is also created
 * lazily and cached here.
 */
namespace FreeAllDownload
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using AlnoZa.Utils;
	using AlnoZa.AppFx;
	using AlnoZa.AppFxApi;
	using AlnoZa.VideoUtils;
	using System.IO;
	using VideoDownloader;

	public partial class Main : DvsMain
	{
		/// <summary>
		/// Builds the parser on first use and caches it in playlistParser, so later calls get the
		/// same instance with HandlePlaylistParsed already assigned as its completion handler.
		/// </summary>
		[MethodImpl (MethodImplOptions.NoInlining)]
		private PlaylistParser GetPlaylistParser ()
		{
			if (playlistParser != null) {
				return playlistParser;
			}
			playlistParser = new PlaylistParser (Log);
			playlistParser.completedEventHandler = HandlePlaylistParsed;
			return playlistParser;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnConversionProgress (ulong id, double progress)
		{
			// Converter events can arrive off the UI thread; Invoke re-runs this method
			// synchronously on the UI thread, and the return stops the body from running twice.
			if (InvokeRequired) {
				MediaConverter.OnProgressEventHandler method = OnConversionProgress;
				Invoke (method, new object[] {
					id,
					progress
				});
				return;
			}
			// Once this control is disposed, the update is dropped so no UI is touched.
			if (actionButton2.IsDisposed) {
				return;
			}
			// Only values in (0, 100] are applied: 0.0 or a negative report is dropped, 100.0 is
			// kept.
			if (progress <= 0.0 || progress > 100.0) {
				return;
			}
			DliItem parent;
			DliItem subItem;
			if (!TryFindItemByConversionId (id, out parent, out subItem)) {
				return;
			}
			if (parent.IsMultiItem) {
				subItem.State = DliItem.ItemState.Converting;
				subItem.Progress = (float)progress;
				// Parent progress is derived from its sub-items, taking the ConversionNeeded
				// preference into account; a negative result is clamped to 0 for Progress, while
				// the status text shows the unclamped value.
				float num = DownloadHelpers.CalculateItemProgress (parent, GetProvider ().getBool (PreferenceKeys.ConversionNeeded.ToString ()));
				parent.Progress = ((num > 0f) ? num : 0f);
				parent.Status = string.Format (StringTable.StringTable.Get (11140), num);
				parent.State = DliItem.ItemState.Processing;
				return;
			}
			// A single item stores the converter's percentage as is and refreshes overall
			// progress.
			parent.State = DliItem.ItemState.Converting;
			parent.Progress = (float)progress;
			UpdateProgress (false);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnConversionCompleted (ulong id)
		{
			if (InvokeRequired) {
				MediaConverter.OnCompletedEventHandler method = OnConversionCompleted;
				Invoke (method, new object[] {
					id
				});
				return;
			}
			DliItem parent;
			DliItem subItem;
			if (!TryFindItemByConversionId (id, out parent, out subItem)) {
				return;
			}
			// The parent's info is kept for the final last-sub-item check after both branches.
			DliItemInfo itemInfo = parent.UserData as DliItemInfo;
			if (parent.IsMultiItem) {
				DliItemInfo itemInfo2 = subItem.UserData as DliItemInfo;
				itemInfo2.ConversionTime = DateTime.Now - itemInfo2.StartConversionTime;
				WriteExtraDebugLog (subItem);
				if (GetProvider ().getBool (PreferenceKeys.DownloadSubtitles.ToString ())) {
					DownloadSubtitles (subItem);
				}
				subItem.State = DliItem.ItemState.Completed;
				StampDownloadDate (subItem);
				// Unless SaveOriginalFiles is set, the pre-conversion file is deleted; a failed
				// delete is only logged, so completion carries on.
				if (!GetProvider ().getBool (AlnoZa.AppFxApi.Defs.PN.SaveOriginalFiles.ToString ())) {
					try {
						File.Delete (itemInfo2.OutputFileNameAfterDownloading);
					} catch (Exception ex) {
						Log.Debug (string.Concat (StringTable.StringTable.Get (11158), itemInfo2.OutputFileNameAfterDownloading, StringTable.StringTable.Get (11226), ex.ToString ()));
					}
				}
				ApplyArtwork (subItem);
				WriteTestLog (subItem, TestResult.ConversionSuccess, true);
				// The parent view is refreshed only when this sub-item is the last checked one,
				// e.g. with 3 checked sub-items, only index 2 triggers it.
				int num = itemInfo.CheckedSubItems.IndexOf (subItem);
				if (num == itemInfo.CheckedSubItems.Count - 1) {
					UpdateItemView (parent);
				}
			} else {
				itemInfo.ConversionTime = DateTime.Now - itemInfo.StartConversionTime;
				WriteExtraDebugLog (parent);
				if (GetProvider ().getBool (PreferenceKeys.DownloadSubtitles.ToString ())) {
					DownloadSubtitles (parent);
				}
				// Only the single-item path increments completedCount here.
				completedCount++;
				parent.State = DliItem.ItemState.Completed;
				UpdateItemView (parent);
				StampDownloadDate (parent);
				ApplyArtwork (parent);
				if (!GetProvider ().getBool (AlnoZa.AppFxApi.Defs.PN.SaveOriginalFiles.ToString ())) {
					try {
						File.Delete (itemInfo.OutputFileNameAfterDownloading);
					} catch (Exception ex) {
						Log.Debug (string.Concat (StringTable.StringTable.Get (11232), itemInfo.OutputFileNameAfterDownloading, StringTable.StringTable.Get (11300), ex.ToString ()));
					}
				}
			}
			m_bShowOfferScreen = true;
			// Runs once per parent: always for single items, and for playlists only on the last
			// checked sub-item. If removing the item from the view throws, the test log records
			// false instead of true.
			if (!parent.IsMultiItem || itemInfo.CheckedSubItems.IndexOf (subItem) == itemInfo.CheckedSubItems.Count - 1) {
				TestResult result = parent.IsMultiItem ? TestResult.PlaylistCompleted : TestResult.DownloadSuccess;
				if (CommandLineHelper.RemoveUrlAfterProcessing) {
					try {
						RemoveItemsFromView (new List<DliItem> {
							parent
						});
						WriteTestLog (parent, result, true);
					} catch (Exception ex) {
						Log.Debug (string.Concat (StringTable.StringTable.Get (11306), ex.ToString ()));
						WriteTestLog (parent, result, false);
					}
				} else {
					WriteTestLog (parent, result, true);
				}
			}
			if (AllItemsFinished ()) {
				OnAllItemsFinished ();
			}
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private void OnConversionError (ulong id, int error)
		{
			if (InvokeRequired) {
				MediaConverter.OnErrorEventHandler method = OnConversionError;
				Invoke (method, new object[] {
					id,
					error
				});
				return;
			}
			DliItem parent;
			DliItem subitem;
			if (!TryFindItemByConversionId (id, out parent, out subitem)) {
				return;
			}
			DliItemInfo itemInfo = parent.UserData as DliItemInfo;
			if (parent.IsMultiItem) {
				DliItemInfo p0 = subitem.UserData as DliItemInfo;
				subitem.State = DliItem.ItemState.Completed;
				p0.LastError = (uint)error;
				// When there is no message for the error code, the generic unknown-error text is
				// used.
				string text = DownloadHelpers.GetErrorMessage (p0.LastError);
				if (string.IsNullOrEmpty (text)) {
					text = GetUnknownErrorText ();
				}
				p0.LastErrorMessage = text;
				DownloadHelpers.SetItemErrorStatus (subitem, p0.LastError, GetUnknownErrorText ());
				subitem.State = DliItem.ItemState.Failed;
				WriteTestLog (subitem, TestResult.ConversionFailed, true);
				// Here the refresh test compares the sub-item's index in SubItems with
				// parent.VideoCount.
				int num = itemInfo.SubItems.IndexOf (subitem);
				if (num == parent.VideoCount - 1) {
					UpdateItemView (parent);
				}
			} else {
				itemInfo.LastError = (uint)error;
				string text2 = DownloadHelpers.GetErrorMessage (itemInfo.LastError);
				if (string.IsNullOrEmpty (text2)) {
					text2 = GetUnknownErrorText ();
				}
				itemInfo.LastErrorMessage = text2;
				DownloadHelpers.SetItemErrorStatus (parent, itemInfo.LastError, GetUnknownErrorText ());
				parent.State = DliItem.ItemState.Failed;
			}
			if (!parent.IsMultiItem || itemInfo.CheckedSubItems.IndexOf (subitem) == itemInfo.CheckedSubItems.Count - 1) {
				// A playlist reports PlaylistCompleted even when its last sub-item failed.
				TestResult result = parent.IsMultiItem ? TestResult.PlaylistCompleted : TestResult.DownloadFailed;
				if (CommandLineHelper.RemoveUrlAfterProcessing) {
					try {
						RemoveItemsFromView (new List<DliItem> {
							parent
						});
						WriteTestLog (parent, result, true);
					} catch (Exception ex4) {
						Log.Debug (string.Concat (StringTable.StringTable.Get (11356), ex4.ToString ()));
						WriteTestLog (parent, result, false);
					}
				} else {
					WriteTestLog (parent, result, true);
				}
			}
			// Failure statistics are sent only when GetAdsLoaded returns true.
			if (GetAdsLoaded ()) {
				statistics_onConvertMediaItemFailed (error);
			}
			// Checked after every error, as after every completion, so the finished handler runs
			// as soon as no item is still pending.
			if (AllItemsFinished ()) {
				OnAllItemsFinished ();
			}
		}
	}
}
