/*
 * Refreshes the options form after a culture change: the base class applies the new culture,
 * option combos and settings are reloaded, DPI layout is adjusted, and the filename-parts list is
 * rebuilt in the order it already has. That order travels as a semicolon-separated list of part
 * numbers read from each item's Tag and handed to ApplyNameFormat, which clears the list and adds
 * clones of per-part template items, checked from Options. ItemChecked is detached for the whole
 * rebuild and relabelling.
 */
using System;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Resources;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class OptionsForm : OptionsFormBase
    {
        public override void SetCulture(string culture)
        {
            base.SetCulture(culture);

            BuildDelimiterChoices();
            FillSeparatorCombo();
            LoadProxyMode();
            LoadDateFormat();
            LoadClearHistory();
            LoadCookiePolicy();
            LoadUpdateSettings();

            if (provider != null)
            {
                InitializeLinkLabels();
            }

            appTitleLabel.Text = parent.Text;
            newVersionButton.AdjustSize();

            // Init runs only on the first call; every later call just re-adjusts the existing
            // layout for the current DPI.
            if (!dpiLayoutHelper.Initialized)
            {
                dpiLayoutHelper.Init(this);
            }

            if (dpiLayoutHelper.Initialized)
            {
                dpiLayoutHelper.AdjustOnDpiChange();
            }

            LayoutOptionControls(!String.Equals(culture, "CULTURE_NAME"));

            // Detached so OnItemChecked does not react while the list is cleared, refilled and
            // relabelled below; it is reattached as the last step.
            itemsListView.ItemChecked -= OnItemChecked;

            string settings = "";

            foreach (ListViewItem item in itemsListView.Items)
            {
                // Items without a Tag are left out of the order string.
                if (item.Tag == null)
                {
                    continue;
                }

                // Builds the current order, for example items tagged 0, 1 and 4 give "0;1;4".
                settings += (settings == "" ? "" : ";") + ((int)item.Tag).ToString();
            }

            ApplyNameFormat(settings);

            // Gives each rebuilt item the text of its template item, matched by the part stored in
            // its Tag.
            foreach (ListViewItem item in itemsListView.Items)
            {
                switch ((NamePart)item.Tag)
                {
                    case NamePart.Title: { item.Text = VideoSectionItem.Text; break; }
                    case NamePart.Author: { item.Text = AuthorSectionItem.Text; break; }
                    case NamePart.DownloadDate: { item.Text = DownloadDateSectionItem.Text; break; }
                    case NamePart.UploadDate: { item.Text = SubtitleSectionItem.Text; break; }
                    case NamePart.Numbering: { item.Text = GeneralSectionItem.Text; break; }
                    case NamePart.ResolutionStandard: { item.Text = AboutSectionItem.Text; break; }
                }
            }

            itemsListView.ItemChecked += OnItemChecked;
        }

        /// <summary>
        /// Reloads the combo-backed settings before control values are set; unlike SetCulture it
        /// also loads the cookie site, and leaves the name-parts list and DPI layout untouched.
        /// </summary>
        public override void BeforeSetControlValues()
        {
            logWriter.Debug("Currently enabled plugins: ");
            FillSeparatorCombo();
            LoadProxyMode();
            LoadClearHistory();
            LoadCookieSite();
            LoadCookiePolicy();
            LoadUpdateSettings();
            logWriter.Debug("Currently disabled plugins: ");
        }

        private void ApplyNameFormat(string settings)
        {
            // BeginUpdate and EndUpdate suspend redrawing while the list is emptied and refilled.
            itemsListView.BeginUpdate();
            itemsListView.Items.Clear();

            // Empty entries are dropped, so "0;;1" yields two entries.
            var eParts = settings.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            // Any count other than six, including an empty settings string, discards the stored
            // order; "0;1;2" falls back to the default order.
            if (eParts.Length != 6)
            {
                var parts = new string[6];

                // Default order (used when the stored value is incomplete)
                parts[0] = "0";
                parts[1] = "1";
                parts[2] = "4";
                parts[3] = "5";
                parts[4] = "2";
                parts[5] = "3";

                eParts = parts;
            }

            for (int i = 0; i < eParts.Length; i++)
            {
                try
                {
                    // A non-numeric entry throws here and is skipped by the empty catch, and a
                    // number matching no case adds nothing, so the list can end up with fewer than
                    // six items.
                    int eValue = Int32.Parse(eParts[i]);
                    NamePart ePart = (NamePart)eValue;

                    switch (ePart)
                    {
                        // The template's Checked is set before cloning so the added copy carries
                        // the stored option; the template itself is never put in the list.
                        case NamePart.Title: { VideoSectionItem.Checked = Options.DownloadsFilenameTitle; itemsListView.Items.Add(VideoSectionItem.Clone() as ListViewItem); break; }
                        case NamePart.Author: { AuthorSectionItem.Checked = Options.DownloadsFilenameAuthor; itemsListView.Items.Add(AuthorSectionItem.Clone() as ListViewItem); break; }
                        case NamePart.DownloadDate: { DownloadDateSectionItem.Checked = Options.DownloadsFilenameDownloadDate; itemsListView.Items.Add(DownloadDateSectionItem.Clone() as ListViewItem); break; }
                        case NamePart.UploadDate: { SubtitleSectionItem.Checked = Options.DownloadsFilenameUploadDate; itemsListView.Items.Add(SubtitleSectionItem.Clone() as ListViewItem); break; }
                        case NamePart.Numbering: { GeneralSectionItem.Checked = Options.DownloadsFilenameNumbering; itemsListView.Items.Add(GeneralSectionItem.Clone() as ListViewItem); break; }
                        case NamePart.ResolutionStandard: { AboutSectionItem.Checked = Options.DownloadsFilenameResolutionStandard; itemsListView.Items.Add(AboutSectionItem.Clone() as ListViewItem); break; }
                    }
                }
                catch (Exception)
                {
                }
            }

            itemsListView.EndUpdate();
        }
    }
}
