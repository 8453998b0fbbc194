using System.Windows.Forms;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// The look of the main window: it holds the window's layout adjuster (DvsMain.LayoutAdjuster,
    /// or a plain one when the window has none), starts it and passes the layout requests on.
    /// </summary>
    public static class ThemeManager
    {
        private static LayoutAdjusterBase adjuster;

        public static bool Initialized
        {
            get { return adjuster != null && adjuster.Initialized; }
        }

        public static void Init(Form form)
        {
            DvsMain main = form as DvsMain;
            adjuster = (main != null ? main.LayoutAdjuster : null) ?? new LayoutAdjusterBase();
            adjuster.Init(form);
        }

        public static void Adjust(bool isPositionChanged, bool isSizeChanged)
        {
            if (Initialized)
                adjuster.Adjust(isPositionChanged, isSizeChanged);
        }

        public static void AdjustOnDpiChange(string programName)
        {
            if (Initialized)
                adjuster.AdjustOnDpiChange(programName);
        }

        /// <summary>
        /// A layout value of the window (LayoutAdjusterBase.Get); -1 before Init.
        /// </summary>
        public static object Get(int param)
        {
            return Initialized ? adjuster.Get(param) : -1;
        }
    }

    /// <summary>
    /// The theme a form is drawn with. The program ships no themes, so a form keeps the frame it
    /// was designed with.
    /// </summary>
    public class ThemeLoader
    {
        private readonly Form form;

        public ThemeLoader(Form form)
        {
            this.form = form;
        }

        public bool IsBorderless
        {
            get { return form.FormBorderStyle == FormBorderStyle.None; }
        }
    }
}
