namespace AlnoZa.Utils
{
    /// <summary>
    /// Parts of the addresses of the suite's web site that the program builds links from. The
    /// site is a placeholder on the reserved ".invalid" domain, so every link leads nowhere.
    /// "{0}" in a template takes the site's language part (see LocaleUtils).
    /// </summary>
    public static class DvsUrls
    {
        public const string kHttpPrefix = "http://";
        public const string CompanyRootUrl = kHttpPrefix + "www.company.invalid/";
        public const string CompanyWwwRoot = CompanyRootUrl;
        public const string CompanyWwwRootUrlLangTemplate = CompanyRootUrl + "{0}";
        public const string UpdateDirectoryUrl = kHttpPrefix + "update.company.invalid/apps";
        public const string StoreUrl = kHttpPrefix + "store.company.invalid/{0}";
        public const string DonateUrl = CompanyRootUrl + "donate.htm";
        public const string DownloadUrlForApps = CompanyRootUrl + "download/";
        public const string FindLink = ".htm";
        public const string GuidesUrlPart = "guides/";
        public const string ForumsUrlPart = "forums/";
        public const string FaqErrDldPart = "faq/download-errors.htm";
        public const string FromDvsAppPart = "&from=app";
        public const string TwitterRedirectUrlTemplate = CompanyRootUrl + "{0}redirect/twitter.htm";
        public const string FacebookRedirectUrlTemplate = CompanyRootUrl + "{0}redirect/facebook.htm";
        public const string GooglePlusRedirectUrlTemplate = CompanyRootUrl + "{0}redirect/googleplus.htm";
    }

    /// <summary>
    /// The same site under its other name; placeholders on the ".invalid" domain as well.
    /// </summary>
    public static class BrareniaUrls
    {
        public const string CompanyRootUrl = DvsUrls.CompanyRootUrl;
        public const string CompanyWwwRootUrlLangTemplate = DvsUrls.CompanyWwwRootUrlLangTemplate;
        public const string SupportUrl = CompanyRootUrl + "support.htm";
        public const string AboutCuda = CompanyRootUrl + "guides/gpu-encoding.htm#cuda";
        public const string AboutAti = CompanyRootUrl + "guides/gpu-encoding.htm#ati";
    }
}
