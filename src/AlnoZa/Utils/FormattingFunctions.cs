using System;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Parsing of stored setting texts and small text conversions.
    /// </summary>
    public static class FormattingFunctions
    {
        private static readonly char[] sizeSeparators = { ';', ',', 'x', 'X', ' ' };

        /// <summary>
        /// "1", "true", "yes" and "on" (any case) are true; anything else, null included, is false.
        /// </summary>
        public static bool IsTrueValue(string value)
        {
            if (value == null)
                return false;
            switch (value.Trim().ToLowerInvariant())
            {
                case "1":
                case "true":
                case "yes":
                case "on":
                    return true;
                default:
                    return false;
            }
        }

        public static int ConvertStringToInt(string value)
        {
            return StrToIntDef(value, 0);
        }

        public static int StrToIntDef(string value, int defaultValue)
        {
            int result;
            return value != null && int.TryParse(value.Trim(), out result) ? result : defaultValue;
        }

        /// <summary>
        /// Reads two numbers from a text like "800;600", "800,600" or "800x600". A part that is
        /// not a number ("Normal;600") leaves its value unchanged.
        /// </summary>
        public static void ParseSizeString(string text, ref int first, ref int second)
        {
            if (string.IsNullOrEmpty(text))
                return;
            string[] parts = text.Split(sizeSeparators, StringSplitOptions.RemoveEmptyEntries);
            int value;
            if (parts.Length > 0 && int.TryParse(parts[0], out value))
                first = value;
            if (parts.Length > 1 && int.TryParse(parts[1], out value))
                second = value;
        }

        /// <summary>
        /// True for a host name or IP address a proxy can be reached at.
        /// </summary>
        public static bool IsProxyNameValid(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;
            string host = name.Trim();
            int scheme = host.IndexOf("://", StringComparison.Ordinal);
            if (scheme >= 0)
                host = host.Substring(scheme + 3);
            host = host.TrimEnd('/');
            return Uri.CheckHostName(host) != UriHostNameType.Unknown;
        }

        /// <summary>
        /// German umlauts and sharp s written out: "Größe" gives "Groesse".
        /// </summary>
        public static string ReplaceUmlauts(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            StringBuilder sb = new StringBuilder(text);
            sb.Replace("ä", "ae").Replace("ö", "oe").Replace("ü", "ue")
              .Replace("Ä", "Ae").Replace("Ö", "Oe").Replace("Ü", "Ue").Replace("ß", "ss");
            return sb.ToString();
        }
    }
}
