// Stand-in for the advertising banner (a web page shown above the status bar). It shows nothing,
// sends nothing and loads no page: it never becomes visible and has no height, never raises
// onBannerReady, onPageLoaded or onBlackLinkNavigation, and UpdateBanner reports that no banner
// is available.
using System;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.Controls
{
    public class WebBanner : UserControl
    {
        private readonly ILogWriter log;

        public event EventHandler<LinkLabelLinkClickedEventArgs> onLinkClicked;
        public event EventHandler<EventArgs> onCloseBanner;
        public event EventHandler<EventArgs> onBannerReady;
        public event VoidStringDelegate onPageLoaded;
        public event VoidDelegate onBlackLinkNavigation;

        public WebBanner(ILogWriter log)
        {
            this.log = log;
            Height = 0;
        }

        /// <summary>The text of the upgrade link that the banner would show under the page.</summary>
        public string LinkText { get; set; }

        protected override void SetVisibleCore(bool value)
        {
            // The banner never shows, so the host never makes room for it.
            base.SetVisibleCore(false);
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            // The banner never takes room from the window.
            base.SetBoundsCore(x, y, width, 0, specified);
        }

        /// <summary>Would load the banner page after a delay; no page is loaded.</summary>
        public void showBanner(AlnoZa.Utils.AdsHelper.CommonAdsUrl url, int delayInMs, int retry)
        {
            if (log != null && log.IsDebugEnabled)
                log.Debug("WebBanner: banners are not shown");
        }

        /// <summary>Would load another banner page; returns non-zero with the reason, as when the ads server cannot be reached.</summary>
        public int UpdateBanner(AlnoZa.Utils.AdsHelper.CommonAdsUrl url, out string error, bool useCache)
        {
            error = "banners are not shown";
            return -1;
        }

        public void CloseBanner()
        {
            Visible = false;
            EventHandler<EventArgs> handler = onCloseBanner;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
