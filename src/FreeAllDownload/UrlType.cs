namespace FreeAllDownload
{
    /// <summary>
    /// Kinds of links the download helper reports in DliItemInfo.UrlType besides the
    /// AlnoZa.dlhpr_extern.UrlType values: playlists of these sites hold full entry addresses,
    /// and Captcha marks a link the site guards with a check the program can't pass.
    /// </summary>
    public static class UrlType
    {
        public const int Facebook = 20;
        public const int Vimeo = 21;
        public const int SoundCloud = 22;
        public const int Captcha = 23;
    }
}
