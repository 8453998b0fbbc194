/*
 * Runs the options dialog and handles a group of menu and link clicks for the main window.
 * ApplySettings saves several preferences before the dialog and adjusts the download slot and
 * connection counts in the shared preference provider. It then shows the options dialog modally.
 * On OK it passes the edited values to the download helper, converter, tray, menus, browser
 * context menus and proxy, and some of this work runs only when a saved setting changed. The link
 * handlers open a URL in the browser and log an error on a nonzero result, while two of them pass
 * a URL to ProcessUrls instead.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;

using VideoDownloader;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Values read before the dialog are kept as locals, so that after OK the costly work
        /// (preset reload, context-menu registration, clipboard processing) runs only for settings
        /// the user actually changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplySettings(object sender, EventArgs e)
        {
            if (DvsMain.Log.IsDebugEnabled)
                DvsMain.Log.Debug(StringTable.Get(14376));

            bool autoPasteUrl = GetProvider().getBool(Defs.PN.AutoPasteUrl.ToString());
            int desiredQuality = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
            GetProvider().getString(Defs.PN.OutputFolder.ToString());
            bool addToIECtxMenu = GetProvider().getBool(PreferenceKeys.AddToIECtxMenu.ToString());
            bool addToFFCtxMenu = GetProvider().getBool(PreferenceKeys.AddToFFCtxMenu.ToString());

            // The cookie flag comes from the registry under the shared program root, not from the
            // provider. A missing value defaults to 1, so cookies count as on unless a stored
            // value is zero or negative. It is copied into the provider so the dialog can show it.
            bool useCookies = Regedit.ReadInt(false, Programs.DVS_REG_ROOT + Programs.ID.FreeStudio.ToString(), Defs.CommonPN.UseCookies.ToString(), 1) > 0;
            GetProvider().set(Defs.CommonPN.UseCookies.ToString(), useCookies);

            new PropsBuffer(GetProvider());

            // Without acceleration only one content slot is allowed, so the count is forced to 1
            // before the dialog sees it.
            if (!GetProvider().get<bool>(PreferenceKeys.EnableAcceleratedDownload.ToString(), false))
                GetProvider().set(PreferenceKeys.SlotsForContentDownload.ToString(), 1);

            // The slot count is capped at connectionCountCap. For example, a stored 8 with a cap
            // of 4 becomes 4, and a missing value falls back to ContentSlots before the cap is
            // applied.
            int value = GetProvider().get<int>(PreferenceKeys.SlotsForContentDownload.ToString(), ContentSlots);
            GetProvider().set(PreferenceKeys.SlotsForContentDownload.ToString(), Math.Min(value, connectionCountCap));

            value = GetProvider().getInt(PreferenceKeys.NumberOfConnections.ToString());
            GetProvider().set(PreferenceKeys.NumberOfConnections.ToString(), Math.Min(value, MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION));

            // These values are for display only: the update-check result, the logger level from
            // the registry (trace level when absent) and the title with version.
            GetProvider().set(Defs.PN.CheckUpdateResult.ToString(), updateChecker.Result);
            GetProvider().set(Defs.PN.LogLevel.ToString(), Regedit.ReadInt(false, Programs.DVS_REG_ROOT + Defs.PN.Logger.ToString(), Defs.PN.LogLevel.ToString(), Logger.LevelTrace));
            GetProvider().set(Defs.PN.AppTitleWithVersion.ToString(), getAppTitleWithVersion());

            SetDialogCulture(GetCultureInfo(GetCurrentCultureName()));

            new StringBuilder(SerializeStorableProps(GetProvider()), 5000);
            new StringBuilder(5000);

            // The rest runs only on OK. On cancel, the caps written above stay in the provider,
            // but no runtime component is updated.
            DialogResult result = CreateOptionsDialog().ShowModal(GetProvider());
            if (result == DialogResult.OK)
            {
                // When the check returns true and the three-thread limit is set, the connection
                // count is replaced by NR_OF_CONNECTIONS_IF_AVG_RUNNING before it reaches the
                // download helper.
                if (Functions.checkForAVG() && GetProvider().getBool(PreferenceKeys.LimitDownloadTo3threads.ToString()))
                    GetProvider().set(PreferenceKeys.NumberOfConnections.ToString(), NR_OF_CONNECTIONS_IF_AVG_RUNNING);

                int slots = ContentSlots;

                int connections = GetProvider().get<int>(PreferenceKeys.NumberOfConnections.ToString(), ConnectionCount);
                // A count of zero or less is not sent, so the helper keeps its previous thread
                // count.
                if (connections > 0)
                    dlhpr.setProperty(dlhpr.s_pszConfig_downloadThreadCount, connections.ToString());

                ulong maxSpeed = (ulong)GetProvider().get<int>(PreferenceKeys.DownloadMaxSpeed.ToString(), 0);
                dlhpr.setProperty(dlhpr.s_pszConfig_maxDownloadSpeed, maxSpeed.ToString());

                // The slot count is written back as ContentSlots when acceleration is on,
                // otherwise as 1.
                if (!GetProvider().get<bool>(PreferenceKeys.EnableAcceleratedDownload.ToString(), false))
                    slots = 1;
                GetProvider().set(PreferenceKeys.SlotsForContentDownload.ToString(), slots);

                // Called after the provider edits above, so it sees the adjusted connection and
                // slot counts.
                WriteProviderValues();

                popularMenu.Visible = GetProvider().getBool(PreferenceKeys.ShowPopularMenu.ToString());

                string outputFolder = GetProvider().getString(Defs.PN.OutputFolder.ToString());
                SetOutputFolderForItems(null, outputFolder);

                // Clipboard text is processed right away only when auto-paste changed from off to
                // on and the clipboard holds text. If the option was already on, nothing happens
                // here.
                if (!autoPasteUrl && GetProvider().getBool(Defs.PN.AutoPasteUrl.ToString()) && ClipboardHasText())
                    ProcessUrls((string)GetClipboardText(), true, false, true, false, false);

                // Presets are reloaded and the quality is reapplied only when the desired quality
                // index changed.
                if (desiredQuality != GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString()))
                {
                    ReloadPresets();
                    ApplyDesiredQuality();
                }

                bool current = GetProvider().getBool(PreferenceKeys.AddToIECtxMenu.ToString());
                // Each browser's context menu is updated only when its flag flipped; the new flag
                // decides whether the entry is added or removed.
                if (addToIECtxMenu != current)
                    BrowserHelper.AddOrRemoveToBrowserCtxMenu(BrowserType.IEBrowser, appAsmName, current);

                current = GetProvider().getBool(PreferenceKeys.AddToFFCtxMenu.ToString());
                if (addToFFCtxMenu != current)
                    BrowserHelper.AddOrRemoveToBrowserCtxMenu(BrowserType.Firefox, appAsmName, current);

                isAcceleratedMode = true;
                MinimizeToTray = GetProvider().getBool(PreferenceKeys.MinimizeToSystemTray.ToString());

                CheckProxy(true);

                // A zero timeout only tests the event. If an exit was requested, the remaining
                // updates and the closing debug log are skipped.
                if (appExitRequestedEvent.WaitOne(0))
                    return;

                UpdateProxySettings();
                ApplyNicoVideoCredentials();
                UpdateItemTags();
                UpdateMenus();

                trayIcon.Visible = GetProvider().getBool(PreferenceKeys.MinimizeToSystemTray.ToString());
                SetPresetComboEnabled(true);

                GetConverter().overrideExistingFiles = GetProvider().getBool(PreferenceKeys.OverrideExistingFiles.ToString());
                // The acceleration flag is stored as 1 or 0 rather than as a bool.
                MediaConverter.convPriority = GetProvider().getInt(PreferenceKeys.ConversionPriority.ToString());
                MediaConverter.acceleratorActivated = GetProvider().getBool(Defs.PN.AccelerateEncoding.ToString()) ? 1 : 0;
            }

            if (DvsMain.Log.IsDebugEnabled)
                DvsMain.Log.Debug(StringTable.Get(14420));
        }

        /// <summary>
        /// A call with no argument enables the combo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetPresetComboEnabled(bool enabled = true)
        {
            presetComboBox.Enabled = enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnTwitterClick(object sender, EventArgs e)
        {
            // The URL is built from a template with the current culture name. A nonzero result
            // from OpenUrlInBrowser counts as failure and is only logged, together with the URL.
            string url = LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.TwitterRedirectUrlTemplate, true, 0);
            if (NetUtils.OpenUrlInBrowser(url) != 0)
                DvsMain.Log.Error(string.Concat(StringTable.Get(14464), url, StringTable.Get(14506)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnFacebookClick(object sender, EventArgs e)
        {
            string url = LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.FacebookRedirectUrlTemplate, true, 0);
            if (NetUtils.OpenUrlInBrowser(url) != 0)
                DvsMain.Log.Error(string.Concat(StringTable.Get(14534), url, StringTable.Get(14576)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnGooglePlusClick(object sender, EventArgs e)
        {
            string url = LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.GooglePlusRedirectUrlTemplate, true, 0);
            if (NetUtils.OpenUrlInBrowser(url) != 0)
                DvsMain.Log.Error(string.Concat(StringTable.Get(14604), url, StringTable.Get(14646)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDonateClick(object sender, EventArgs e)
        {
            // The donate URL is used as it is, with no culture formatting.
            string url = DvsUrls.DonateUrl;
            if (NetUtils.OpenUrlInBrowser(url) != 0)
                DvsMain.Log.Error(string.Concat(StringTable.Get(14674), url, StringTable.Get(14716)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnHomepageLinkClick(object sender, EventArgs e)
        {
            // DefaultTitle goes through ProcessUrls here, while OnSupportLinkClick opens the same
            // value directly in the browser.
            ProcessUrls(DownloadHelpers.DefaultTitle, false, false, true, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReleaseNotesMenuClick(object sender, EventArgs e)
        {
            ProcessUrls(DownloadHelpers.DefaultStatus, false, false, true, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnSupportLinkClick(object sender, EventArgs e)
        {
            string url = DownloadHelpers.DefaultTitle;
            if (NetUtils.OpenUrlInBrowser(url) != 0)
                DvsMain.Log.Error(string.Concat(StringTable.Get(14744), url, StringTable.Get(14786)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnReleaseNotesLinkClick(object sender, EventArgs e)
        {
            string url = DownloadHelpers.DefaultStatus;
            if (NetUtils.OpenUrlInBrowser(url) != 0)
                DvsMain.Log.Error(string.Concat(StringTable.Get(14814), url, StringTable.Get(14856)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPresetSelectionChanged(object sender, EventArgs e)
        {
            // While accelerationEnabled is set, selection changes do nothing, so no preset,
            // conversion or size updates happen.
            if (accelerationEnabled)
                return;

            if (DvsMain.Log.IsDebugEnabled)
                DvsMain.Log.Debug(StringTable.Get(14884));

            // No selection (index -1) counts as the first preset.
            int index = presetComboBox.SelectedIndex > -1 ? presetComboBox.SelectedIndex : 0;

            // For the classic program ID, picking any preset but the first while the desired
            // quality is the last preset index resets quality to the default. For example, with 5
            // presets, a stored quality of 4 and index 2 give DefaultPreset, and then
            // ApplyDesiredQuality runs.
            if (Programs.GetProgramID(Id) == Programs.ID.FreeYTVDownloaderClassic
                && index > 0
                && GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString()) == presets.Presets.Count - 1)
            {
                GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), presets.DefaultPreset);
                ApplyDesiredQuality();
            }

            UpdatePresetDescription();
            GetProvider().set(Defs.PN.LastPresetIndex.ToString(), index);
            // The conversion flag is recomputed from the new selection before the size estimate is
            // sent to the extender under UpdateSize.
            GetProvider().set(PreferenceKeys.ConversionNeeded.ToString(), GetConversionNeeded());
            appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateSelectedSize(), null, null);
        }

        /// <summary>
        /// This empty handler can be attached wherever an event needs a handler with no effect.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DoNothing(object sender, EventArgs e)
        {}
    }
}
