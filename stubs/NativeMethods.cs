// Stands in for NativeMethods, the P/Invoke wrapper around uxtheme's IsThemeActive. Windows Forms
// knows whether windows are drawn with visual styles, which is what the call asks.
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    public static class NativeMethods
    {
        /// <summary>
        /// Nonzero while a visual theme draws the windows, as uxtheme answers.
        /// </summary>
        public static int IsThemeActive()
        {
            return Application.RenderWithVisualStyles ? 1 : 0;
        }
    }
}
