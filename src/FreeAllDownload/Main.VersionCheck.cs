/*
 * Checks for updates and applies the program's startup settings. CheckForUpdates takes a boxed
 * bool for silent mode and splits the downloaded update info at '#'. The part after '#' is
 * compared with a stored registry value and announced through Invoke when it changed. The part
 * before '#' holds the program version and the shared component version, each compared with what
 * is installed. An outdated program raises the exit message, and an outdated shared file is
 * replaced by a newly downloaded copy. SelectPreset and GetPresetsInCategory map a preset to its
 * category and its position there, and InitializeFromCommandLine applies the arguments, the saved
 * lists and the startup checks while the input buttons are disabled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.Threading;
using System.Diagnostics;
using System.Net;
using System.Resources;
using System.ComponentModel;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.SlibPinv;
using AlnoZa.Controls;
using AlnoZa.Presets;
using System.Runtime.CompilerServices;
using System.IO;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		void CheckForUpdates(object silentMode)
		{
            // The state carries the owner and the silent flag into OnVersionChanged, which runs
            // later on the UI thread.
            UpdateState state = new UpdateState();
            state.owner = this;

            if (Log != null)
            {
                Log.Debug(StringTable.StringTable.Get(18012));
            }

            // silentMode must be a boxed bool; a null or a value of another type throws here.
            state.silent = (bool)silentMode;

            string updateInfo = DownloadUpdateInfo();

            // An empty or failed download ends the check with nothing announced.
            if (string.IsNullOrEmpty(updateInfo))
            {
                return;
            }

            string versions = null;
            // For an info string "A#B", versions is "A" and newValue is "B". Without '#', versions
            // stays null and the check ends below.
            int separator = updateInfo.IndexOf('#');

            if (updateInfo != null && separator != -1)
            {
                versions = updateInfo.Substring(0, separator);

                string storedValue = null;

                // A failed read leaves storedValue null, so any newValue counts as changed.
                try
                {
                    storedValue = Regedit.ReadString(false, StringTable.StringTable.Get(18048), StringTable.StringTable.Get(18110), null);
                }
                catch
                {
                }

                string newValue = updateInfo.Substring(separator + 1);

                if (newValue != storedValue)
                {
                    // The value is written and OnVersionChanged runs on the UI thread while
                    // itemsLock is held. ProcessDownloadList takes the same lock.
                    lock (itemsLock)
                    {
                        Regedit.WriteValue(false, StringTable.StringTable.Get(18128), StringTable.StringTable.Get(18190), newValue);
                        Invoke(new MethodInvoker(state.OnVersionChanged));
                    }
                }
            }

            if (versions == null)
            {
                return;
            }

            // The separator comes from the string table. Without it, appVersion stays null and
            // sharedVersion gets the whole versions text.
            separator = versions.IndexOf(StringTable.StringTable.Get(18208));

            string appVersion = null;
            string sharedVersion = null;

            if (separator != -1)
            {
                appVersion = versions.Substring(0, separator);
            }

            if (separator < versions.Length)
            {
                sharedVersion = versions.Substring(separator + 1);
            }

            string installedVersion = Regedit.ReadString(true, Programs.DVS_REG_ROOT, Programs.RVN.Version.ToString(), "");
            // Both versions of each pair must parse; if either gives null, the rest of the check
            // is skipped, including the shared component step.
            Version current = ParseVersion(installedVersion);

            if (current == null)
            {
                return;
            }

            Version latest = ParseVersion(appVersion);

            if (latest == null)
            {
                return;
            }

            // appOutdated is true only when the installed version sorts before the latest one.
            bool appOutdated = current.CompareTo(latest) < 0;

            if (Log != null)
            {
                Log.Debug(StringTable.StringTable.Get(18214) + installedVersion);
                Log.Debug(StringTable.StringTable.Get(18256) + appVersion);
            }

            string sharedDir = Regedit.ReadString(true, Programs.DVS_REG_ROOT, Programs.RVN.SharedDir.ToString(), "");
            // The file name is appended to the SharedDir value with no separator added in between.
            string sharedFile = sharedDir + StringTable.StringTable.Get(18286);
            string sharedFileVersion = null;

            try
            {
                // If the file is missing or unreadable, the error is logged and sharedFileVersion
                // stays null.
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(sharedFile);
                sharedFileVersion = versionInfo.FileVersion;
            }
            catch (Exception ex)
            {
                Log.Error(StringTable.StringTable.Get(18316) + ex.ToString());
            }

            current = ParseVersion(sharedFileVersion);

            if (current == null)
            {
                return;
            }

            latest = ParseVersion(sharedVersion);

            if (latest == null)
            {
                return;
            }

            bool sharedOutdated = current.CompareTo(latest) < 0;

            if (Log != null)
            {
                Log.Debug(StringTable.StringTable.Get(18386) + sharedFileVersion);
                Log.Debug(StringTable.StringTable.Get(18434) + sharedVersion);
            }

            // The exit message is shown first. The shared component step still follows once the
            // wait below ends.
            if (appOutdated)
            {
                Invoke(new MethodInvoker(ShowExitMessage));
            }

            // Blocks this thread until cancelEvent is signalled; only then does the shared
            // component step go on.
            cancelEvent.WaitOne();

            // Nothing is downloaded when the info gave no shared version or the installed file is
            // not older.
            if (string.IsNullOrEmpty(sharedVersion) || !sharedOutdated)
            {
                return;
            }

            UpdateWorker worker = new UpdateWorker();
            worker.state = state;

            // The new file lands in the app data folder under dataFileName and is moved over the
            // shared file afterwards.
            string downloadPath = Path.Combine(AlnoZa.Utils.FileUtils.GetDvsPath(AlnoZa.Utils.FileUtils.DvsFolderType.AppData), dataFileName);

            try
            {
                WebClient wc = new WebClient();

                try
                {
                    // The configured proxy is used only when GetWebProxy returns one; otherwise
                    // WebClient keeps its default proxy.
                    WebProxy proxy = GetWebProxy();

                    if (proxy != null)
                    {
                        wc.Proxy = proxy;
                    }

                    wc.DownloadFile(
                        AlnoZa.Utils.DvsUrls.UpdateDirectoryUrl + "/lfapps.xml",
                        downloadPath);
                }
                finally
                {
                    // The client is disposed whether the download succeeds or throws. A failure is
                    // logged and leaves the shared file untouched.
                    if (wc != null)
                    {
                        ((IDisposable)wc).Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(string.Format("Error in downloading.  reason: {0}", e.ToString()));
                return;
            }

            // A return code of 0 ends the check quietly. Any other code reaches OnSharedUpdated on
            // the UI thread.
            worker.retCode = MoveFileSafely(downloadPath, sharedFile, true);

            if (worker.retCode == 0)
            {
                return;
            }

            Invoke(new MethodInvoker(worker.OnSharedUpdated));
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		void SelectPreset (int presetIndex)
		{
			// presetIndex is a zero-based index into presetCollection.Presets.
			Preset sPreset = presetCollection.Presets[presetIndex];
			int categoryIndex;
			int preset;

            // With a real extender, the category index and the preset's position within that
            // category are stored and the extender is notified. The combo box is not touched in
            // that case.
            if (!(appExtender is DummyExtender))
            {
                categoryIndex = presetCollection.Categories.IndexOf(sPreset.Category);

                if (categoryIndex >= 0)
                {
                    GetProvider().set(Defs.PN.LastCategoryIndex.ToString(), categoryIndex);
                }

                // The stored index counts within the category, so the third preset of its category
                // stores 2. A -1 result is not stored.
                preset = GetPresetsInCategory(categoryIndex).IndexOf(sPreset);

                if (preset >= 0)
                {
                    GetProvider().set(Defs.PN.LastPresetIndex.ToString(), preset);
                }

                appExtender.DoAction(Defs.ACT.OnPresetChanged, this, presetCollection, null, null);
                return;
            }

			// Combo entries are offset by one from the presets, and an index past the end falls
			// back to entry 0. With 5 entries, index 3 selects 4 and index 4 selects 0.
			presetComboBox.SelectedIndex = (presetComboBox.Items.Count > (presetIndex + 1))? presetIndex + 1 : 0;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		IList<Preset> GetPresetsInCategory (int category)
		{
            if (Log.IsTraceEnabled)
                Log.Trace("GetPresetsForCategory()");

            IList<Preset> presets = new List<Preset>();
			// category is an index into Categories. Presets match by category name and keep their
			// order from Presets.
			string categoryName = presetCollection.Categories[category];

			foreach (Preset curPreset in presetCollection.Presets)
			{
				if (curPreset.Category == categoryName)
				{
					presets.Add(curPreset);
				}
			}

			return presets;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		void InitializeFromCommandLine ()
		{
            // Both input buttons are disabled while saved items, arguments and URLs are processed;
            // addButton is enabled again near the end.
            addButton.Enabled = false;
            actionButton2.Enabled = false;

            SysUtils.DisableClickSounds();
            UpdateProxySettings();

            // AdsHelper.getAdsParams runs on its own thread, which is given this thread's UI
            // culture.
            Thread pingServerThread = new Thread(AdsHelper.getAdsParams);
            pingServerThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            pingServerThread.Start();

            downloadQueue.LoadItems();

            // An empty popular list after loading is filled from GetPopularItems2 before the menu
            // is built from it.
            if (downloadQueue.PopularItems.Count == 0)
            {
                downloadQueue.PopularItems = GetPopularItems2();
            }

            BuildPopularMenu(downloadQueue.PopularItems);
            downloadView.Refresh();

            if (CommandLineHelper.ReadCmdArgs())
            {
                // Command-line preset indexes are one-based, so PresetDIndex 2 stores quality 1. A
                // value of 0 or one past the preset count keeps any stored quality; only a missing
                // quality gets the default preset.
                if (CommandLineHelper.PresetDIndex > 0 && presets.Presets.Count >= CommandLineHelper.PresetDIndex)
                {
                    GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), CommandLineHelper.PresetDIndex - 1);
                }
                else if (!GetProvider().containsKey(Defs.PN.DesiredVideoQuality.ToString()))
                {
                    GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), presets.DefaultPreset);
                }

                // PresetCIndex is also one-based and is dropped when it exceeds the preset count.
                // A value of 0 selects the first combo entry only when there is no extender.
                if (CommandLineHelper.PresetCIndex > 0)
                {
                    if (presetCollection.Presets.Count >= CommandLineHelper.PresetCIndex)
                    {
                        SelectPreset(CommandLineHelper.PresetCIndex - 1);
                    }
                }
                else if (CommandLineHelper.PresetCIndex == 0 && appExtender is DummyExtender)
                {
                    presetComboBox.SelectedIndex = 0;
                }

                if (!string.IsNullOrEmpty(CommandLineHelper.OutputDir))
                {
                    GetProvider().set(Defs.PN.OutputFolder.ToString(), CommandLineHelper.OutputDir);
                    Log.Debug(StringTable.StringTable.Get(18604) + CommandLineHelper.OutputDir);
                }
            }

            // The user's AskToPastePlaylist value is saved and set to false, so the command-line
            // URLs and URL file below are processed with it off. The saved value is restored
            // afterwards.
            bool askToPastePlaylist = GetProvider().getBool(PreferenceKeys.AskToPastePlaylist.ToString());
            GetProvider().set(PreferenceKeys.AskToPastePlaylist.ToString(), false);

            if (!string.IsNullOrEmpty(CommandLineHelper.Urls))
            {
                ProcessUrls(CommandLineHelper.Urls, true, false, true, false, false);
            }

            if (!string.IsNullOrEmpty(CommandLineHelper.UrlsFilePath))
            {
                StartDownload(CommandLineHelper.UrlsFilePath, true, false);
            }

            GetProvider().set(PreferenceKeys.AskToPastePlaylist.ToString(), askToPastePlaylist);

            if (GetProvider().getBool(PreferenceKeys.SaveHistory.ToString()))
            {
                // The history view is refreshed with true only when no URLs came from the command
                // line.
                RefreshListView(string.IsNullOrEmpty(CommandLineHelper.Urls) && string.IsNullOrEmpty(CommandLineHelper.UrlsFilePath));
            }

            addButton.Enabled = true;
            addButton.Focus();

            InitializeControls();
            InitializeState();

            // Clipboard text is added only with auto-paste on, after the controls and state have
            // been initialized.
            if (GetProvider().getBool(Defs.PN.AutoPasteUrl.ToString()) && Clipboard.ContainsText())
            {
                ProcessUrls(Clipboard.GetText(), true, false, true, false, false);
            }

            // When the notify setting is on and the check in Functions reports true, the dialog is
            // shown. If the limit setting is also on, the connection count is set to its reduced
            // constant.
            if (GetProvider().getBool(PreferenceKeys.NotifyAboutRunningAvg.ToString()) && Functions.checkForAVG())
            {
                ShowRunningAvgDialog();

                if (GetProvider().getBool(PreferenceKeys.LimitDownloadTo3threads.ToString()))
                {
                    GetProvider().set(PreferenceKeys.NumberOfConnections.ToString(), NR_OF_CONNECTIONS_IF_AVG_RUNNING);
                }
            }
		}
	}
}
