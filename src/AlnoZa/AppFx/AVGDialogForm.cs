using System.Windows.Forms;
using AlnoZa.DialogForms;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// The notice that AVG antivirus is running, which may slow or break downloads, with a
    /// "Don't show this again" box.
    /// </summary>
    public class AVGDialogForm : DialogFormBase
    {
        public AVGDialogForm(Form owner)
            : base(owner)
        {
            Text = owner != null ? owner.Text : "AVG";
        }

        public DialogResult ShowModal(ref bool dontShowAgain)
        {
            ClearContent();
            AddText("AVG antivirus is running on this computer. It checks every downloaded file, which can slow downloads down or break them. " +
                "If downloads fail, let AVG allow this program or limit the number of simultaneous downloads in the options.");
            CheckBox check = AddCheckBox("Don't show this message again", dontShowAgain);
            AddButton("OK", DialogResult.OK);
            DialogResult result = RunModal();
            dontShowAgain = check.Checked;
            return result;
        }
    }
}
