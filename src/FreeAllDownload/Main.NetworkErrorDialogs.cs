/*
 * Presents error and notice dialogs for the main window. HandleProxyError shows an error form for
 * a result code and acts on the button the user picks. ShowLinkedErrorMessage builds a column of
 * labels and link labels, measures their text to choose a width, and hands them to
 * CommonLinkedMsgBox, whose links call back into this class's open handlers. Both take their error
 * text from GetErrorMessage. The startup and exit notices are plain modal message boxes filled
 * from the string table.
 */
using AlnoZa.AppFx;
using AlnoZa.DialogForms;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        #region Private methods
        /// <summary>
        /// Shows the error form and branches on its integer result: 8 runs the log report, 13 opens
        /// the options form on the proxy tab and then applies settings, and any other value just
        /// returns. For example, if GetErrorMessage(12002) returns empty, the form shows "12002".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HandleProxyError(UInt32 r, String sMessage)
        {
            // An empty or null message text falls back to the decimal result code, so the form
            // never gets a blank code field.
            String sErrCode = this.GetErrorMessage(r);
            if (String.IsNullOrEmpty(sErrCode))
                sErrCode = r.ToString();
            // The current culture is converted to the form library's language code before the
            // call, so the form is shown in the app's language.
            Int32 nRes = AlnoZa.Utils.dlforms.showInfoErrorForm(AlnoZa.Utils.LocaleUtils.csharpLangToQtLang(locMgr.CurrentCulture), sErrCode, sMessage);
            if (nRes != 8)
            {
                if (nRes == 13)
                {
                    // The proxy tab must be selected before focusing its controls, and settings
                    // are applied afterward with the handler-style signature (sender this, no
                    // event args).
                    this.GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Proxy);
                    this.GetOptionsForm().SetFocusToProxyOptions();
                    this.ApplySettings(this, null);
                }
                return;
            }
            AlnoZa.Utils.Functions.RunLogReport();
        }
        /// <summary>
        /// Builds the dialog from controls stacked at x=12, mostly 26 pixels apart. The dialog
        /// width is the widest measured text among lelb, lelb1, lbl3 and lelb2. Unmatched codes
        /// leave the header empty while the rest of the dialog is still shown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowLinkedErrorMessage(UInt32 r, String sMessage)
        {
            CommonLinkedMsgBox cmlb;
            IList<Control> clist = new List<Control>();
            String sHeader = "";
            String sErrMsg = this.GetErrorMessage(r);
            Single fCurWidth, fWidth;
            Label lbl, lbl1, lbl2, lbl3, lbl4; LinkLabel lelb, lelb1, lelb2, lelb3;

            // Only these listed codes get a header; each pair of cases picks a title-plus-suffix
            // text.
            switch (r) {
                case 12002:
                case 103007:
                    sHeader = this.NetworkErrorTitle() + StringTable.StringTable.GetString(42804);
                    break;
                case 12015:
                case 12030:
                case 103006:
                    sHeader = this.ConnectionErrorTitle() + StringTable.StringTable.GetString(42810);
                    break;
            }

            lbl = new Label();
            lbl1 = new Label();
            lbl2 = new Label();
            lelb = new LinkLabel();
            lelb1 = new LinkLabel();
            lbl3 = new Label();
            lelb2 = new LinkLabel();
            lbl4 = new Label();
            lelb3 = new LinkLabel();
            fCurWidth = 0f;
            fWidth = 0f;

            lbl.AutoSize = true;
            lbl.Location = new System.Drawing.Point(12, 15);
            lbl.Name = StringTable.StringTable.GetString(42816);
            lbl.Size = new System.Drawing.Size(126, 13);
            lbl.TabIndex = 0;
            lbl.Text = sHeader;
            clist.Add(lbl);

            lbl1.AutoSize = true;
            lbl1.Location = new System.Drawing.Point(12, 41);
            lbl1.Name = StringTable.StringTable.GetString(42836);
            lbl1.Size = new System.Drawing.Size(278, 13);
            lbl1.TabIndex = 1;
            lbl1.Text = this.ErrorLabelText() + StringTable.StringTable.GetString(42868) + sErrMsg;
            clist.Add(lbl1);

            lbl2.AutoSize = true;
            lbl2.Location = new System.Drawing.Point(12, 80);
            lbl2.Name = StringTable.StringTable.GetString(42874);
            lbl2.Size = new System.Drawing.Size(60, 13);
            lbl2.TabIndex = 2;
            lbl2.Text = this.TipsLabelText();
            clist.Add(lbl2);

            lelb.AutoSize = true;
            // The link starts at character 3 and spans the file name's length. It lines up with
            // the name only when the text in front of it is exactly 3 characters long.
            lelb.LinkArea = new LinkArea(3, this.CommonBinFileName().Length);
            lelb.Location = new System.Drawing.Point(12, 96);
            lelb.Name = StringTable.StringTable.GetString(42904);
            lelb.Size = new System.Drawing.Size(353, 17);
            lelb.TabIndex = 3;
            lelb.TabStop = true;
            lelb.Text = StringTable.StringTable.GetString(42960) + this.CommonBinFileName() + StringTable.StringTable.GetString(42970) + this.CommonBinFileHint();
            lelb.UseCompatibleTextRendering = true;
            lelb.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OpenCommonBinFile);
            clist.Add(lelb);
            // Measuring starts the running maximum; each later measured control replaces it only
            // when wider.
            fCurWidth = this.GetGraphics().MeasureString(lelb.Text, lelb.Font).Width;

            lelb1.AutoSize = true;
            lelb1.Location = new System.Drawing.Point(12, 122);
            lelb1.Name = StringTable.StringTable.GetString(42976);
            lelb1.Size = new System.Drawing.Size(389, 17);
            lelb1.TabIndex = 4;
            lelb1.TabStop = true;
            lelb1.Text = StringTable.StringTable.GetString(43036) + this.LinkPrefixText() + StringTable.StringTable.GetString(43046) + this.LinkUrlText() + StringTable.StringTable.GetString(43052);
            lelb1.UseCompatibleTextRendering = true;
            // The link region begins at 4 + prefix length, which matches the URL only if the
            // leading and separating texts add up to 4 characters. For example, a 5-character
            // prefix gives a start of 9. sMessage is stored as the link's LinkData, so OpenLinkUrl
            // can read it from the click event.
            lelb1.Links.Add(4 + this.LinkPrefixText().Length, this.LinkUrlText().Length, sMessage);
            lelb1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OpenLinkUrl);
            fWidth = this.GetGraphics().MeasureString(lelb1.Text, lelb1.Font).Width;
            if (fWidth > fCurWidth)
                fCurWidth = fWidth;
            clist.Add(lelb1);

            lbl3.AutoSize = true;
            lbl3.Location = new System.Drawing.Point(12, 148);
            lbl3.Name = StringTable.StringTable.GetString(43062);
            lbl3.Size = new System.Drawing.Size(388, 13);
            lbl3.TabIndex = 5;
            lbl3.Text = StringTable.StringTable.GetString(43102) + this.ProxyHintText();
            fWidth = this.GetGraphics().MeasureString(lbl3.Text, lbl3.Font).Width;
            if (fWidth > fCurWidth)
                fCurWidth = fWidth;
            clist.Add(lbl3);

            lelb2.AutoSize = true;
            // Uses the same offset rule as lelb1: 4 characters plus the prefix length, spanning
            // just the link text.
            lelb2.LinkArea = new LinkArea(4 + this.AdvancedOptionsPrefix().Length, this.AdvancedOptionsLinkText().Length);
            lelb2.Location = new System.Drawing.Point(12, 174);
            lelb2.Name = StringTable.StringTable.GetString(43112);
            lelb2.Size = new System.Drawing.Size(420, 17);
            lelb2.TabIndex = 6;
            lelb2.TabStop = true;
            lelb2.Text = StringTable.StringTable.GetString(43164) + this.AdvancedOptionsPrefix() + StringTable.StringTable.GetString(43174) + this.AdvancedOptionsLinkText()
                        + StringTable.StringTable.GetString(43180) + this.AdvancedOptionsSuffix();
            fWidth = this.GetGraphics().MeasureString(lelb2.Text, lelb2.Font).Width;
            if (fWidth > fCurWidth)
                fCurWidth = fWidth;
            lelb2.UseCompatibleTextRendering = true;
            lelb2.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OpenAdvancedOptions);
            clist.Add(lelb2);

            lelb3.AutoSize = true;
            // The link spans from the start for the support text's length, because the text begins
            // with that string.
            lelb3.LinkArea = new LinkArea(0, this.SupportLinkText().Length);
            lelb3.Location = new System.Drawing.Point(12, 200);
            lelb3.Name = StringTable.StringTable.GetString(43186);
            lelb3.Size = new System.Drawing.Size(265, 17);
            lelb3.TabIndex = 8;
            lelb3.TabStop = true;
            lelb3.Text = this.SupportLinkText() + StringTable.StringTable.GetString(43232) + this.SupportHintText();
            lelb3.UseCompatibleTextRendering = true;
            lelb3.LinkClicked += new LinkLabelLinkClickedEventHandler(this.OpenSupportPage);
            clist.Add(lelb3);

            // Without AutoSize, this footer keeps the given box. It takes the measured maximum
            // width and a fixed two-line height, so long footer text wraps instead of widening the
            // dialog.
            lbl4.Location = new System.Drawing.Point(12, 226);
            lbl4.Name = StringTable.StringTable.GetString(43238);
            lbl4.Size = new System.Drawing.Size((Int32)fCurWidth, 28);
            lbl4.TabIndex = 7;
            lbl4.Text = this.FooterText();
            clist.Add(lbl4);

            cmlb = new CommonLinkedMsgBox(this);
            // Truncating the float width and adding 30 sets the dialog width. For example, a
            // widest text of 400.6 pixels gives 400 + 30 = 430; the height is fixed at 347.
            cmlb.Size = new System.Drawing.Size((Int32)fCurWidth + 30, 347);
            cmlb.Text = this.ErrorDialogTitle();
            cmlb.Show(clist);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowStartupMessage()
        {
            // Clears items from the view before the modal box appears, so the list is already
            // emptied while the message is shown.
            this.RemoveItemsFromView(null);
            MessageBox.Show(this, StringTable.StringTable.GetString(43294), StringTable.StringTable.GetString(43516));
        }
        /// <summary>
        /// Shows a modal notice owned by the main window and returns after it is closed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowExitMessage()
        {
            MessageBox.Show(this, StringTable.StringTable.GetString(43550), StringTable.StringTable.GetString(43788));
        }
        #endregion
    }
}
