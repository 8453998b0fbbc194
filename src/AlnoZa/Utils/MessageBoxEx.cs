using System;
using System.Windows.Forms;

namespace AlnoZa.Utils
{
    /// <summary>
    /// MessageBox over an owner window: it is shown on the owner's thread even when called from
    /// another one, and without a caption it takes the owner's title.
    /// </summary>
    public static class MessageBoxEx
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption = null,
            MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None,
            MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            Control control = owner as Control;
            if (control != null && control.InvokeRequired)
                return (DialogResult)control.Invoke(new Func<DialogResult>(() => Show(owner, text, caption, buttons, icon, defaultButton)));
            if (caption == null)
                caption = control != null ? control.Text : "";
            return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        }
    }
}
