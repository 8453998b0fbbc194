/*
 * Works out which context-menu commands are enabled for the download list from item states and the
 * current selection, and rebuilds the presets submenu from the presets that match selected items.
 * UpdateMenuState is the entry point; it calls the helper predicates below, which read
 * downloadView items, downloadQueue.RestoredItems and the hasPendingItems field. Two list-wide
 * actions sit alongside: pausing progress once nothing is active, and reapplying the configured
 * quality to unfinished items.
 */
namespace FreeAllDownload
{
	using AlnoZa.AppFx;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Windows.Forms;
	using AlnoZa.AppFxApi;
	using AlnoZa.Resources;
	using AlnoZa.Utils;
	using AlnoZa.YouTubeResources;
	using VideoDownloader;
	using StringTable;

	public partial class Main : AlnoZa.AppFx.DvsMain
	{
		/// <summary>
		/// Returns at the first item that is in progress and not paused, so PauseProgress runs only
		/// when no such item exists, which includes an empty list.
		/// </summary>
		private void PauseProgressWhenIdle()
		{
			foreach (DliItem current in downloadView.Items)
			{
				if (current.IsInProgress && current.State != DliItem.ItemState.Paused)
				{
					return;
				}
			}
			PauseProgress();
		}
		
		private void ApplyDesiredQuality()
		{
			int desiredVideoQuality;
			List<DliItem> list = new List<DliItem>();
			foreach (DliItem current in downloadView.Items)
			{
				// Completed, Cancelled and Failed items are left out, so the quality setting
				// reaches only items that can still download.
				if (current.State != DliItem.ItemState.Completed && current.State != DliItem.ItemState.Cancelled && current.State != DliItem.ItemState.Failed)
				{
					list.Add(current);
				}
			}
			desiredVideoQuality = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
			if (Main.Log.IsDebugEnabled)
			{
				Main.Log.Debug(StringTable.GetString(13286) + desiredVideoQuality);
			}
			ApplyPresetToItems(list, desiredVideoQuality);
		}
		
		/// <summary>
		/// Returns true at the first selected, non-restored item, or sub-item of a multi-item, that
		/// has a stream matching the preset. A selected item whose info lookup fails makes the
		/// whole result false at once, even if a later item would match.
		/// </summary>
		private bool PresetMatchesSelection(AlnoZa.Presets.Preset e)
		{
			bool result;
			using (IEnumerator<DliItem> enumerator = downloadView.SelectedItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DliItem current = enumerator.Current;
					if (!downloadQueue.RestoredItems.Contains(current))
					{
						DliItemInfo dliItemInfo;
						if (!DownloadHelpers.TryGetItemInfo(current, out dliItemInfo))
						{
							result = false;
							return result;
						}
						if (current.IsMultiItem && dliItemInfo.SubItems != null)
						{
							foreach (DliItem current2 in dliItemInfo.SubItems)
							{
								// dliItemInfo is reused as the out variable here; a sub-item whose
								// lookup fails is skipped rather than ending the check.
								if (DownloadHelpers.TryGetItemInfo(current2, out dliItemInfo) && HasMatchingStream(e, dliItemInfo))
								{
									result = true;
									return result;
								}
							}
						}
						else if (HasMatchingStream(e, dliItemInfo))
						{
							result = true;
							return result;
						}
					}
				}
			}
			result = false;
			return result;
		}
		
		/// <summary>
		/// For multi-items only the sub-items' states count, not the multi-item's own state; a
		/// multi-item without info or sub-items never counts as failed.
		/// </summary>
		private bool HasFailedItemOrSubItem()
		{
			foreach (DliItem dliItem in downloadView.Items)
			{
				if (dliItem.IsMultiItem)
				{
					DliItemInfo dliItemInfo = dliItem.UserData as DliItemInfo;
					if (dliItemInfo != null && dliItemInfo.SubItems != null)
					{
						foreach (DliItem current in dliItemInfo.SubItems)
						{
							if (current.State == DliItem.ItemState.Failed)
							{
								return true;
							}
						}
					}
				}
				else if (dliItem.State == DliItem.ItemState.Failed)
				{
					return true;
				}
			}
			return false;
		}
		
