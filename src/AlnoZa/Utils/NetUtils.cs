using System;
using System.Diagnostics;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Opening addresses in the user's browser, and proxy settings.
    /// </summary>
    public static class NetUtils
    {
        /// <summary>
        /// How the program reaches the network: directly, through the system's proxy, or through
        /// the proxy set in the options.
        /// </summary>
        public enum ProxyConfiguration
        {
            NoProxy = 0,
            SystemProxy = 1,
            ManualProxy = 2
        }

        /// <summary>
        /// Opens url in the default browser. Returns 0 on success and 1 when it cannot be opened.
        /// </summary>
        public static int OpenUrlInBrowser(string url)
        {
            if (string.IsNullOrEmpty(url))
                return 1;
            try
            {
                Process.Start(url);
                return 0;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        public static int OpenStoreUrl()
        {
            return OpenUrlInBrowser(LocaleUtils.FormatDvsStringWithCultureID(DvsUrls.StoreUrl, false, 0, false));
        }

        /// <summary>
        /// "host" and "8080" give "host:8080"; an empty port leaves the address as it is.
        /// </summary>
        public static string MakeFullAdress(string address, string port)
        {
            address = (address ?? "").Trim().TrimEnd('/');
            if (string.IsNullOrEmpty(port))
                return address;
            return address + ":" + port.Trim();
        }
    }

    public static class WebDefs
    {
        public const int kDefaultProxyPort = 8080;
    }
}
