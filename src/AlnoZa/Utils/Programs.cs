using System;
using System.IO;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The programs of the suite: their ids, names, registry keys and install paths.
    /// </summary>
    public static class Programs
    {
        public enum ID
        {
            Unknown = -1,
            FreeStudio = 0,
            FreeYTVDownloaderClassic,
            FreeYouTubeToMP3ConverterClassic,
            FreeYouTubeToDVDConverter,
            FreeYouTubeToiPhoneConverter,
            FreeYouTubeToiPodConverter,
            FreeDailymotionDownload,
            FreeNicoVideoDownload,
            FreeCoubDownload,
            FreeInstagramDownload,
            pidVLC
        }

        /// <summary>
        /// Helper tools that sit in the suite's common bin folder, named by their file names.
        /// </summary>
        public enum ToolID
        {
            SettingsHelper,
            insthpr,
            DVSSysReport
        }

        /// <summary>
        /// Names of values kept under the suite's registry root.
        /// </summary>
        public enum RVN
        {
            Version,
            SharedDir,
            ShowInBrowserCtxMenu
        }

        public const string DVS_REG_KEY = @"Software\AlnoZa";
        public const string DVS_REG_ROOT = DVS_REG_KEY + @"\";
        public const string STARTUP_REG_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";
        public const string APP_PATHS_REG_KEY = @"Software\Microsoft\Windows\CurrentVersion\App Paths";
        public const string LogsSubDirName = "Logs";

        public static ID GetProgramID(string id)
        {
            ID result;
            if (!string.IsNullOrEmpty(id) && Enum.TryParse(id.Trim(), true, out result) && Enum.IsDefined(typeof(ID), result))
                return result;
            return ID.Unknown;
        }

        public static string GetRegKey(ID id)
        {
            return DVS_REG_ROOT + id.ToString();
        }

        /// <summary>
        /// The id written as words: "FreeYouTubeToDVDConverter" gives "Free YouTube To DVD Converter".
        /// </summary>
        public static string GetHumanName(ID id)
        {
            return id == ID.Unknown ? "" : SplitWords(id.ToString());
        }

        /// <summary>
        /// A known id gives its name as words; any other text (an assembly name, for example) is
        /// split the same way.
        /// </summary>
        public static string GetHumanName(string id)
        {
            ID known = GetProgramID(id);
            return known != ID.Unknown ? GetHumanName(known) : SplitWords(id ?? "");
        }

        /// <summary>
        /// The program's executable: &lt;install dir&gt;\&lt;human name&gt;\&lt;id&gt;.exe.
        /// </summary>
        public static string GetAppPath(string id)
        {
            return Path.Combine(Path.Combine(FileUtils.InstallDir, GetHumanName(id)), id + ".exe");
        }

        /// <summary>
        /// The part of a site address that names the program's page, built from its name.
        /// </summary>
        public static string GetProgramPageUrlSubstring(ID id)
        {
            return GetProgramPageUrlSubstring(id.ToString());
        }

        public static string GetProgramPageUrlSubstring(string id)
        {
            return GetHumanName(id).ToLowerInvariant().Replace(' ', '-') + ".htm";
        }

        public static string GetMutexSuffix()
        {
            return "_SingleInstanceMutex";
        }

        private static string SplitWords(string text)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                // A word starts at an upper-case letter that follows a lower-case one, or that
                // ends a run of capitals ("DVDConverter" gives "DVD Converter").
                if (i > 0 && char.IsUpper(c) && text[i - 1] != ' ' &&
                    (char.IsLower(text[i - 1]) || (i + 1 < text.Length && char.IsLower(text[i + 1]) && char.IsUpper(text[i - 1]))))
                    sb.Append(' ');
                sb.Append(c);
            }
            return sb.ToString().Replace("You Tube", "YouTube").Replace("Toi Phone", "To iPhone").Replace("Toi Pod", "To iPod");
        }
    }
}