		private void UpdateMenuState()
		{
			int dliItemCount = downloadView.SelectedItems.Count;
			bool enabled;
			menuAddItem.Enabled = addButton.Enabled;
			menuResume.Enabled = HasUnfinishedItems();
			menuDelete.Enabled = (dliItemCount > 0);
			menuPause.Enabled = (dliItemCount > 0);
			// Retry also stays disabled while hasPendingItems is set.
			menuRetryFailed.Enabled = (HasFailedItemOrSubItem() && !hasPendingItems);
			menuDownloadAgain.Enabled = (dliItemCount > 0);
			menuRemove.Enabled = (dliItemCount > 0);
			menuOpenFolder.Enabled = (dliItemCount > 0);
			menuStop.Enabled = (dliItemCount > 0);
			// Repeat needs both a selection and at least one entry in its dropdown.
			menuRepeat.Enabled = (menuRepeat.HasDropDownItems && dliItemCount > 0);
			enabled = false;
			// Play/Open shows only for a single completed selection whose output name has an
			// extension; a video format sets the Play label, anything else sets Open.
			if (dliItemCount == 1)
			{
				DliItemInfo dliItemInfo = downloadView.SelectedItems[0].UserData as DliItemInfo;
				if (dliItemInfo != null && !string.IsNullOrEmpty(Path.GetExtension(dliItemInfo.OutputFileNameAfterDownloading)))
				{
					enabled = downloadView.SelectedItems[0].State == DliItem.ItemState.Completed;
					if (AlnoZa.Utils.VideoDefs.IsVideoFormat(dliItemInfo.OutputFileNameAfterDownloading))
					{
						menuPlay.Text = Strings.MenuPlay;
					}
					else
					{
						menuPlay.Text = Strings.MenuOpen;
					}
				}
			}
			menuPlay.Visible = enabled;
			menuStart.Enabled = AnySelectedPending();
			menuPresets.Enabled = AnySelectedNotExcluded();
			// The submenu is rebuilt only when enabled, and RebuildPresetMenu may disable it again
			// if no preset matches.
			if (menuPresets.Enabled)
			{
				RebuildPresetMenu();
			}
			menuOutputFolder.Enabled = AnySelectedReady();
		}
		
		private void RebuildPresetMenu()
		{
			// Clearing first stops entries piling up on repeated updates; the IndexOf check keeps
			// a preset that occurs twice in the collection from being added twice.
			menuPresets.DropDownItems.Clear();
			List<AlnoZa.Presets.Preset> list = new List<AlnoZa.Presets.Preset>();
			using (IEnumerator<AlnoZa.Presets.Preset> enumerator = presets.Presets.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					AlnoZa.Presets.Preset current = enumerator.Current;
					if (PresetMatchesSelection(current) && list.IndexOf(current) < 0)
					{
						list.Add(current);
						string name = current.Name;
						ToolStripMenuItem toolStripMenuItem;
						CreatePresetMenuItem(name, out toolStripMenuItem);
						toolStripMenuItem.Tag = current;
						toolStripMenuItem.Click += new EventHandler(OnPresetMenuItemClick);
						menuPresets.DropDownItems.Add(toolStripMenuItem);
					}
				}
			}
			// An empty submenu is disabled rather than shown with no entries.
			if (menuPresets.DropDownItems.Count == 0)
			{
				menuPresets.Enabled = false;
			}
		}
		
		/// <summary>
		/// Multi-items are skipped; only a single item in the Ready state makes this true.
		/// </summary>
		private bool AnySelectedReady()
		{
			using (IEnumerator<DliItem> enumerator = downloadView.SelectedItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DliItem current = enumerator.Current;
					if (current.IsMultiItem)
					{
						continue;
					}
					if (current.State == DliItem.ItemState.Ready)
					{
						bool result = true;
						return result;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Any item that is not Completed, Cancelled or Failed counts as unfinished, for example
		/// Paused or Ready.
		/// </summary>
		private bool HasUnfinishedItems()
		{
			foreach (DliItem dliItem in downloadView.Items)
			{
				if (dliItem.State == DliItem.ItemState.Completed)
				{
					continue;
				}
				if (dliItem.State == DliItem.ItemState.Cancelled)
				{
					continue;
				}
				if (dliItem.State == DliItem.ItemState.Failed)
				{
					continue;
				}
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// A selected item in progress forces false wherever it appears in the selection; otherwise
		/// the result is true when at least one selected item is not in RestoredItems.
		/// </summary>
		private bool AnySelectedNotExcluded()
		{
			bool flag = false;
			using (IEnumerator<DliItem> enumerator = downloadView.SelectedItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DliItem current = enumerator.Current;
					if (current.IsInProgress)
					{
						return false;
					}
					if (!downloadQueue.RestoredItems.Contains(current))
					{
						flag = true;
					}
				}
			}
			return flag;
		}
		
		private bool AnySelectedPending()
		{
			using (IEnumerator<DliItem> enumerator = downloadView.SelectedItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					DliItem current = enumerator.Current;
					// Ready, PreReady and Opening are the states from which a download can still
					// be started.
					if (current.State == DliItem.ItemState.Ready || current.State == DliItem.ItemState.PreReady || current.State == DliItem.ItemState.Opening)
					{
						bool result = true;
						return result;
					}
				}
			}
			return false;
		}
	}
}
