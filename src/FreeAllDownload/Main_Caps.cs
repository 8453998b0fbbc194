/*
 * Handles the main download window's closing, culture switching, preset loading and startup
 * checks. OnFormClosing saves statistics and window height first, then either cancels the close
 * (declined deletion confirmation or minimize-to-tray) or stops the update timer, clears item info
 * and runs shutdown. BeforeSetCulture sets accelerationEnabled, and SetCulture clears it near its
 * end after reapplying localized text, theme, banner, columns and menu visibility. LoadPresets
 * copies the installed preset file into the roaming folder when it is missing, loads it with a
 * single recovery attempt, then loads the default presets from the application folder.
 */
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using System.Resources;
using System.Runtime.CompilerServices;

using AlnoZa.Utils;

using AlnoZa.AppFxApi;
using AlnoZa.YouTubeResources;
using AlnoZa.Resources;

using AlnoZa.Presets;

using AlnoZa.AppFx;

using System.IO;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		#region Events handling

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			FlushStatistics();

			// This empty lock block waits until any thread holding itunesLock releases it before
			// the close continues.
			lock (itunesLock)
			{
			}

			// Stored as "Normal;" plus the height, for example "Normal;600"; the width is not
			// saved.
			GetProvider().set(Defs.PN.FormSize.ToString(), "Normal;" + this.Height);

			if (Log.IsDebugEnabled)
				Log.Debug("Form saved state");

			// With MinimizeToTray the close is cancelled and the window is hidden; the timer stop,
			// cleanup and RunShutdown below don't run.
			e.Cancel = MinimizeToTray;

			// Statistics and height are saved before this check, so they persist even when the
			// user declines and the close is cancelled.
			if (!ConfirmDeletion())
			{
				e.Cancel = true;
				return;
			}

			if (MinimizeToTray)
			{
				e.Cancel = true;
				Hide();
				return;
			}

			updateTimer.Stop();
			this.Cursor = Cursors.WaitCursor;

			// When the SaveCover preference is false, each item's info is cleared; when it is
			// true, items keep it.
			foreach (DliItem oDliItem in downloadView.Items)
				if (!GetProvider().getBool(PreferenceKeys.SaveCover.ToString()))
					oDliItem.ClearInfo();

			// If passwords are not remembered, the stored proxy password is blanked before
			// shutdown.
			if (!bRememberPasswd)
			{
				GetProvider().set(Defs.PN.ProxyPassword.ToString(), "");
			}

			// At this point e.Cancel is false, because both cancelling paths have already
			// returned.
			base.OnFormClosing(sender, e);

			RunShutdown();
			this.Cursor = Cursors.Default;

			if (AlnoZa.AppFx.DvsMain.Log.IsDebugEnabled)
				AlnoZa.AppFx.DvsMain.Log.Debug("Release mutexes 3");
		}
		#endregion Events handling

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void BeforeSetCulture()
		{
			this.WindowState = FormWindowState.Normal;
			this.Height = DefaultHeight;

			// accelerationEnabled stays true through SetCulture until it is reset near that
			// method's end.
			accelerationEnabled = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetCulture(string culture)
		{
			if (Log.IsInfoEnabled)
				Log.Info("Main.SetCulture: " + culture);

			this.Text = getAppTitleWithVersion();
			// For example, the versioned title becomes "<title> (Activated)".
			if (m_bActivated)
				this.Text = this.Text + " (Activated)";

			ApplyLocalizedMenuText();
			ApplyLocalizedControlText();

			appExtender.DoAction(Defs.ACT.OnCultureChanged, this);

			RefreshLayout(GetInstallHelper().IsRunning);
			UpdateProgramLinks();

			#region Menu
			// Init may leave ThemeManager uninitialized, so Initialized is checked again before
			// Adjust is called.
			if (!ThemeManager.Initialized)
			{
				ThemeManager.Init(this);
			}

			if (ThemeManager.Initialized)
			{
				ThemeManager.Adjust(themeLoader.IsBorderless, true);
			}

			if (webBanner != null && webBanner.Visible)
			{
				// The banner sits directly above statusLabel4, and the download view is shortened
				// by the banner's height so the two do not overlap.
				webBanner.Location = new Point(0, statusLabel4.Top - webBanner.Height);
				webBanner.LinkText = string.Format(CommonStrings.IDS_BANNER_LINK_TEXT, SUBSCRIPTION_PRICE);
				downloadView.Height -= webBanner.Height;
			}

			AdjustToolbar();

			// actionButton shows only in app mode and only while actionButton2 is hidden.
			actionButton.Visible = !actionButton2.Visible && IsAppMode;
			LayoutControls();

			if (startupControl.Visible)
				startupControl.OnSetCulture();

			ApplyLocalizedColumns();

			// The tag items are hidden when this property is not true; nothing here shows them
			// again when it is true.
			if (!FormattingFunctions.IsTrueValue(propman[App_TagsEditingEnabled_EN]))
			{
				getTagsMenuItem.Visible = false;
				menuRepeat.Visible = false;
				tagsMenuItem.Visible = false;
				tagsSeparator.Visible = false;
			}
			#endregion Menu

			ApplyDefaultFormatToSubItems();

			downloadView.OnCultureChanged(locMgr.CurrentCulture);

			accelerationEnabled = false;

			// For the classic MP3 converter, the music-video items are shown and the primary and
			// standard items are hidden; every other program gets the reverse.
			bool isDownloadMusicVideo = Programs.GetProgramID(Id) == Programs.ID.FreeYouTubeToMP3ConverterClassic;

			DownloadMusicStripMenuItem.Visible = isDownloadMusicVideo;
			ChangeMusicVideoModeStripMenuItem.Visible = isDownloadMusicVideo;

			PrimaryToolStripMenuItem.Visible = !isDownloadMusicVideo;
			standardMenuItem1.Visible = !isDownloadMusicVideo;
			standardMenuItem2.Visible = !isDownloadMusicVideo;
			standardMenuItem3.Visible = !isDownloadMusicVideo;
			standardMenuItem4.Visible = !isDownloadMusicVideo;
			standardMenuItem5.Visible = !isDownloadMusicVideo;
			standardMenuItem6.Visible = !isDownloadMusicVideo;
			standardMenuItem7.Visible = !isDownloadMusicVideo;
			standardMenuItem8.Visible = !isDownloadMusicVideo;
			standardMenuItem9.Visible = !isDownloadMusicVideo;

			// The DPI adjustment runs only for these two program IDs.
			if (isDownloadMusicVideo || Programs.GetProgramID(Id) == Programs.ID.FreeYouTubeToDVDConverter)
			{
				if (!ThemeManager.Initialized)
				{
					ThemeManager.Init(this);
				}

				if (ThemeManager.Initialized)
				{
					ThemeManager.AdjustOnDpiChange(Id);
				}
			}

			if (AlnoZa.AppFx.DvsMain.Log.IsInfoEnabled) 
				AlnoZa.AppFx.DvsMain.Log.Info("Main.SetCulture: Done");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyDefaultFormatToSubItems()
		{
			AlnoZa.AppFx.DvsMain.Log.Debug("Updating formats");

			foreach (DliItem oItem in downloadView.Items)
			{
				if (oItem.IsMultiItem)
				{
					DliItemInfo olInfo = oItem.UserData as DliItemInfo;
					// Only multi-items that are not in full download mode and have at least one
					// sub-item are touched; if their playlist preset resolves to the MP3 name,
					// every sub-item is set to MP3.
					if ((olInfo != null) && !olInfo.FullDownloadMode && (olInfo.SubItems != null) && (olInfo.SubItems.Count > 0))
					{
						var preset = presets.Presets[olInfo.DefaultFormatForPlaylist];
						System.Resources.ResourceManager resources = new System.Resources.ResourceManager(CommonData.ResourseBaseFilename, typeof(AlnoZa.Resources.CommonData).Assembly);
						string shortName = resources.GetString(preset.Name); // short name
						if (shortName != null && shortName == L10nResource.PresetsStrings.FMT_MP3_Name)
						{
							foreach (DliItem oSubItem in olInfo.SubItems)
							{
								oSubItem.SelectedFormat = L10nResource.PresetsStrings.FMT_MP3_Name;
							}
						}
					}
				}
			}
		}

		#region Initialization

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool LoadPresets()
		{
			if (Log.IsDebugEnabled)
				Log.Debug("Loading presets");

			base.LoadPresets();

			bool result = false;

			presetCollection = new PresetCollection();
			presets = new PresetCollection();

			string sDefaultPresetFile = GetProfileXmlFileName();

			string sUserPresetFilePath = AppRoamingPath + @"\" + sDefaultPresetFile;

			string sInstalledPresetFilePath = propman[Defs.PN.AppPath.ToString()] + sDefaultPresetFile;

			// On first run the installed file is copied into the roaming folder; if the copy
			// fails, it is logged and loading is attempted anyway.
			if (!File.Exists(sUserPresetFilePath))
			{
				try
				{
					File.Copy(sInstalledPresetFilePath, sUserPresetFilePath);
				}
				catch
				{
					if (Log.IsErrorEnabled)
						Log.Error("Load Presets :: Failed to copy " + sInstalledPresetFilePath + " to " + sUserPresetFilePath + ".");
					result = false;
				}
			}

			try
			{
				presetCollection.Load(sUserPresetFilePath);
				result = true;
			}
			catch
			{
				// The flag limits recovery to one attempt. The recursive call rebuilds both
				// collections and recopies the installed file, since the broken file has been
				// moved away; this call still returns false.
				if (!PresetLoadErrorReported)
				{
					PresetLoadErrorReported = true;

					// For example, "presets.xml" becomes "presets.broken.xml" in the same folder.
					string sBackupFilePath = Path.GetDirectoryName(sUserPresetFilePath) + @"\" + Path.GetFileNameWithoutExtension(sUserPresetFilePath) + ".broken" + Path.GetExtension(sUserPresetFilePath);
					sBackupFilePath = FileUtils.AppendIndexToFileName(sBackupFilePath);
					try
					{
						File.Move(sUserPresetFilePath, sBackupFilePath);
					}
					catch
					{
					}

					LoadPresets();
				}
				result = false;
			}

			// For example, "presets.xml" gives AppPath + "presets_default.xml"; the name is
			// appended directly to AppPath.
			string sDataFolder = propman[Defs.PN.AppPath.ToString()] + Path.GetFileNameWithoutExtension(GetProfileXmlFileName()) + "_default.xml";

			try
			{
				presets.Load(sDataFolder);
			}
			catch
			{
				if (Log.IsErrorEnabled)
					Log.Error("Load Presets :: Failed to load profiles: " + sDataFolder);
				// A failure here makes the result false even if the user file loaded.
				result = false;
			}

			if (Log.IsDebugEnabled)
				Log.Debug("Presets are loaded");

			return result;
		}

		#endregion Initialization

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetLocalizedString(string id)
		{
			System.Resources.ResourceManager comStrings;
			string sStringValue = "";
			try
			{
				// Common strings are checked first, and the YouTube strings only when the first
				// lookup is null or empty; any exception leaves whatever value was found so far,
				// initially "".
				comStrings = new System.Resources.ResourceManager(CommonStrings.ResourceManager.BaseName, typeof(AlnoZa.Resources.CommonData).Assembly);
				sStringValue = (string)comStrings.GetObject(id);
				if (string.IsNullOrEmpty(sStringValue))
				{
					System.Resources.ResourceManager ytStrings = new System.Resources.ResourceManager(Strings.ResourceManager.BaseName, typeof(Strings).Assembly);
					sStringValue = (string)ytStrings.GetObject(id);
				}
			}
			catch { }
			return sStringValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool CheckForPrerequisites()
		{
			// The result of this call is ignored, and the method always returns true.
			AlnoZa.AppFx.Helper.isEngineFullFeatured();

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void doStartupCheck()
		{
			// The proxy is checked and applied before the credentials and the update check, which
			// may need the network.
			CheckProxy(true);

			UpdateProxySettings();

			ApplyNicoVideoCredentials();

			doStartupCheckForUpdates(true);
			return;
		}
	}
}
