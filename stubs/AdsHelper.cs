// Ad stand-in: the program's ad and banner service is not part of this build. This class shows
// nothing and sends nothing: it fetches no ad parameters and hands out no links, so every banner
// stays empty.
namespace AlnoZa.Utils
{
    public static class AdsHelper
    {
        /// <summary>
        /// A banner or link address with the text shown for it.
        /// </summary>
        public class CommonAdsUrl
        {
            public CommonAdsUrl(string url, string text)
            {
                Url = url;
                Text = text;
            }

            public string Url { get; private set; }
            public string Text { get; private set; }
        }

        private static ILogWriter log;

        public static void SetLogger(ILogWriter logger)
        {
            log = logger;
        }

        /// <summary>
        /// Would fetch the ad parameters; there is no ad service, so nothing is fetched or sent.
        /// </summary>
        public static void getAdsParams()
        {
            if (log != null && log.IsDebugEnabled)
                log.Debug("Ads are off: no ad parameters are fetched.");
        }

        public static CommonAdsUrl getRandomLinkFromWhiteList()
        {
            return null;
        }

        public static CommonAdsUrl getRandomBannerLink()
        {
            return null;
        }

        public static CommonAdsUrl getRandomDvsLink()
        {
            return null;
        }
    }
}
