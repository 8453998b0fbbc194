/*
 * Keeps the download list and a web banner in the main window up to date. GetTotalProgress
 * combines active and queued items into one duration-weighted percentage. MarkItemFailed and
 * StampDownloadDate update single items. WriteProviderValues writes changed preferences to the
 * registry before the base save. InitializeBanner creates the banner hidden and wires its events.
 * showBanner makes it visible and starts the refresh timer, and OnBannerReady and OnBannerClosed
 * take the banner's height from the download list and give it back. Handlers that may run off the
 * UI thread pass themselves to Invoke and return.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.Controls;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
    public partial class Main : DvsMain
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private float GetTotalProgress()
        {
            // Each counted item adds its percentage times its share of the selected duration. For
            // example, with 300 s selected, a 60 s item at 50% adds 0.2 * 50 = 10.
            float total = 0f;
            try
            {
                float selectedDuration = (float)GetSelectedDuration();
                foreach (DliItem item in this.downloadView.Items)
                {
                    bool inProgress = VideoDownloader.DownloadHelpers.IsItemInProgress(item);
                    // Items that are neither in progress nor queued add nothing. A queued item
                    // that is not in progress counts as 100% below.
                    if (!inProgress && !this.queuedItems.Contains(item))
                    {
                        continue;
                    }
                    double duration;
                    if (item.IsMultiItem)
                    {
                        // For multi-items, the weight comes from the selected videos' duration in
                        // UserData, not from the item's own Duration.
                        duration = (item.UserData as DliItemInfo).SelectedVideosDuration;
                    }
                    else
                    {
                        duration = item.Duration;
                    }
                    duration /= selectedDuration;
                    float progress;
                    if (!inProgress)
                    {
                        progress = 100f;
                    }
                    else if (!item.IsMultiItem && GetProvider().getBool(PreferenceKeys.ConversionNeeded.ToString()))
                    {
                        // When conversion is needed, downloading and converting each fill half the
                        // range. At 40%, a downloading item gives 50 * (0 + 0.4) = 20, and a
                        // converting item gives 50 * (1 + 0.4) = 70.
                        progress = 50f * (((item.State == DliItem.ItemState.Converting) ? 1 : 0) + item.Progress / 100f);
                    }
                    else
                    {
                        progress = item.Progress;
                    }
                    total += (float)(progress * duration);
                }
            }
            catch (Exception ex)
            {
                // On an exception the error is logged and the total summed so far is returned.
                DvsMain.Log.Error(StringTable.Get(9342) + ex.Message);
            }
            return total;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void MarkItemFailed(DliItem item, string error)
        {
            // Calls from worker threads are sent again on the UI thread, and the outer call stops
            // here.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<DliItem, string>(this.MarkItemFailed), new object[] { item, error });
                return;
            }
            // The item's previous LastError is passed along, and an empty or null message is
            // replaced with the generic unknown-error text.
            VideoDownloader.DownloadHelpers.SetItemErrorStatus(item, (item.UserData as DliItemInfo).LastError, string.IsNullOrEmpty(error) ? GetUnknownErrorText() : error);
            item.State = DliItem.ItemState.Failed;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetDownloadDate(DliItem item, DateTime datetime)
        {
            (item.UserData as DliItemInfo).DownloadDate = datetime;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void StampDownloadDate(DliItem item)
        {
            (item.UserData as DliItemInfo).DownloadDate = DateTime.Now;
            // The status column shows the stamp just stored, formatted with a format string from
            // the string table.
            item.Status = (item.UserData as DliItemInfo).DownloadDate.ToString(StringTable.Get(9408));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplyConversionPreset(DliItem item)
        {
            if (DvsMain.Log.IsDebugEnabled)
            {
                DvsMain.Log.Debug(StringTable.Get(9436));
            }
            // The stream format is chosen from the loaded presets by the desired quality level and
            // the PreferMP4 preference.
            int quality = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
            VideoDownloader.DownloadHelpers.SelectStreamFormat(this.presets.Presets, quality, item, GetProvider().getBool(PreferenceKeys.PreferMP4.ToString()));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OpenOutputFolder()
        {
            if (DvsMain.Log.IsDebugEnabled)
            {
                DvsMain.Log.Debug(StringTable.Get(9506));
            }
            // With exactly one item selected, the per-item output handler runs instead of opening
            // the general folder.
            if (this.downloadView.SelectedItems.Count == 1)
            {
                this.OnOpenOutputClicked(null, null);
                return;
            }
            try
            {
                // CreateDirectory makes sure the folder exists before it is opened. Any exception
                // in this block is swallowed, so a failure only means no folder opens.
                Directory.CreateDirectory(GetProvider().getString(Defs.PN.OutputFolder.ToString()));
                if (Directory.Exists(GetProvider().getString(Defs.PN.OutputFolder.ToString())))
                {
                    ProcessStartInfo info = new ProcessStartInfo(GetProvider().getString(Defs.PN.OutputFolder.ToString()));
                    Process.Start(info);
                }
            }
            catch
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void WriteProviderValues()
        {
            // Registry values that are absent read as 1 (true). Each preference is written back
            // only when it differs from the provider's value.
            bool storedUseCookies = Regedit.ReadInt(false, Programs.DVS_REG_ROOT + Programs.ID.FreeStudio.ToString(), Defs.CommonPN.UseCookies.ToString(), 1) > 0;
            bool storedParsePlaylists = Regedit.ReadInt(false, Programs.DVS_REG_ROOT + Programs.ID.FreeStudio.ToString(), PreferenceKeys.ParseDMPlaylists.ToString(), 1) > 0;
            bool useCookies = GetProvider().get<bool>(Defs.CommonPN.UseCookies.ToString(), true);
            if (storedUseCookies != useCookies)
            {
                Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), Defs.CommonPN.UseCookies.ToString(), useCookies ? 1 : 0);
            }
            bool parsePlaylists = GetProvider().get<bool>(PreferenceKeys.ParseDMPlaylists.ToString(), true);
            if (storedParsePlaylists != parsePlaylists)
            {
                Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), PreferenceKeys.ParseDMPlaylists.ToString(), parsePlaylists ? 1 : 0);
            }
            // Proxy settings and the base save come first, and the ProgramTerminatedUnexpectedly
            // value is set to 0 after both.
            this.WriteProxySettingsToRegistry();
            base.WriteProviderValues();
            Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), Defs.PN.ProgramTerminatedUnexpectedly.ToString(), 0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeBanner()
        {
            // The banner starts hidden and is shown only through showBanner.
            this.webBanner = new WebBanner(DvsMain.Log);
            this.webBanner.Parent = this;
            this.webBanner.Visible = false;
            this.webBanner.Font = new Font(this.Font, FontStyle.Regular);
            this.webBanner.onLinkClicked += new EventHandler<LinkLabelLinkClickedEventArgs>(this.OnBannerLinkClicked);
            this.webBanner.onCloseBanner += new EventHandler<EventArgs>(this.OnBannerClosed);
            this.webBanner.onBannerReady += new EventHandler<EventArgs>(this.OnBannerReady);
            this.webBanner.onPageLoaded += new VoidStringDelegate(this.OnBannerPageLoaded);
            this.webBanner.onBlackLinkNavigation += new VoidDelegate(this.OnBlackLinkNavigation);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnBlackLinkNavigation()
        {
            // Stopping and restarting the timer makes the refresh interval count again from this
            // navigation.
            this.bannerRefreshTimer.Stop();
            this.UpdateBannerLayout(true, false);
            this.bannerRefreshTimer.Start();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnBannerPageLoaded(string url)
        {
            // A page load whose URL differs from CurrentBannerUrl is reported as an ads display
            // error.
            if (!string.Equals(url, this.CurrentBannerUrl))
            {
                this.ReportAdsShowError(StringTable.Get(9554));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowPremiumOffer(bool fromBanner = false)
        {
            string language = Thread.CurrentThread.CurrentUICulture.Name;
            int result = -1;
            // Only results 4 and 5 go on to open the store page; any other result returns here.
            result = dlforms.showPremiumOfferForm((uint)this.Handle.ToInt32(), LocaleUtils.csharpLangToQtLang(language));
            if (result != 4 && result != 5)
            {
                return;
            }
            // The store URL is localised, the prefix is removed, one substring is replaced, and
            // then the prefix is put back.
            string url = DvsUrls.kHttpPrefix + LocaleUtils.FormatDvsStringWithCultureID(DvsUrls.StoreUrl, false, 0, false).Replace(DvsUrls.kHttpPrefix, "").Replace(StringTable.Get(9566), StringTable.Get(9574));
            if (fromBanner)
            {
                url = url + StringTable.Get(9580);
            }
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(url);
                info.WindowStyle = ProcessWindowStyle.Maximized;
                Process.Start(info);
                if (fromBanner)
                {
                    // The analytics event is sent only for banner-originated offers, and only
                    // after the browser process starts without throwing.
                    base.sendDvsAnalyticsEvent(new List<string> { StringTable.Get(9604), StringTable.Get(9622), StringTable.Get(9634) });
                }
            }
            catch (Exception)
            {
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnBannerReady(object sender, EventArgs e)
        {
            // The banner sits directly above statusLabel4. The download list gives up exactly the
            // banner's height, which OnBannerClosed adds back, so these two adjustments must stay
            // paired.
            this.webBanner.Location = new Point(0, this.statusLabel4.Top - this.webBanner.Height);
            this.downloadView.Height -= this.webBanner.Height;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnBannerClosed(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandler<EventArgs>(this.OnBannerClosed), new object[] { sender, e });
                return;
            }
            // When the window is activated, the list height is restored and the controls are laid
            // out again. Otherwise CloseTimer is started with Tag 0 instead.
            if (this.m_bActivated)
            {
                this.bannerRefreshTimer.Stop();
                this.downloadView.Height += this.webBanner.Height;
                this.LayoutStartupControls();
            }
            else
            {
                this.CloseTimer.Tag = 0;
                this.CloseTimer.Start();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnBannerLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The banner is passed on as the sender, with null event arguments.
            this.OpenStorePage(sender, null);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void showBanner(AlnoZa.Utils.AdsHelper.CommonAdsUrl lnk, int delayInMs = 100)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<AlnoZa.Utils.AdsHelper.CommonAdsUrl, int>(this.showBanner), new object[] { lnk, delayInMs });
                return;
            }
            // Nothing happens if the banner was never created, has been disposed, or no link is
            // given.
            if (this.webBanner == null || this.webBanner.IsDisposed || lnk == null)
            {
                return;
            }
            // The link label shows the upgrade text followed by the subscription price.
            this.webBanner.LinkText = GetUpgradeLinkText() + SUBSCRIPTION_PRICE;
            this.webBanner.Parent = this;
            this.webBanner.Visible = true;
            this.webBanner.showBanner(lnk, delayInMs, 0);
            // The refresh timer starts with each call, after the banner has been asked to load the
            // link with the given delay.
            this.bannerRefreshTimer.Start();
            this.LayoutStartupControls();
        }
    }
}
