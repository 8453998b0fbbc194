using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// The program's open localizable forms and the language they show. The language is kept in
    /// the settings (AppCurLang) and in the program's registry key.
    /// </summary>
    public class LocalizedFormList : ILocalizedFormList
    {
        private readonly PropsProvider provider;
        private readonly string regKey;

        public LocalizedFormList(PropsProvider provider, string regKey)
        {
            this.provider = provider;
            this.regKey = regKey;
            CurrentCulture = Thread.CurrentThread.CurrentUICulture.Name;
            SetThreadCulture(provider.getString(Defs.PN.AppCurLang.ToString()));
        }

        public string CurrentCulture { get; private set; }

        /// <summary>
        /// Makes cultureName the user interface culture and has every open localizable form read
        /// its texts again (BeforeSetCulture on all of them, then SetCulture). An unknown name
        /// changes nothing.
        /// </summary>
        public void ApplyCultureForAll(string cultureName)
        {
            if (!SetThreadCulture(cultureName))
                return;
            List<LocalizableForm> forms = Application.OpenForms.OfType<LocalizableForm>().ToList();
            foreach (LocalizableForm form in forms)
                form.BeforeSetCulture();
            foreach (LocalizableForm form in forms)
                form.SetCulture(cultureName);
        }

        /// <summary>
        /// Makes cultureName the user interface culture of this thread and the current one;
        /// false for an empty or unknown name.
        /// </summary>
        private bool SetThreadCulture(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
                return false;
            try
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(cultureName);
            }
            catch (CultureNotFoundException)
            {
                return false;
            }
            CurrentCulture = cultureName;
            return true;
        }

        public void WriteCurrentCulture()
        {
            provider.set(Defs.PN.AppCurLang.ToString(), CurrentCulture);
            Regedit.WriteValue(false, regKey, Defs.PN.AppCurLang.ToString(), CurrentCulture);
        }
    }

    /// <summary>
    /// The user interface language as the company's pages name it.
    /// </summary>
    public static class Lang
    {
        /// <summary>
        /// The two-letter code of the current language, such as "en" or "de".
        /// </summary>
        public static string Current2Letter4Html
        {
            get { return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName; }
        }
    }
}
