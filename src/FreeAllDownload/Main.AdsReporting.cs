/*
 * Handles the main window's downloaded-file tag scanning, drag-and-drop, banner layout and ad and
 * signature statistics reporting. Downloaded items are scanned one by one for tags and then queued
 * for conversion. The banner update picks a normal, alternate or fallback URL based on a retry
 * counter, then resizes the download list so the two together keep their combined height. The
 * ads-loaded and signature-failed flags are guarded by syncLock, and statistics reports are sent
 * only once the stat manager is initialized and ads are loaded.
 */
namespace FreeAllDownload {
	using System;
	using System.IO;
	using System.Threading;
	using System.Drawing;
	using System.Diagnostics;
	using System.Windows.Forms;
	using System.Collections.Generic;
	
	using AlnoZa.Controls;
	using AlnoZa.Utils;
	using static AlnoZa.Utils.AdsHelper;
	using AlnoZa.AppFx;
	using AlnoZa.TroubleShooter;
	using AlnoZa.AppFxApi;
	using AlnoZa.DialogForms;
	using AlnoZa.SlibPinv;
	using AlnoZa.RockIdHelper;
	using AlnoZa.SubscriptionMgr2;
	using AlnoZa.VideoUtils;
	using AlnoZa.Presets;
	
	using VideoDownloader;
	using StringTable;
	using AlnoZa;

	public partial class Main : DvsMain {

		/// <summary>
		/// Takes an object so it can serve as a thread start routine; anything that is not an IList
		/// of DliItem skips scanning, but QueueConversions is still called.
		/// </summary>
		private void ScanDownloadedItems(object items)
		{
			DvsMain.Log.Debug(StringTable.Get(25798));
			IList<DliItem> downloadedItems = items as IList<DliItem>;
			if (downloadedItems != null)
			{
				DictHelper dictHelper = new DictHelper();
				AlnoZa.RockIdHelper.RockIdHelper rockIdHelper = new AlnoZa.RockIdHelper.RockIdHelper();
				foreach (DliItem item in downloadedItems)
				{
					DliItemInfo itemInfo = item.UserData as DliItemInfo;
					string fileName;
					// Prefers the converted output when it exists, falls back to the downloaded
					// file, and skips items where neither file exists.
					if (File.Exists(itemInfo.OutputFileNameAfterConversion))
					{
						fileName = itemInfo.OutputFileNameAfterConversion;
					}
					else
					{
						fileName = itemInfo.OutputFileNameAfterDownloading;
					}
					if (!File.Exists(fileName))
					{
						continue;
					}
					this.gettingTagsForm.SetScannedFileName(Path.GetFileName(fileName));
					int result = rockIdHelper.Analyze(fileName, dictHelper);
					this.HandleTagResult((item.UserData as DliItemInfo).ConvItem.Info as TagsInfo, result, dictHelper, true);
					// One DictHelper is reused across items, so it is cleared after each analysis
					// to stop tags leaking into the next file's result.
					dictHelper.Clear();
				}
				if (this.gettingTagsForm != null && this.gettingTagsForm.Visible)
				{
					this.gettingTagsForm.CloseForm();
				}
			}
			this.QueueConversions(downloadedItems);
			DvsMain.Log.Debug(StringTable.Get(25886));
		}

		private void StartScanThread(object sender, EventArgs e)
		{
			// Does nothing while the previous worker is still running, so only one CheckForUpdates
			// thread runs at a time.
			if (this.workerThread.IsAlive)
			{
				return;
			}
			this.workerThread = new Thread(new ParameterizedThreadStart(this.CheckForUpdates));
			this.workerThread.Start(true);
		}

		private void OpenLinkInBrowser(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (Programs.GetProgramID(this.Id) == Programs.ID.FreeDailymotionDownload)
			{
				// A nonzero return from OpenUrlInBrowser is treated as failure and only logged.
				if (NetUtils.OpenUrlInBrowser(DownloadHelpers.DefaultStatus) != 0)
				{
					DvsMain.Log.Error(string.Concat(StringTable.Get(25976), DownloadHelpers.DefaultStatus, StringTable.Get(26018)));
				}
				return;
			}
			string text = StringTable.Get(26046);
			if (NetUtils.OpenUrlInBrowser(text) != 0)
			{
				DvsMain.Log.Error(string.Concat(StringTable.Get(26130), text, StringTable.Get(26172)));
			}
		}

