/*
 * Event handlers for the options dialog that keep its controls consistent with each other. They
 * enable or disable controls from check boxes and combo selections, copy list-item checks onto the
 * matching section items, and keep the overwrite and skip check boxes from both being checked. One
 * handler opens a help page through the shell, and Dispose releases the designer's component
 * container. The handlers share no state apart from the form's own controls.
 */
using System;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.YouTubeResources;
namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // The Tag of a list item (its NamePart) identifies its section. Any other value changes
            // nothing except the reset below.
            switch ((int)e.Item.Tag)
            {
                case 0:
                    // Checking the item with tag 0 makes the two enumeration check boxes editable,
                    // and unchecking it locks them, but their own Checked values are left as they
                    // are.
                    this.separateEnumerationCheck.Enabled = e.Item.Checked;
                    this.reverseEnumerationCheck.Enabled = e.Item.Checked;
                    this.GeneralSectionItem.Checked = e.Item.Checked;
                    break;
                case 1:
                    this.VideoSectionItem.Checked = e.Item.Checked;
                    break;
                case 2:
                    this.DownloadDateSectionItem.Checked = e.Item.Checked;
                    break;
                case 3:
                    this.SubtitleSectionItem.Checked = e.Item.Checked;
                    break;
                case 4:
                    this.AuthorSectionItem.Checked = e.Item.Checked;
                    break;
                case 5:
                    this.AboutSectionItem.Checked = e.Item.Checked;
                    break;
                default:
                    break;
            }

            // This runs for every tag, including unknown ones, and only after the section item has
            // been updated, so the name-option logic sees the new check state.
            this.OnNameOptionChanged(sender, e);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnFirstHandler(object sender, EventArgs e)
        {
            this.UpdateProxyFields();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LaunchExternalLink(object sender, EventArgs e)
        {
            // Any exception from creating or starting the process is swallowed, so a failed launch
            // leaves the dialog open with no message.
            try
            {
                // The language code is passed as the start info's Arguments string rather than
                // joined onto the address; for a current code of "de" the arguments are
                // "?lang=de".
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("http://files.alnoza.com/support/answers_drm_protected_videos.html", ("?lang=" + Lang.Current2Letter4Html));
                // Shell execution lets the operating system open the address with its default
                // handler; starting an address directly without the shell would fail.
                startInfo.UseShellExecute = true;
                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo = startInfo;
                process.Start();
            }
            catch { }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnUseValueChanged(object sender, EventArgs e)
        {
            // The maximum length can only be edited while title limiting is checked; the stored
            // number itself is kept.
            this.maxTitleLengthUpDown.Enabled = this.limitTitleCheck.Checked;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshOptions(object sender, EventArgs e)
        {
            this.UpdateOriginalNameLabel();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateLastChoiceState(object sender, EventArgs e)
        {
            // Quality can be chosen only when the last format entry is selected; with four entries
            // that means index 3. An empty combo with no selection gives -1 == -1, so it is
            // enabled.
            this.videoQualityCombo.Enabled = (this.OutputFormatCombo.SelectedIndex == (this.OutputFormatCombo.Items.Count - 1));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncSkipDownloadingState(object sender, EventArgs e)
        {
            // Overwrite takes priority here: if both boxes are checked, skip is cleared. The
            // sibling handler below does the opposite, so the handler that runs decides which box
            // stays checked.
            if (this.overwriteFilesCheck.Checked && this.skipDownloadingCheck.Checked)
            {
                this.skipDownloadingCheck.Checked = false;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SyncOverwriteFilesState(object sender, EventArgs e)
        {
            // Nothing changes unless both boxes are checked; only then is overwrite cleared, so
            // skip takes priority.
            if (!this.skipDownloadingCheck.Checked)
            {
                return;
            }
            if (!this.overwriteFilesCheck.Checked)
            {
                return;
            }
            this.overwriteFilesCheck.Checked = false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPlaceholderEventOne(object sender, EventArgs e)
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPlaceholderEventTwo(object sender, EventArgs e)
        {
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose call, not from a
            // finalizer; the base class is disposed either way.
            if (disposing)
            {
                if (null != this.components)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
