/*
 * Handles shutdown, fills tag fields on the conversion info of downloaded items, numbers tracks,
 * gathers and reassigns conversion infos, asks the extender about cancellation, keeps the
 * autostart registry value in line with the preference, and counts queue items. Each DliItem keeps
 * its data in UserData as a DliItemInfo. A multi-item holds sub-items, each with its own ConvItem.
 * CollectConversionInfos gathers infos in view order. ApplyConversionInfos hands a list back out
 * in the same running order across the selected items, so the order of the list decides which item
 * gets which info.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using VideoDownloader;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
	public partial class Main : DvsMain
	{
		#region Cleanup
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RunShutdown()
		{
			if (DvsMain.Log.IsTraceEnabled)
			{
				DvsMain.Log.Trace("In OnFormClosing");
			}

			// Set before any helper is closed, so the flag is already true while the rest of the
			// teardown runs.
			isClosing = true;

			if (downloadHelper != null)
			{
				downloadHelper.Close();
			}

			if (audioHelper != null)
			{
				audioHelper.Close();
			}

			refreshTimer.Stop();

			if (workerThread != null && workerThread.IsAlive)
			{
				workerThread.Abort();
			}

			StopQueue(downloadQueue);
			SaveQueue(downloadQueue);

			// Both scans take the output folder preference and true, and their results are
			// discarded.
			DownloadHelpers.CountPatternMatchesInDirectory(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()), true);
			DownloadHelpers.CountPatternMatchesInFiles(GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString()), true);

			ReleaseResources();

			// The value returned by reactivating system sleep is only logged.
			int sleepResult = SysUtils.ActivateSystemSleep();
			DvsMain.Log.Debug(string.Format(StringTable.Get(20460), sleepResult));
		}
		#endregion

		#region Starting Convert
		/// <summary>
		/// Works on every item in the view, not just the selected ones, and reads the three
		/// preferences again for each info.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateItemTags()
		{
			ConversionInfo conv_item_src;
			foreach (DliItem item in downloadView.Items)
			{
				// A multi-item whose SubItems is null falls to the else branch and is tagged
				// through its own ConvItem.
				if (item.IsMultiItem && (item.UserData as DliItemInfo).SubItems != null)
				{
					foreach (DliItem sub_item in (item.UserData as DliItemInfo).SubItems)
					{
						if ((sub_item.UserData as DliItemInfo).ConvItem != null)
						{
							ConversionInfo conv_item_dest = ((sub_item.UserData as DliItemInfo).ConvItem.Info) as ConversionInfo;
							if (conv_item_dest != null)
							{
								// With UseYTTitle off, the title is cleared to an empty string
								// rather than left unchanged.
								conv_item_dest.Title = GetProvider().getBool(PreferenceKeys.UseYTTitle.ToString()) ? sub_item.Title : "";
								conv_item_dest.Year = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.WriteCurrentYearToTags.ToString()) ? DateTime.Now.Year.ToString() : "";
								conv_item_dest.AttachPicture = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AddArtwork.ToString());
							}
						}
					}
				}
				else
				{
					if (((item.UserData as DliItemInfo).ConvItem != null))
					{
						conv_item_src = ((item.UserData as DliItemInfo).ConvItem.Info) as ConversionInfo;
						if (conv_item_src != null)
						{
							conv_item_src.Title = GetProvider().getBool(PreferenceKeys.UseYTTitle.ToString()) ? item.Title : "";
							conv_item_src.Year = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.WriteCurrentYearToTags.ToString()) ? DateTime.Now.Year.ToString() : "";
							conv_item_src.AttachPicture = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AddArtwork.ToString());
						}
					}
				}
			}
		}

		/// <summary>
		/// Numbers the collected infos in order. With three infos and AutoNumberTracks on they get
		/// 1, 2, 3; with it off, all three get 1. The state data returned by the collection step is
		/// ignored here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void NumberTracks()
		{
			IList<DliItem> convItems = new List<DliItem>();
			foreach (DliItem item in downloadView.Items)
			{
				convItems.Add(item);
			}
			TagsFormStateData stateData;
			IList<ConversionInfo> conv_infos = CollectConversionInfos(convItems, out stateData);
			int trackNum = 1;
			foreach (ConversionInfo conv_info in conv_infos)
			{
				conv_info.Track = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AutoNumberTracks.ToString()) ? trackNum++ : 1;
			}
		}
		
		/// <summary>
		/// Items are skipped unless they are Completed or Ready. For multi-items, only checked
		/// sub-items contribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IList<ConversionInfo> CollectConversionInfos(IList<DliItem> convItems, out TagsFormStateData stateData)
		{
			if (DvsMain.Log.IsDebugEnabled)
			{
				DvsMain.Log.Debug("GetSelectedConvItems");
			}

			List<ConversionInfo> conv_items = new List<ConversionInfo>();
			stateData = null;

			// When the list holds exactly one multi-item with a ConvItem, its existing StateData
			// object is returned and changed in place, not copied.
			if((convItems.Count == 1) && convItems[0].IsMultiItem && ((((convItems[0].UserData) as DliItemInfo).ConvItem) != null))
			{
				stateData = (((convItems[0].UserData) as DliItemInfo).ConvItem).StateData;
				stateData.AutoNumberTracks = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.AutoNumberTracks.ToString());
				stateData.UseYear = GetProvider().getBool(AlnoZa.AppFxApi.Defs.PN.WriteCurrentYearToTags.ToString());
				stateData.UseTitle = GetProvider().getBool(PreferenceKeys.UseYTTitle.ToString());
			}

			foreach (DliItem item in convItems)
			{
				if (((item.State == AlnoZa.Utils.DliItem.ItemState.Completed) || (item.State == AlnoZa.Utils.DliItem.ItemState.Ready)))
				{
					if (item.IsMultiItem)
					{
						foreach (DliItem sub_item in ((item.UserData as DliItemInfo).CheckedSubItems))
						{
							if (((sub_item.UserData as DliItemInfo).ConvItem) != null)
							{
								ConversionInfo conv_item = (((sub_item.UserData as DliItemInfo).ConvItem).Info) as ConversionInfo;
								if (conv_item != null)
								{
									conv_items.Add(conv_item);
								}
							}
						}
						// Skips the multi-item's own ConvItem, so only sub-item infos are
						// collected for it.
						continue;
					}

					if (((item.UserData as DliItemInfo).ConvItem) != null)
					{
						ConversionInfo conv_item = (((item.UserData as DliItemInfo).ConvItem).Info) as ConversionInfo;
						if (conv_item != null)
						{
							conv_items.Add(conv_item);
						}
					}
				}
			}

			return conv_items;
		}

		/// <summary>
		/// infos must hold at least one element, because infos[0] is read before the loop to store
		/// the artwork preference. Example: three infos, with a selected multi-item of two
		/// sub-items followed by a single item. The sub-items get infos 0 and 1, and the single
		/// item gets info 2.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyConversionInfos(IList<ConversionInfo> infos, TagsFormStateData stateData = null)
		{
			if (DvsMain.Log.IsDebugEnabled)
			{
				DvsMain.Log.Debug("SetSelectedConvItems");
			}

			int info_idx = 0;

			GetProvider().@set(PreferenceKeys.AddArtWork.ToString(), infos[0].AttachPicture);

			foreach (DliItem item in downloadView.SelectedItems)
			{
				if (item.IsMultiItem)
				{
					foreach (DliItem sub_item in ((item.UserData as DliItemInfo).SubItems))
					{
						// A sub-item without a ConvItem does not use up an info, and extra items
						// are left untouched once the list runs out.
						if (info_idx < infos.Count && (sub_item.UserData as DliItemInfo).ConvItem != null)
						{
							(sub_item.UserData as DliItemInfo).ConvItem.Info = infos[info_idx++];
						}
					}

					// Copied through the constructor so each multi-item gets its own state object.
					if ((stateData != null))
					{
						(item.UserData as DliItemInfo).ConvItem.StateData = new TagsFormStateData(stateData);
					}
				}
				else
				{
					if (info_idx < infos.Count)
					{
						(item.UserData as DliItemInfo).ConvItem.Info = infos[info_idx++];
					}
				}
			}
		}
		#endregion

		#region Main Functions
		/// <summary>
		/// Fires OnMainAction first, then reads the Cancel value. With a DummyExtender, or a null
		/// result, cancel stays false.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CheckCancelRequested(out bool cancel)
		{
			cancel = false;

			appExtender.DoAction(AlnoZa.AppFxApi.Defs.ACT.OnMainAction, this, null, null, null);

			if ((appExtender is AlnoZa.AppFxApi.DummyExtender))
			{
				return;
			}

			object result = appExtender.Get(AlnoZa.AppFxApi.Defs.PN.Cancel);
			cancel = result != null && (bool)result;
		}
		#endregion

		#region Windows Autostart
		/// <summary>
		/// The value is looked up under appAsmName but written and deleted under Id. An entry that
		/// exists while the preference is on is left unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SyncAutoStart()
		{
			string startup_cmd = null;
			bool auto_start = false;

			//Retrieve current value at registry
			startup_cmd = AlnoZa.Utils.Regedit.ReadString(false, AlnoZa.Utils.Programs.STARTUP_REG_KEY, appAsmName, "");

			auto_start = GetProvider().Get(AlnoZa.AppFxApi.Defs.PN.AutoStart.ToString(), false);

			//Check if we need to set or remove record
			if (!String.IsNullOrEmpty(startup_cmd))
			{
				if (!auto_start)
				{
					var reg = new AlnoZa.Utils.Regedit(AlnoZa.Utils.Programs.STARTUP_REG_KEY);

					reg.Open(true);
					reg.DeleteValue(Id, false);
				}
			}
			else if (auto_start)
			{
				var reg = new AlnoZa.Utils.Regedit(AlnoZa.Utils.Programs.STARTUP_REG_KEY);

				reg.Open(true);
				// Element 0 of the command-line arguments is stored as the startup command.
				reg.SetValue(Id, Environment.GetCommandLineArgs()[0]);
			}
		}
		#endregion

		#region Statistics
		/// <summary>
		/// Items already in the view are counted as singles or multis, except those in
		/// RestoredItems. Every restored item is counted as pending, whether or not it is in the
		/// view. Example: the view has two singles, one multi and one restored single, so the
		/// result is (2, 1, 1, 0).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private DownloadStatistics ComputeStatistics()
		{
			if (DvsMain.Log.IsDebugEnabled)
			{
				DvsMain.Log.Debug(StringTable.Get(20628));
			}

			int multiItems = 0, singleItems = 0, pendingMultiItems = 0, pendingSingleItems = 0;

			foreach (DliItem item in downloadView.Items)
			{
				if (downloadQueue.RestoredItems.Contains(item))
					continue;

				if (item.IsMultiItem)
					++multiItems;
				else
					++singleItems;
			}

			foreach (DliItem item in downloadQueue.RestoredItems)
			{
				if (item.IsMultiItem)
					++pendingMultiItems;
				else
					++pendingSingleItems;
			}

			return new DownloadStatistics(singleItems, pendingSingleItems, multiItems, pendingMultiItems);
		}
		#endregion
	}
}
