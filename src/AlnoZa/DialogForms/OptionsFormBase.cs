using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// The base of a program's options dialog. ShowModal fills the controls from the settings
    /// (BeforeSetControlValues, then DoSetControlValues), shows the dialog, and on OK stores the
    /// controls back (RememberControlValues) with the chosen language and log level.
    /// </summary>
    public class OptionsFormBase : LocalizableForm
    {
        private static readonly object[] LogLevelNames = { "Errors", "Warnings", "Information", "Debug", "Everything" };

        protected Form parent;
        protected PropsProvider provider;

        /// <summary>
        /// Set by the program: saving the settings now, applying them, and checking for updates.
        /// </summary>
        public VoidDelegate SaveHandler;
        public VoidDelegate ApplyHandler;
        public VoidDelegate CheckUpdatesHandler;

        protected OptionsFormBase(Form parent)
        {
            this.parent = parent;
        }

        public DialogResult ShowModal(PropsProvider provider)
        {
            this.provider = provider;
            SetControlValues();
            DialogResult result = ShowDialog(parent);
            if (result == DialogResult.OK)
            {
                RememberControlValues();
                CultureInfo language = GetLanguageCombo() != null ? GetLanguageCombo().SelectedItem as CultureInfo : null;
                if (language != null)
                    provider.set(Defs.PN.AppCurLang.ToString(), language.Name);
            }
            else
            {
                OnFormClosedByCancel();
            }
            return result;
        }

        public virtual void BeforeSetControlValues()
        {
        }

        protected virtual void DoSetControlValues()
        {
        }

        public virtual void RememberControlValues()
        {
        }

        public virtual void OnFormClosedByCancel()
        {
        }

        protected virtual ComboBox GetLanguageCombo()
        {
            return null;
        }

        protected virtual ComboBox GetLogLevelCombo()
        {
            return null;
        }

        /// <summary>
        /// Takes the parent's icon and fills the language list with the languages the program has
        /// texts in: English, and each culture with a satellite resource folder beside the program.
        /// </summary>
        protected void Init()
        {
            if (parent != null)
                Icon = parent.Icon;
            ComboBox languages = GetLanguageCombo();
            if (languages == null)
                return;
            languages.Items.Clear();
            languages.DisplayMember = "NativeName";
            foreach (CultureInfo culture in GetUiCultures())
                languages.Items.Add(culture);
        }

        private static IEnumerable<CultureInfo> GetUiCultures()
        {
            yield return CultureInfo.GetCultureInfo("en");
            foreach (string folder in Directory.GetDirectories(AppDomain.CurrentDomain.BaseDirectory))
            {
                if (Directory.GetFiles(folder, "*.resources.dll").Length == 0)
                    continue;
                CultureInfo culture = null;
                try
                {
                    culture = CultureInfo.GetCultureInfo(Path.GetFileName(folder));
                }
                catch (CultureNotFoundException)
                {
                }
                if (culture != null)
                    yield return culture;
            }
        }

        protected void SetControlValues()
        {
            BeforeSetControlValues();
            ComboBox languages = GetLanguageCombo();
            if (languages != null)
            {
                string current = provider.getString(Defs.PN.AppCurLang.ToString());
                if (string.IsNullOrEmpty(current))
                    current = Thread.CurrentThread.CurrentUICulture.Name;
                languages.SelectedIndex = -1;
                foreach (CultureInfo culture in languages.Items)
                {
                    if (current.StartsWith(culture.Name, StringComparison.OrdinalIgnoreCase))
                        languages.SelectedItem = culture;
                }
            }
            DoSetControlValues();
        }

        /// <summary>
        /// Reads the settings into the controls again, after they changed while the dialog is open.
        /// </summary>
        protected void UpdateControlValues()
        {
            DoSetControlValues();
        }

        /// <summary>
        /// The log levels from 1 (errors) to 5 (everything), in the order of the level list.
        /// </summary>
        protected object[] GetLogginLevels()
        {
            return LogLevelNames;
        }

        protected int GetComboIndexByLogLevel(int level)
        {
            return Math.Max(Logger.LevelError, Math.Min(Logger.LevelTrace, level)) - Logger.LevelError;
        }

        protected int GetLogLevelFromCombo()
        {
            ComboBox levels = GetLogLevelCombo();
            return levels == null || levels.SelectedIndex < 0 ? Logger.LevelTrace : levels.SelectedIndex + Logger.LevelError;
        }

        protected void OnCheckUpdatesClick()
        {
            CheckUpdatesHandler?.Invoke();
        }
    }
}
