/*
 * Handles the main window's checked downloads and a notice dialog, plus the handlers its links and
 * buttons call. ConfirmDeletion asks the user to confirm when any download item is checked, and
 * clears all downloads on Yes. ShowLinkedNotice builds five labels from the string table, measures
 * each text to find the widest, and sizes a CommonLinkedMsgBox to fit before showing it with OK
 * and Later buttons. The OK handler opens the selected item in the browser, then shuts down and
 * exits. The link handlers open URLs, the advanced proxy options or a file from the common bin
 * folder.
 */
namespace FreeAllDownload
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using AlnoZa.AppFx;
    using AlnoZa.Controls;
    using AlnoZa.DialogForms;
    using AlnoZa.Presets;
    using AlnoZa.Utils;
    using Newtonsoft.Json;

    using Res = StringTable.StringTable;

    public partial class Main : DvsMain
    {
        /// <summary>
        /// Returns false only when the user declines the prompt. It returns true when no item is
        /// checked, with no prompt shown, or after clearing all downloads on Yes.
        /// </summary>
        bool ConfirmDeletion()
        {
            bool hasNewVersion = false;
            // Stops at the first checked item; an empty list leaves the flag false.
            foreach (DliItem item in downloadView.Items)
            {
                if (!(item.IsChecked)) { continue; }

                hasNewVersion = true;
                break;
            }

            if (hasNewVersion)
            {
                string msg = string.Format(Res.GetString(15798), Application.ProductName, Application.ProductVersion);

                // Yes is the default button, so pressing Enter confirms and leads to clearing
                // every download.
                DialogResult r = MessageBoxEx.Show(this, msg,
                    Application.ProductName,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question,
                    MessageBoxDefaultButton.Button1);
                if (r != DialogResult.Yes) { return false; }
                ClearAllDownloads(null);
            }
            return true;
        }

        void ShowLinkedNotice()
        {
            List<Control> ctrls = new List<Control>();

            Label lbl1 = new Label();
            Label lbl2 = new Label();
            Label lbl3 = new Label();
            Label lbl4 = new Label();
            Label lbl5 = new Label();
            float maxWidth = 0f;
            float width = 0f;

            lbl1.AutoSize = true;
            lbl1.Location = new Point(12, 15);
            lbl1.Name = Res.GetString(15818);
            lbl1.Size = new Size(353, 17);
            lbl1.UseCompatibleTextRendering = true;
            lbl1.Text = string.Format(Res.GetString(15854), Application.ProductName);
            ctrls.Add(lbl1);

            // Each label's text is measured with its own font and the widest value is kept in
            // maxWidth. The dialog width comes from these measured widths, not from the Size
            // values set on the labels.
            SizeF size = GetGraphics().MeasureString(lbl1.Text, lbl1.Font);
            maxWidth = size.Width;

            lbl2.AutoSize = true;
            lbl2.Location = new Point(12, 41);
            lbl2.Name = Res.GetString(15864);
            lbl2.Size = new Size(389, 17);
            lbl2.UseCompatibleTextRendering = true;
            lbl2.Text = string.Format(Res.GetString(15902), Application.ProductName);

            size = GetGraphics().MeasureString(lbl2.Text, lbl2.Font);
            width = size.Width;
            if (width > maxWidth)
            {
                maxWidth = width;
            }
            ctrls.Add(lbl2);

            lbl3.AutoSize = true;
            lbl3.Location = new Point(12, 67);
            lbl3.Name = Res.GetString(15912);
            lbl3.Size = new Size(388, 13);
            lbl3.Text = string.Format(Res.GetString(15950), Application.ProductName);

            size = GetGraphics().MeasureString(lbl3.Text, lbl3.Font);
            width = size.Width;
            if (width > maxWidth)
            {
                maxWidth = width;
            }
            lbl3.UseCompatibleTextRendering = true;
            ctrls.Add(lbl3);

            lbl4.AutoSize = true;
            lbl4.Location = new Point(12, 93);
            lbl4.Name = Res.GetString(15960);
            lbl4.Size = new Size(420, 17);
            lbl4.UseCompatibleTextRendering = true;
            lbl4.Text = string.Format(Res.GetString(15992), Application.ProductName);

            size = GetGraphics().MeasureString(lbl4.Text, lbl4.Font);
            width = size.Width;
            if (width > maxWidth)
            {
                maxWidth = width;
            }
            ctrls.Add(lbl4);

            lbl5.AutoSize = true;
            // The fifth label sits 32 pixels below the fourth, a larger gap than the 26-pixel
            // spacing between the first four.
            lbl5.Location = new Point(12, 125);
            lbl5.Name = Res.GetString(16002);
            lbl5.Size = new Size(420, 17);
            lbl5.UseCompatibleTextRendering = true;
            lbl5.Text = Application.ProductName;

            size = GetGraphics().MeasureString(lbl5.Text, lbl5.Font);
            width = size.Width;
            if (width > maxWidth)
            {
                maxWidth = width;
            }
            ctrls.Add(lbl5);

            CommonLinkedMsgBox alert = new CommonLinkedMsgBox(this);
            // Width is the widest measured text plus a 50-pixel margin, truncated to int: a widest
            // text of 380.6 gives 430. Height is fixed at 235.
            alert.SetClientSize(new Size((int)maxWidth + 50, 235));
            alert.Text = Application.ProductName;
            // Only the OK button gets a handler here.
            alert.onBtnOkClicked += new EventHandler(HandleOkClicked);
            alert.Show(ctrls, CommonLinkedMsgBox.Buttons.OkLater);
        }

        void HandleOkClicked(object e, EventArgs m)
        {
            // The browser is opened before RunShutdown and Application.Exit, so the selected item
            // is handed off while the application is still running.
            OpenSelectedInBrowser(e, m);
            RunShutdown();
            Application.Exit();
        }

        void HandleLaterClicked(object e, EventArgs m)
        {
            RunShutdown();
            Application.Exit();
        }

        void OpenSupportPage(object e, LinkLabelLinkClickedEventArgs m)
        {
            string url = BrareniaUrls.SupportUrl;
            // A nonzero return value is treated as failure and only logged; no message is shown to
            // the user.
            if (NetUtils.OpenUrlInBrowser(url) != 0)
            {
                Log.Error(string.Concat(Res.GetString(16036), url, Res.GetString(16078)));
            }
        }

        void OpenAdvancedOptions(object e, LinkLabelLinkClickedEventArgs m)
        {
            // Edit proxy options
            GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Advanced);
            GetOptionsForm().SetFocusToProxyOptions();
            // Runs after the Advanced tab and the proxy focus have been set on the options form.
            ApplySettings(this, null);
        }

        void OpenLinkUrl(object e, LinkLabelLinkClickedEventArgs m)
        {
            // Reads the URL stored on the clicked link; the as cast turns a non-string LinkData
            // into null.
            string url = m.Link.LinkData as string;
            if (NetUtils.OpenUrlInBrowser(url) != 0)
            {
                // The failed URL is logged between two string-table fragments, and the user sees
                // no message.
                Log.Error(string.Concat(Res.GetString(16106), url, Res.GetString(16148)));
            }
        }

        void OpenCommonBinFile(object sender, LinkLabelLinkClickedEventArgs me)
        {
            // Builds the path of a file, named by a string-table entry, inside the common bin
            // folder. When no file exists there, the click does nothing.
            string f = FileUtils.GetBrareniaPath(FileUtils.BrareniaFolderType.CommonBin, Res.GetString(16176));
            if (File.Exists(f))
            {
                ProcessStartInfo info = new ProcessStartInfo(f);
                Process.Start(info);
            }
        }
    }
}
