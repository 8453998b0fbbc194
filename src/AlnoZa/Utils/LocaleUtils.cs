using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Puts the user's language into site addresses and converts culture names for the native
    /// dialogs.
    /// </summary>
    public static class LocaleUtils
    {
        /// <summary>
        /// The cultures the site has pages in; English pages sit at the site's root.
        /// </summary>
        public static readonly IList<string> CulturesSupportedOnSite = new List<string>
        {
            "de-DE", "es-ES", "fr-FR", "it-IT", "ja-JP", "pt-BR", "ru-RU"
        };

        public static string FormatDvsStringWithCultureName(string template, bool withRegion, int defaultLcid)
        {
            return FormatDvsStringWithCultureName(template, Thread.CurrentThread.CurrentUICulture.Name, withRegion, defaultLcid);
        }

        /// <summary>
        /// Puts the language part of cultureName into "{0}" of template: "de/" for German
        /// ("de-de/" with withRegion), and nothing for English or a culture the site lacks. An
        /// empty or unknown name falls back to defaultLcid (0 means English).
        /// </summary>
        public static string FormatDvsStringWithCultureName(string template, string cultureName, bool withRegion, int defaultLcid)
        {
            return Format(template, GetCulture(cultureName, defaultLcid), withRegion, false);
        }

        public static string FormatBrareniaStringWithCultureName(string template, string cultureName, bool withRegion, int defaultLcid)
        {
            return FormatDvsStringWithCultureName(template, cultureName, withRegion, defaultLcid);
        }

        public static string FormatDvsStringWithCultureID(string template, bool withRegion, int defaultLcid, bool numericId)
        {
            return Format(template, Thread.CurrentThread.CurrentUICulture, withRegion, numericId);
        }

        /// <summary>
        /// As FormatDvsStringWithCultureName, with the culture given by its LCID number or name;
        /// numericId puts the LCID number itself into the address.
        /// </summary>
        public static string FormatDvsStringWithCultureID(string template, string cultureId, bool withRegion, int defaultLcid, bool numericId)
        {
            int lcid;
            CultureInfo culture = int.TryParse(cultureId, out lcid) ? GetCulture(lcid, defaultLcid) : GetCulture(cultureId, defaultLcid);
            return Format(template, culture, withRegion, numericId);
        }

        /// <summary>
        /// "de-DE" gives "de_DE", the form the native dialogs take.
        /// </summary>
        public static string csharpLangToQtLang(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
                return "en_US";
            return cultureName.Replace('-', '_');
        }

        private static string Format(string template, CultureInfo culture, bool withRegion, bool numericId)
        {
            if (string.IsNullOrEmpty(template) || template.IndexOf("{0}", StringComparison.Ordinal) < 0)
                return template;
            string part = "";
            if (numericId)
                part = culture.LCID + "/";
            else if (IsOnSite(culture))
                part = (withRegion ? culture.Name : culture.TwoLetterISOLanguageName).ToLowerInvariant() + "/";
            return template.Replace("{0}", part);
        }

        private static bool IsOnSite(CultureInfo culture)
        {
            foreach (string name in CulturesSupportedOnSite)
            {
                if (string.Equals(name, culture.Name, StringComparison.OrdinalIgnoreCase) ||
                    name.StartsWith(culture.TwoLetterISOLanguageName + "-", StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        private static CultureInfo GetCulture(string name, int defaultLcid)
        {
            try
            {
                if (!string.IsNullOrEmpty(name))
                    return CultureInfo.GetCultureInfo(name);
            }
            catch (ArgumentException)
            {
            }
            return GetCulture(defaultLcid, 0);
        }

        private static CultureInfo GetCulture(int lcid, int defaultLcid)
        {
            try
            {
                if (lcid > 0)
                    return CultureInfo.GetCultureInfo(lcid);
                if (defaultLcid > 0)
                    return CultureInfo.GetCultureInfo(defaultLcid);
            }
            catch (ArgumentException)
            {
            }
            return CultureInfo.GetCultureInfo("en-US");
        }
    }
}
