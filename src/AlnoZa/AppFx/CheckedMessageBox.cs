using System.Windows.Forms;
using AlnoZa.DialogForms;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// A question or notice with a check box under the text, such as "Don't show this again".
    /// </summary>
    public class CheckedMessageBox : DialogFormBase
    {
        public enum BtnsMode
        {
            YesNo,
            SingleBtn
        }

        public CheckedMessageBox(Form owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Shows the message; isChecked holds the check box state before and after. YesNo mode
        /// answers Yes or No, SingleBtn mode has only OK.
        /// </summary>
        public DialogResult Show(string caption, string text, string checkText, ref bool isChecked, BtnsMode mode = BtnsMode.YesNo)
        {
            ClearContent();
            Text = caption;
            AddText(text);
            CheckBox check = AddCheckBox(checkText, isChecked);
            if (mode == BtnsMode.SingleBtn)
            {
                AddButton("OK", DialogResult.OK);
            }
            else
            {
                AddButton("Yes", DialogResult.Yes);
                AddButton("No", DialogResult.No);
            }
            DialogResult result = RunModal();
            isChecked = check.Checked;
            return result;
        }
    }
}
