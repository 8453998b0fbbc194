using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Presets;
using AlnoZa.Utils;
using VideoDownloader;

namespace FreeAllDownload
{
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        public PlaylistForm(PropsProvider provider)
        {
            if (logWriter == null)
                logWriter = Logger.GetLogger(GetType().Name);

            propsProvider = provider;
            syncRoot = new object();
            presets = new List<Preset>();

            InitializeComponent();
            ApplyLayout();

            searchBox.TextChanged += OnSearchTextChanged;
            searchBox.KeyPress += OnSearchKeyPress;
            Resize += OnResizeLayout;
        }

        /// <summary>
        /// The control beside the select-all box: the search box. It takes the box's place when the
        /// box is hidden.
        /// </summary>
        private Control GetSearchBox()
        {
            return searchBox;
        }

        /// <summary>
        /// Fills list with the presets that suit the playlist's videos (AddFormatItemsIfNeeded);
        /// false when there are no presets at all.
        /// </summary>
        private bool RefillPresets(List<Preset> list)
        {
            ClearPresets(list);
            if (presetList == null || presetList.Count == 0)
                return false;
            return AddFormatItemsIfNeeded();
        }

        /// <summary>
        /// PlaylistForm.resx is not in the project, so the texts and places its resources held are
        /// set here. The status line is a band at the top, as high as the select-all box column is
        /// wide (defaultWidth); below the list, the select-all box, the search box, a thin grey bar
        /// (sizeLabel, where the list and the search box end) and the OK button.
        /// </summary>
        private void ApplyLayout()
        {
            const int margin = 8;
            const int footerHeight = 40;

            SuspendLayout();
            ClientSize = new Size(640, 480);
            MinimumSize = new Size(480, 320);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            defaultWidth = 28;

            int footerTop = ClientSize.Height - footerHeight;
            statusLabel.SetBounds(margin, 0, ClientSize.Width - 2 * margin, defaultWidth);
            statusLabel.TextAlign = ContentAlignment.MiddleLeft;
            statusLabel.AutoEllipsis = true;
            statusLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            foreach (Control view in new Control[] { downloadView, itemListView })
            {
                view.SetBounds(0, defaultWidth, ClientSize.Width, footerTop - defaultWidth);
                view.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            }

            closeButton.Text = "OK";
            closeButton.SetBounds(ClientSize.Width - margin - 96, footerTop + 6, 96, 28);
            closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            sizeLabel.Text = "";
            sizeLabel.SetBounds(closeButton.Left - margin - 1, footerTop, 1, footerHeight);
            sizeLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            selectAllCheckBox.Text = "";
            selectAllCheckBox.SetBounds(margin, footerTop + 10, 16, 20);
            selectAllCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

            searchBox.SetBounds(defaultWidth, footerTop + 10, sizeLabel.Left - defaultWidth, searchBox.Height);
            searchBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            columnHeader1.Text = "Title";
            columnHeader1.Width = 300;
            columnHeader2.Text = "Duration";
            columnHeader2.Width = 80;
            columnHeader3.Text = "Size";
            columnHeader3.Width = 90;
            columnHeader4.Text = "Status";
            columnHeader4.Width = 140;

            contextMenuItem1.Text = "Copy titles";
            contextMenuItem2.Text = "Copy URLs";
            contextMenuItem3.Text = "Open in browser";
            sortMenu.Text = "Sort by";
            sortByIdMenuItem.Text = "Position in playlist";
            sortByTitleMenuItem.Text = "Title";
            sortByDurationMenuItem.Text = "Duration";
            downloadMenuItem.Text = "Size";
            downloadAllMenuItem.Text = "Upload date";
            contextMenuItem4.Text = "Export URLs...";
            contextMenuItem5.Text = "Download selected again";
            contextMenuItem6.Text = "Remove from list";
            contextMenuItem7.Text = "Clear list";
            contextMenuItem8.Text = "Open output folder";
            contextMenuItem9.Text = "Go to current video";
            contextMenuItem10.Text = "Download failed again";
            tagsMenuItem.Text = "Tags...";
            checkAllMenuItem.Text = "Check all";
            checkAvailableMenuItem.Text = "Check available";
            contextMenuItem11.Text = "Check videos not on disk";
            uncheckAllMenuItem.Text = "Uncheck all";
            checkVisibleMenuItem.Text = "Check selected";
            uncheckVisibleMenuItem.Text = "Uncheck selected";
            invertSelectionMenuItem.Text = "Invert checks";
            ResumeLayout(false);
        }
    }
}