		private IList<AlnoZa.Utils.MediaFormatHelper.PopularListItem> GetPopularItems()
		{
			IList<AlnoZa.Utils.MediaFormatHelper.PopularListItem> result = new List<AlnoZa.Utils.MediaFormatHelper.PopularListItem>();
			foreach (ToolStripItem toolStripItem in this.popularMenu.DropDownItems)
			{
				if (!(toolStripItem is ToolStripSeparator) && toolStripItem.Tag != null)
				{
					result.Add(toolStripItem.Tag as AlnoZa.Utils.MediaFormatHelper.PopularListItem);
				}
			}
			return result;
		}

		private void RefreshPopularList()
		{
			if (this.popularListForm.Visible)
			{
				this.popularListForm.UpdatePopularList(this.GetPopularItems2());
			}
		}

		private void HandleFileDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
			// No file list means the drop carried text, which is handed to ProcessUrls as URLs;
			// otherwise each dropped path starts its own download.
			if (files == null)
			{
				string text = (string)e.Data.GetData(DataFormats.Text);
				this.ProcessUrls(text, false, false, true, false, false);
				return;
			}
			foreach (string file in files)
			{
				this.StartDownload(file, true, false);
			}
		}

		private void OnDragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Always accepts with Copy so any drag over the window shows as droppable.
			e.Effect = DragDropEffects.Copy;
		}

		private void OnDragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			e.Effect = DragDropEffects.Copy;
		}

		private void OnDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			this.HandleFileDrop(sender, e);
		}

		private void OnStartupMouseMove(object sender, MouseEventArgs e)
		{
			if (this.startupControl == null)
			{
				return;
			}
			if (this.startupControl.Visible)
			{
				this.startupControl.OnMouseMove();
			}
		}

		private void UpdateBannerLayout(bool retry = false, bool useAlternate = false)
		{
			if (this.webBanner == null || !this.webBanner.Visible)
			{
				return;
			}
			DvsMain.Log.Debug(StringTable.Get(26200));
			// Combined height is captured before the banner changes so the download list can
			// absorb any banner height change, e.g. list 400 plus banner 90 is 490; a banner that
			// becomes 120 leaves the list at 370.
			int totalHeight = this.downloadView.Height + this.webBanner.Height;
			if (retry)
			{
				this.retryCount2++;
			}
			else
			{
				this.retryCount2 = 0;
			}
			string text = "";
			int num;
			CommonAdsUrl commonAdsUrl;
			// Each retry increments the counter and a non-retry call resets it, so the fourth
			// consecutive retry (counter 4) switches to the fallback URL and resets the counter to
			// 0.
			if (retry && this.retryCount2 > 3)
			{
				commonAdsUrl = (CommonAdsUrl)this.GetFallbackBannerUrl();
				this.retryCount2 = 0;
				num = this.webBanner.UpdateBanner(commonAdsUrl, out text, false);
			}
			else
			{
				object bannerUrl;
				if (useAlternate)
				{
					bannerUrl = this.GetAlternateBannerUrl();
				}
				else
				{
					bannerUrl = this.GetBannerUrl();
				}
				commonAdsUrl = (CommonAdsUrl)bannerUrl;
				// A null URL is reported as failure code -1 without touching the banner.
				if (commonAdsUrl == null)
				{
					num = -1;
					text = StringTable.Get(26242);
				}
				else
				{
					num = this.webBanner.UpdateBanner(commonAdsUrl, out text, true);
				}
			}
			if (num != 0)
			{
				DvsMain.Log.Error(string.Concat(StringTable.Get(26280), text));
				// On failure, retries once with the alternate URL; that call passes useAlternate
				// true, so the recursion stops there.
				if (!useAlternate)
				{
					this.UpdateBannerLayout(retry, true);
				}
			}
			// Pins the banner directly above statusLabel4, then shrinks or grows the list to keep
			// the saved combined height.
			this.webBanner.Location = new Point(0, this.statusLabel4.Top - this.webBanner.Height);
			this.downloadView.Height = totalHeight - this.webBanner.Height;
		}

		private void OnRefreshBanner(object sender, EventArgs e)
		{
			this.UpdateBannerLayout(false, false);
		}

		private void OnBannerSizeChanged(object sender, EventArgs e)
		{
			this.ResumeListRefresh(sender, e);
		}

		private void RestoreOnLeftClick(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			// Show comes before setting Normal so a hidden or minimized window is both made
			// visible and restored.
			this.Show();
			this.WindowState = FormWindowState.Normal;
		}

		private bool GetAdsLoaded()
		{
			bool result = true;
			// Both flags are read and written only under syncLock, so every thread sees a
			// consistent value; the initial true is always overwritten.
			lock (this.syncLock)
			{
				result = this.adsLoaded;
			}
			return result;
		}

		private void SetAdsLoaded(bool value)
		{
			lock (this.syncLock)
			{
				this.adsLoaded = value;
			}
		}

		private bool GetSignatureFailed()
		{
			bool result = true;
			lock (this.syncLock)
			{
				result = this.signatureFailed;
			}
			return result;
		}

		private void SetSignatureFailed(bool value)
		{
			lock (this.syncLock)
			{
				this.signatureFailed = value;
			}
		}

		/// <summary>
		/// Reporting requires all three: a stat manager exists, it is initialized, and ads are
		/// flagged as loaded.
		/// </summary>
		private bool CanReportStats()
		{
			if (this.statManager == null)
			{
				return false;
			}
			if (!this.statManager.isInitialized())
			{
				return false;
			}
			if (!this.GetAdsLoaded())
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Lazily creates and initializes the stat manager; returns true only if neither step
		/// throws, and any exception is logged rather than rethrown.
		/// </summary>
		private bool TryInitializeStats()
		{
			bool result = false;
			try
			{
				if (this.statManager == null)
				{
					this.statManager = new StatMgr();
				}
				if (!this.statManager.isInitialized())
				{
					this.statManager.initialize();
				}
				result = true;
			}
			catch (StatMgrException ex)
			{
				// StatMgrException carries separate system and custom error codes, which are
				// logged along with the full exception.
				if (DvsMain.Log.IsErrorEnabled)
				{
					DvsMain.Log.Error(string.Concat(new string[]
					{
						StringTable.Get(26348),
						ex.SystemError.ToString(),
						StringTable.Get(26454),
						ex.CustomError.ToString(),
						StringTable.Get(26460),
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (DvsMain.Log.IsErrorEnabled)
				{
					DvsMain.Log.Error(string.Concat(StringTable.Get(26468), ex2.ToString()));
				}
			}
			return result;
		}

		/// <summary>
		/// Silently does nothing when reporting is not possible; failures from the stat manager are
		/// logged and swallowed.
		/// </summary>
		private void ReportAdsShowError(string strErr)
		{
			if (!this.CanReportStats())
			{
				return;
			}
			try
			{
				this.statManager.onAdsShowError(strErr);
			}
			catch (StatMgrException ex)
			{
				if (DvsMain.Log.IsErrorEnabled)
				{
					DvsMain.Log.Error(string.Concat(new string[]
					{
						StringTable.Get(26560),
						ex.SystemError.ToString(),
						StringTable.Get(26666),
						ex.CustomError.ToString(),
						StringTable.Get(26672),
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (DvsMain.Log.IsErrorEnabled)
				{
					DvsMain.Log.Error(string.Concat(StringTable.Get(26680), ex2.ToString()));
				}
			}
		}

		private void ReportSignatureError(IList<string> sSignErrData)
		{
			if (!this.CanReportStats())
			{
				return;
			}
			try
			{
				// Exactly three entries map to the three arguments; any other count sends them
				// joined by a separator as the third argument with the first two empty, e.g.
				// entries a and b become a, separator, b, and an empty list sends an empty string.
				if (sSignErrData.Count != 3)
				{
					DvsMain.Log.Debug(StringTable.Get(26772));
					string text = "";
					foreach (string current in sSignErrData)
					{
						text = text + current + ((sSignErrData.IndexOf(current) != sSignErrData.Count - 1) ? StringTable.Get(26870) : "");
					}
					this.statManager.onSignatureError("", "", text);
				}
				else
				{
					this.statManager.onSignatureError(sSignErrData[0], sSignErrData[1], sSignErrData[2]);
				}
			}
			catch (StatMgrException ex)
			{
				if (DvsMain.Log.IsErrorEnabled)
				{
					DvsMain.Log.Error(StringTable.Get(26876) + ex.SystemError.ToString() + StringTable.Get(26990) + ex.CustomError.ToString() + StringTable.Get(26996) + ex.ToString());
				}
			}
			catch (Exception ex2)
			{
				if (DvsMain.Log.IsErrorEnabled)
				{
					DvsMain.Log.Error(StringTable.Get(27004) + ex2.ToString());
				}
			}
		}
	}
}
