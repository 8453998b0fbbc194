using System.Collections.Generic;
using System.Windows.Forms;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// Fits a form's layout to the screen resolution, the language and the window theme. Init
    /// captures the designed layout that the adjustments start from; a derived adjuster moves its
    /// form's controls in the Adjust* hooks.
    /// </summary>
    public class LayoutAdjusterBase
    {
        protected Form form;

        /// <summary>
        /// Layout values reported by Get: [0] the form's designed height, [1] its designed width.
        /// </summary>
        protected object[] specificFlags = { 0, 0 };

        /// <summary>
        /// Dimensions measured once and kept by key, so repeated adjustments start from them.
        /// </summary>
        protected Dictionary<string, int> initialDimensionsWidth = new Dictionary<string, int>();

        public bool Initialized { get; private set; }

        public virtual void Init(Form form = null)
        {
            if (form != null)
                this.form = form;
            if (this.form != null)
                specificFlags = new object[] { this.form.Height, this.form.Width };
            Initialized = true;
        }

        /// <summary>
        /// Lays the form out again after it moved (isPositionChanged) or changed size.
        /// </summary>
        public virtual void Adjust(bool isPositionChanged, bool isSizeChanged)
        {
        }

        public virtual void AdjustOnCultureChange(bool isPositionChanged)
        {
        }

        public virtual void AdjustOnDpiChange()
        {
        }

        /// <summary>
        /// The DPI adjustment of the program edition programName; by default the same for all.
        /// </summary>
        public virtual void AdjustOnDpiChange(string programName)
        {
            AdjustOnDpiChange();
        }

        /// <summary>
        /// A layout value (see specificFlags); -1 for one the adjuster does not have.
        /// </summary>
        public virtual object Get(int param)
        {
            return param >= 0 && param < specificFlags.Length ? specificFlags[param] : -1;
        }
    }
}
