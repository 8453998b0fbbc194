/*
 * Sets up the options form's controls. It loads button images, builds the section list items with
 * fixed numeric tags and places four frame lines on the list view's edges. It refills the video
 * quality, separator, date format and output format combos, restoring a saved or previous
 * selection when it is still in range and otherwise falling back to the first entry. Preference
 * values come from the shared `provider` field, and the video list also needs the `presets` field.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.Resources;
using AlnoZa.Presets;
using AlnoZa.DialogForms;
using AlnoZa.AppFxApi;
using System.ComponentModel;
using System.Drawing;
using System.Resources;

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        private void InitializeLayout()
        {
            moveDownButton.ImageNorm = (System.Drawing.Image)GetResourceObject(StringTable.StringTable.Get(48792));
            moveDownButton.ImageOver = (System.Drawing.Image)GetResourceObject(StringTable.StringTable.Get(48804));
            moveUpButton.ImageNorm = (System.Drawing.Image)GetResourceObject(StringTable.StringTable.Get(48826));
            moveUpButton.ImageOver = (System.Drawing.Image)GetResourceObject(StringTable.StringTable.Get(48834));
            newVersionButton.ImageNorm = (System.Drawing.Image)GetResourceObject(StringTable.StringTable.Get(48852));
            itemsListView.Items.Clear();

#region HostedEvent

            // Removing the handler before adding it keeps exactly one subscription if this method
            // runs more than once.
            itemsListView.SelectedIndexChanged -= new System.EventHandler(UpdateLabelColors);
            itemsListView.SelectedIndexChanged += new System.EventHandler(UpdateLabelColors);

#endregion HostedEvent

            GeneralSectionItem = new ListViewItem(GeneralSectionText());
            GeneralSectionItem.SubItems.Add(StringTable.StringTable.Get(48884));
            VideoSectionItem = new ListViewItem(VideoSectionText());
            VideoSectionItem.SubItems.Add(StringTable.StringTable.Get(48910));
            AuthorSectionItem = new ListViewItem(FifthSectionText());
            AuthorSectionItem.SubItems.Add(StringTable.StringTable.Get(48928));
            AboutSectionItem = new ListViewItem(AboutSectionText());
            AboutSectionItem.SubItems.Add(StringTable.StringTable.Get(48948));
            DownloadDateSectionItem = new ListViewItem(ThirdSectionText());
            DownloadDateSectionItem.SubItems.Add(StringTable.StringTable.Get(48992));
            SubtitleSectionItem = new ListViewItem(SubtitleSectionText());
            SubtitleSectionItem.SubItems.Add(StringTable.StringTable.Get(49024));

            // Tags give each section a fixed index that is independent of creation order; for
            // example Subtitle is 3 even though it is created after DownloadDate (2).
            GeneralSectionItem.Tag = 0;
            VideoSectionItem.Tag = 1;
            AuthorSectionItem.Tag = 4;
            AboutSectionItem.Tag = 5;
            DownloadDateSectionItem.Tag = 2;
            SubtitleSectionItem.Tag = 3;

            // The lines sit on the list view's border. The bottom and right lines are offset by
            // one so they land on the last pixel row or column inside the bounds rather than just
            // outside.
            listTopLine.Location = itemsListView.Location;
            listBottomLine.Location = new System.Drawing.Point(itemsListView.Left, itemsListView.Top + itemsListView.Height - 1);
            listLeftLine.Location = itemsListView.Location;
            listRightLine.Location = new System.Drawing.Point(itemsListView.Left + itemsListView.Width - 1, itemsListView.Top);

            // Calls the handler once directly so the colors apply before any selection change. The
            // sender and arguments are ignored, so null is fine.
            UpdateLabelColors(itemsListView, null);

            ToolTipHelper.SetToolTip(useCookiesCheck, ShowTooltipsHint());
            // All three 32-bit parts set with scale 0 gives decimal.MaxValue, so the limit has no
            // practical upper cap.
            LimitUpDown.Maximum = new decimal(-1, -1, -1, false, (byte)0);
        }

        private void UpdateLabelColors(object sender, System.EventArgs args)
        {
            listTopLine.ForeColor = ListFrameColor;
            listBottomLine.ForeColor = ErrorLabelColor;
            listLeftLine.ForeColor = ListBackColor;
            listRightLine.ForeColor = ListBackColor;
        }

        public void FillAdvancedVideoPresets()
        {
            // Returns with the combo untouched when either source is missing, so earlier items
            // stay in place.
            if (presets == null || provider == null)
            {
                return;
            }
            videoQualityCombo.Items.Clear();
            System.Resources.ResourceManager resourceManager = new ResourceManager(StringTable.StringTable.Get(49090), typeof(AlnoZa.Resources.CommonData).Assembly);
            foreach (AlnoZa.Presets.Preset preset in presets)
            {
                // Presets whose lowercased category matches the string-table entry are left out
                // only while the stored LastPresetIndex is positive. This shifts the positions of
                // every later item.
                if (preset.Category.ToLower() == StringTable.StringTable.Get(49160) && provider.getInt(AlnoZa.AppFxApi.Defs.PN.LastPresetIndex.ToString()) > 0)
                {
                    continue;
                }
                // Uses the localized name when the resource manager has a non-empty one, and the
                // raw preset name otherwise.
                string pName = resourceManager.GetString(preset.Name);
                this.videoQualityCombo.Items.Add(String.IsNullOrEmpty(pName) ? preset.Name : pName);
            }
            int videoQuality = provider.getInt(AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString());
            // The stored quality is used as a position in the filtered list. With 4 items, a
            // stored 2 selects 2 and a stored 6 falls back to 0. An empty list gives -1.
            this.videoQualityCombo.SelectedIndex = videoQualityCombo.Items.Count > 0 && videoQuality < videoQualityCombo.Items.Count ? videoQuality : videoQualityCombo.Items.Count > 0 ? 0 : -1;
        }

        private void PositionFormControls()
        {
            firefoxMenuCheck.Left = ieMenuCheck.Left + ieMenuCheck.Width + 30;
            accelerationConnectionsUpDown.Left = connectionsLabel.Left + connectionsLabel.Width + 20;
            proxyConnectionsUpDown.Left = proxyConnectionsLabel.Left + proxyConnectionsLabel.Width + 20;
            maxTitleLengthUpDown.Left = limitTitleCheck.Left + limitTitleCheck.Width + 20;
            clearHistoryCombo.Left = clearHistoryLabel.Left + clearHistoryLabel.Width + 10;

            openDiscordButton.Width = 186;
            sendLogReportButton.Width = 186;

            maxPlaylistVideosUpDown.Left = maxPlaylistVideosLabel.Left + maxPlaylistVideosLabel.Width + 24;

            // Runs after the controls above have been repositioned from the widths of their
            // labels.
            InitializeOptionControls();
        }

        private void FillSeparatorCombo()
        {
            // Saved first because clearing the items resets the selection.
            int t = separatorCombo.SelectedIndex;

            separatorCombo.Items.Clear();

            foreach (KeyValuePair<string, string> pair in DelimiterChoices)
            {
                separatorCombo.Items.Add(new AlnoZa.Utils.NamedStr(pair.Key, (string)(pair.Key + StringTable.StringTable.Get(49052) + pair.Value + StringTable.StringTable.Get(49060))));
            }

            // Restores a positive previous index that still fits; with 5 items, 3 stays 3. An
            // index of 0 or -1 selects 0, and an empty combo gives -1.
            separatorCombo.SelectedIndex = t > 0 && separatorCombo.Items.Count > t ? t : separatorCombo.Items.Count > 0 ? 0 : -1;
        }

        private void LoadDateFormat()
        {
            string v = provider.get<string>(Main.PreferenceKeys.DateFormat.ToString(), Main.DEFAULT_DATE_FORMAT);
            DateFormatCombo.Items.Clear();
            DateFormatCombo.Items.AddRange(DateFormatOptions);
            // Falls back to the default format's position when the saved value is not among the
            // options. If the default is also absent, n stays -1 and nothing is selected.
            int n = DateFormatCombo.Items.IndexOf(v);
            if (n < 0)
            {
                n = DateFormatCombo.Items.IndexOf(Main.DEFAULT_DATE_FORMAT);
            }
            DateFormatCombo.SelectedIndex = n;
        }

        private string BuildPresetDisplayName(AlnoZa.Presets.Preset preset)
        {
            string name = preset.Name;
            string p = string.Format(StringTable.StringTable.Get(49066), name, preset.Description);
            return p;
        }

        private void FillOutputFormats()
        {
            this.OutputFormatCombo.Items.Clear();
            OutputFormatCombo.Items.Add(FirstOutputFormatText());
            OutputFormatCombo.Items.Add(SecondOutputFormatText());
            OutputFormatCombo.Items.Add(ThirdOutputFormatText());
            // Forces the third entry and disables the combo so the user cannot change the output
            // format here.
            OutputFormatCombo.SelectedIndex = 2;
            this.OutputFormatCombo.Enabled = false;
        }


#region Common

        /// <summary>
        /// These overrides hand the base form this form's concrete language and log-level combos.
        /// </summary>
        protected override System.Windows.Forms.ComboBox GetLanguageCombo() { return LanguageCombo; }

        protected override System.Windows.Forms.ComboBox GetLogLevelCombo() {return logLevelComboBox; }

#endregion Common
    }
}
