using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// A form whose texts follow the program's user interface language: the language list calls
    /// BeforeSetCulture and SetCulture on it, and derived forms read their texts again there.
    /// </summary>
    public class LocalizableForm : Form
    {
        private static Graphics screenGraphics;

        private ComponentResourceManager resources;

        /// <summary>
        /// Horizontal resolution of the screen in dots per inch; 96 is 100 % scaling.
        /// </summary>
        public float dpiX
        {
            get { return GetGraphics().DpiX; }
        }

        /// <summary>
        /// A screen drawing surface for measuring texts; it belongs to every form, so it is never
        /// disposed.
        /// </summary>
        protected Graphics GetGraphics()
        {
            if (screenGraphics == null)
                screenGraphics = Graphics.FromHwnd(IntPtr.Zero);
            return screenGraphics;
        }

        public virtual void BeforeSetCulture()
        {
        }

        /// <summary>
        /// Makes culture the user interface culture of the form's thread; an unknown name leaves
        /// the culture as it is.
        /// </summary>
        public virtual void SetCulture(string culture)
        {
            if (string.IsNullOrEmpty(culture))
                return;
            try
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(culture);
            }
            catch (CultureNotFoundException)
            {
            }
        }

        /// <summary>
        /// The form's resource called name in the current culture, or null when it has none.
        /// </summary>
        protected object GetResourceObject(string name)
        {
            try
            {
                if (resources == null)
                    resources = new ComponentResourceManager(GetType());
                return resources.GetObject(name);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The text with this id in the current culture; the id itself when there is none.
        /// </summary>
        protected virtual string GetLocalizedString(string id)
        {
            return GetResourceObject(id) as string ?? id;
        }

        protected string GetLocalizedString(string id, params object[] args)
        {
            return string.Format(GetLocalizedString(id), args);
        }

        protected bool ShowYesNoQuestion(string question)
        {
            return MessageBoxEx.Show(this, question, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }
    }
}
