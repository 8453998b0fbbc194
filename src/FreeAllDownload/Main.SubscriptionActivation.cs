/*
 * Builds the popular-playlist menu and handles subscription activation for the main window.
 * GetPopularItems2 produces a filtered list of playlist entries, and BuildPopularMenu turns them
 * into menu items whose clicks pass the stored URL to ProcessUrls. ActivateSubscription runs on
 * the UI thread, sends the key and proxy settings to the activation server, and on success writes
 * a registry flag before calling HandleActivationResult. HandleActivationResult acts only while
 * that flag exists and deletes it afterwards, so its follow-up work runs once per activation.
 * RefreshStartupBanner then closes startup UI once m_bActivated is set.
 */
using System;
using System.Collections.Generic;
using AlnoZa.AppFx;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using AlnoZa.Utils;
using AlnoZa.Resources;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.AppFxApi;
using System.IO;
using AlnoZa.Presets;
using AlnoZa;
using AlnoZa.YouTubeResources;
using System.Collections;
using AlnoZa.Controls;
using System.Drawing;
using VideoDownloader;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		#region ForYouTubeToMP3ConverterOnly

		[MethodImpl(MethodImplOptions.NoInlining)]
		private System.Collections.Generic.List<AlnoZa.Utils.MediaFormatHelper.PopularListItem> GetPopularItems2()
		{
			// The five lists below are parallel and read by the same index i, so every list must
			// hold as many entries as cTitles or the loop throws an out-of-range exception.
			List<String> cTitles = new List<string>() { "English_hits", "German_hits",
			                                             "Russian_hits", "TOP_100_Rock_Songs",
			                                             "25_funniest_animal_shorts", "Funny_parties" };
			
			List<String> cTopListUrls = new List<string>() {"https://www.youtube.com/playlist?list=PLFgquLnL59alCl_2TQvOiD5Vgm1hCaGSI", "https://www.youtube.com/playlist?list=PLFgquLnL59amLEvzugxbA-G-EW__KPzLu",
			                                          "https://www.youtube.com/playlist?list=PLDEF68E1D926DC948", "http://www.youtube.com/playlist?list=PL3F0F6E7BD96FD2E7",
			                                          "http://www.youtube.com/playlist?list=PLC148A90B31AA7192", "http://www.youtube.com/playlist?list=PL017C2C1D518F463E"};
			
			List<String> cImgResourceNames = new List<string>() {"englishHits", "germanHits",
			                                             "russianHits", "tOP100RockSongs",
			                                             "funnyAnimalShorts", "_25funniestAnimalShorts" };
			
			// All groups are 0, so BuildPopularMenu inserts no separators between these entries.
			List<UInt32> cGroup = new List<UInt32>() {0, 0, 0, 0, 0, 0 };
			List<Int32> cCategory = new List<Int32>() {0, 0, 0, 0, 0, 0 };
			
			List<AlnoZa.Utils.MediaFormatHelper.PopularListItem> psrResult = new List<AlnoZa.Utils.MediaFormatHelper.PopularListItem>();
			// With the lists as given, this flag decides the outcome: when true, English_hits,
			// German_hits and Russian_hits are skipped and three items remain; when false, all six
			// are kept.
			bool bYouTubeToMP3 = Programs.GetProgramID(Id) == AlnoZa.Utils.Programs.ID.FreeYouTubeToMP3ConverterClassic;
			
			for (Int32 i = 0; i < cTitles.Count; i++)
			{
				// Neither of these titles appears in cTitles, so this check never skips anything
				// with the lists above.
				if (cTitles[i] == "YOUTUBETOP_WORLD" || cTitles[i] == "YOUTUBETOP_REGIONAL_0")
					continue;
				
				if (bYouTubeToMP3 && (cTitles[i] == "BILLBOARD_HOT_100"
					|| cTitles[i].Equals("YOUTUBECHARTS_BILLBOARD_TITLE") || cTitles[i].Equals("YOUTUBECHARTS_WEEKLYTOP_TITLE")
					|| cTitles[i].Equals("YOUTUBECHARTS_BILLBOARD_URL_") || cTitles[i].Equals("YOUTUBECHARTS_WEEKLYTOP_URL_")
					|| cTitles[i].Equals("YOUTUBETOP_TOP_ROCK_SONGS") || cTitles[i].Equals("YOUTUBE_TOP_Ten_Spy_Movie_Trailers")
					|| cTitles[i].Equals("Giant_hits") || cTitles[i].Equals("Prerelease_hits")
					|| cTitles[i].Equals("English_hits")
					|| cTitles[i].Equals("German_hits") || cTitles[i].Equals("Russian_hits")
					|| cTitles[i].Equals("US_hits") || cTitles[i].Equals("UK_hits")))
				{
					continue;
				}
				
				if (!bYouTubeToMP3 && (cTitles[i].Equals("BILLBOARD_HOT_100") || cTitles[i].Equals("YOUTUBECHARTS_BILLBOARD_TITLE")
					|| cTitles[i].Equals("YOUTUBECHARTS_WEEKLYTOP_TITLE") || cTitles[i].Equals("US_hits")))
				{
					continue;
				}
				
				// The integer category is cast to the enum; 0 maps to whichever member has value
				// 0, which may differ from Latest or LatestFunny.
				AlnoZa.Utils.MediaFormatHelper.PopularListItem plItem = new AlnoZa.Utils.MediaFormatHelper.PopularListItem(cTopListUrls[i], cTitles[i], cGroup[i], (AlnoZa.Utils.MediaFormatHelper.PopularListCategory)cCategory[i], cImgResourceNames[i]);
				psrResult.Add(plItem);
			}
			
			return psrResult;
		}
				
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildPopularMenu(IList<AlnoZa.Utils.MediaFormatHelper.PopularListItem> psiItems)
		{
			// The menu is rebuilt from scratch on each call, so repeated calls never pile up
			// duplicate entries.
			popularMenu.DropDownItems.Clear();
			
			if (psiItems == null || psiItems.Count == 0)
			{
				// With no items the menu holds only the configure entry, without the trailing
				// separator.
				popularMenu.DropDownItems.Add(configurePopularMenuItem);
				return;
			}
			
			// Grouping starts from the first item's group, so a separator is added only when a
			// later item has a higher GroupId; items should come sorted by ascending group.
			// Example: groups 0,0,1 give a separator before the third item, while 1,0 give none.
			UInt32 uiLastGroupIndex = psiItems[0].GroupId;
			
			try
			{
				ToolStripMenuItem tsmiItem;
				
				foreach (AlnoZa.Utils.MediaFormatHelper.PopularListItem plItem in psiItems)
				{
					
					tsmiItem = new ToolStripMenuItem();
					// Latest and LatestFunny categories wrap the title in a format string; every
					// other category shows the raw title.
					tsmiItem.Text = plItem.Category == AlnoZa.Utils.MediaFormatHelper.PopularListCategory.Latest ? String.Format(AlnoZa.YouTubeResources.Strings.LatestFrom, plItem.Title) : 
						(plItem.Category == AlnoZa.Utils.MediaFormatHelper.PopularListCategory.LatestFunny ? String.Format(AlnoZa.YouTubeResources.Strings.LatestFunnyFrom, plItem.Title) : plItem.Title);
					// OnPopularItemClick reads this Tag back to find the URL.
					tsmiItem.Tag = plItem;
					if (!String.IsNullOrEmpty(plItem.ImageResourceName)) 
					{
						tsmiItem.Image = DownloadHelpers.LoadYouTubeResourceImage(plItem.ImageResourceName);
					}
					tsmiItem.Click += new EventHandler(OnPopularItemClick);
					
					if (uiLastGroupIndex < plItem.GroupId)
					{
						popularMenu.DropDownItems.Add(new ToolStripSeparator());
						uiLastGroupIndex = plItem.GroupId;
					}
					// If any step throws, the catch below ends the loop early, keeping the items
					// added so far; the separator and configure entry are still appended after it.
					popularMenu.DropDownItems.Add(tsmiItem);
				}
				
			}
			catch (Exception)
			{
			}
			
			popularMenu.DropDownItems.Add(popularSeparator);
			popularMenu.DropDownItems.Add(configurePopularMenuItem);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnPopularItemClick(object sender, EventArgs e)
		{
			ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
			                                                                    
			// The as-cast yields null for any item whose Tag is not a PopularListItem, and such
			// clicks are ignored.
			AlnoZa.Utils.MediaFormatHelper.PopularListItem plItem = tsmi.Tag as AlnoZa.Utils.MediaFormatHelper.PopularListItem;
			
			if (plItem != null)
			{
				ProcessUrls(plItem.Url, false, false, false, false, false);
			}
		}
		#endregion
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ShowRunningAvgDialog()
		{
			AVGDialogForm asfDlg = CreateAvgDialog();
			
			// The stored preference means "notify", the reverse of the dialog's "don't show again"
			// checkbox, so it is negated going in and again coming out.
			bool bDontShowAgain = !GetProvider().getBool(PreferenceKeys.NotifyAboutRunningAvg.ToString());
			
			asfDlg.ShowModal(ref bDontShowAgain);
			
			GetProvider().set(PreferenceKeys.NotifyAboutRunningAvg.ToString(), !bDontShowAgain);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleActivationResult(AlnoZa.SubscriptionMgr2.ActivationResult rResult)
		{
			// Once activated, later results are ignored.
			if (m_bActivated)
			{
				return;
			}
			
			if (Log.IsDebugEnabled)
			{
				Log.Debug("DVS.OnSubscriptionActivated, for YouTube");
			}
			
			try
			{
				Regedit reg = new Regedit(Regedit.HKEY.HKEY_CURRENT_USER, Programs.DVS_REG_KEY, true);
				reg.Open(true);
				
				// ActivateSubscription writes this value just before calling here, so it is the
				// sign that a fresh activation is pending.
				if (reg.IsValueExists(AlnoZa.AppFxApi.Defs.PN.RecentlyActivated.ToString()))
				{
					ReadSubscriptionInfo();
					
					GetProvider().set(PreferenceKeys.EnableAcceleratedDownload.ToString(), true);
					GetProvider().set(PreferenceKeys.NumberOfConnectionsThroughProxy.ToString(), DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY);
					
					// Removing the value makes the block above run only once per activation; a
					// later call finds no value and does nothing.
					reg.DeleteValue(AlnoZa.AppFxApi.Defs.PN.RecentlyActivated.ToString(), false);
					
					RefreshStartupBanner();
				}
			}
			catch (Exception)
			{
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshStartupBanner()
		{
			#region StartupBanner
			// Both checks need m_bActivated, so nothing closes until the subscription info has
			// marked the program as activated.
			if (m_bActivated && webBanner != null && webBanner.Visible)
			{
				webBanner.CloseBanner();
			}
			#endregion
			
			#region BrandingStartupControl
			if (m_bActivated && startupControl != null && startupControl.Visible)
			{
				OnStartupControlClosed();
			}
			#endregion
		}
		
		#region ActivationConnectionData
		[MethodImpl(MethodImplOptions.NoInlining)]
		private AlnoZa.SubscriptionMgr2.ActivationResult ActivateSubscription(ActivationData activationData)
		{
			// Calls from a worker thread are marshalled to the UI thread with Invoke, which blocks
			// until the inner call returns its result.
			if (InvokeRequired)
			{
				return (ActivationResult)Invoke(new ActivationHandler(ActivateSubscription), new object[] { activationData });
			}
			
			ActivationResult rResult;
			
			AlnoZa.Utils.NetUtils.ProxyConfiguration nProxyMode = (AlnoZa.Utils.NetUtils.ProxyConfiguration)GetProvider().getInt(AlnoZa.AppFxApi.Defs.CommonPN.UseProxy.ToString());
			
			string sCACertFile = Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData), SubscriptionHelper.NewSubscriptionFileName);
			
			// Proxy mode 0 gives empty credentials and address; SystemProxy reads the system-proxy
			// keys, and any other mode reads the manual-proxy keys.
			string sProxyUser = nProxyMode != 0 ? GetProvider().getString(nProxyMode == AlnoZa.Utils.NetUtils.ProxyConfiguration.SystemProxy ? AlnoZa.AppFxApi.Defs.PN.SystemProxyUserName.ToString() : AlnoZa.AppFxApi.Defs.PN.ProxyUserName.ToString()) : "";
			string sProxyPass = nProxyMode != 0 ? GetProvider().getString(nProxyMode == AlnoZa.Utils.NetUtils.ProxyConfiguration.SystemProxy ? AlnoZa.AppFxApi.Defs.PN.SystemProxyPassword.ToString() : AlnoZa.AppFxApi.Defs.PN.ProxyPassword.ToString()) : "";
			string sProxyName = nProxyMode != 0 ? GetProvider().getString(nProxyMode == AlnoZa.Utils.NetUtils.ProxyConfiguration.SystemProxy ? AlnoZa.AppFxApi.Defs.PN.SystemProxyAddress.ToString() : AlnoZa.AppFxApi.Defs.PN.ProxyAddress.ToString()) : "";
			
			string sProxyPort = nProxyMode != 0 ? GetProvider().getString(nProxyMode == AlnoZa.Utils.NetUtils.ProxyConfiguration.SystemProxy ? AlnoZa.AppFxApi.Defs.PN.SystemProxyPort.ToString() : AlnoZa.AppFxApi.Defs.PN.ProxyPort.ToString()) : "";
			int iProxyPort;
			// An empty or non-numeric port, including the empty string used when no proxy is set,
			// falls back to 80.
			if (!int.TryParse(sProxyPort, out iProxyPort))
			{
				iProxyPort = 80;
			}
			
			rResult = getSSManager().activateSubscriptionOnServer(SubscriptionHelper.ActivationAddress, activationData.sActivationKey, "", activationData.sHardwareId,
			                                                             activationData.sProductId, "", sCACertFile, sProxyName, iProxyPort, sProxyUser, sProxyPass);
			
			// The main error code takes precedence; the extended code is used only when it is 0.
			// Example: ErrorCode 0 and ExtendedErrorCode 5 give 5.
			int iErrorCode = rResult.ErrorCode != 0 ? rResult.ErrorCode : rResult.ExtendedErrorCode;
			
			if (iErrorCode == 0 && rResult.WebServerActivationState == 1)
			{
				try
				{
					// The flag must be written before HandleActivationResult runs, because that
					// method acts only when the flag exists.
					Regedit.WriteValue(false, Programs.DVS_REG_KEY,
					                         AlnoZa.AppFxApi.Defs.PN.RecentlyActivated.ToString(), 1);
					
					HandleActivationResult(rResult);
				}
				catch (Exception)
				{
				}
			}
			else if (iErrorCode == 0 && rResult.WebServerActivationState == 0)
			{
				SubscriptionMgrDefs.SActivationInfo nActivationInfo = (SubscriptionMgrDefs.SActivationInfo)rResult.WebServerActivationInfo;
				
				// On a HidLimit refusal the certificate file is removed; a failed delete is
				// ignored.
				if (nActivationInfo == SubscriptionMgrDefs.SActivationInfo.HidLimit)
				{
					try
					{
						File.Delete(sCACertFile);
					}
					catch
					{
					}
				}
			}
			
			// The result is shown here only while the activation form is hidden.
			if (!GetActivationForm().Visible)
			{
				SubscriptionHelper.ShowActivationResult(rResult, this);
			}
			
			// All result fields are logged on every call, whether activation succeeded or not.
			Log.Info(string.Format("DVS.Standard Activation error: ErrorCode={0}, ExtendedErrorCode={1}, ActivationState={2}, ActivationInfo={3}, ErrorCode={4}",
			                        rResult.ErrorCode, rResult.ExtendedErrorCode, rResult.WebServerActivationState, rResult.WebServerActivationInfo, rResult.WebServerErrorCode));
			
			if (iErrorCode != 0 || rResult.WebServerActivationState != 1)
			{
				Log.Info("DVS.Activation failed");
			}
			
			return rResult;
		}
		
		#endregion
		/// <summary>
		/// Returns the stored default output folder unchanged.
		/// </summary>
		public string GetDefaultOutputFolder()
		{
			return defaultOutputFolder;
		}
	}
}
