using System.Drawing;
using System.Windows.Forms;

namespace FreeAllDownload
{
    /// <summary>
    /// Shows the counts of a <see cref="DownloadStatistics"/>: videos and playlists in the download
    /// list and in history, with totals.
    /// </summary>
    public class StatisticsForm : Form
    {
        private readonly Form owner;
        private readonly ListView countsView;

        public StatisticsForm(Form owner)
        {
            this.owner = owner;
            Text = "Statistics";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 190);
            if (owner != null)
                Icon = owner.Icon;

            countsView = new ListView
            {
                Location = new Point(12, 12),
                Size = new Size(336, 130),
                View = View.Details,
                FullRowSelect = true,
                HeaderStyle = ColumnHeaderStyle.Nonclickable
            };
            countsView.Columns.Add("", 130);
            countsView.Columns.Add("Downloading", 100, HorizontalAlignment.Right);
            countsView.Columns.Add("History", 100, HorizontalAlignment.Right);
            Button closeButton = new Button { Location = new Point(272, 152), Size = new Size(76, 26), Text = "Close", DialogResult = DialogResult.OK };
            Controls.AddRange(new Control[] { countsView, closeButton });
            AcceptButton = closeButton;
            CancelButton = closeButton;
        }

        public DialogResult ShowForm(DownloadStatistics statistics)
        {
            countsView.Items.Clear();
            AddRow("Videos", statistics.GetDownloadingVideosCount(), statistics.GetHistoryVideosCount());
            AddRow("Playlists", statistics.GetDownloadingPlaylistsCount(), statistics.GetHistoryPlaylistsCount());
            AddRow("Total", statistics.GetDownloadingVideosCount() + statistics.GetDownloadingPlaylistsCount(),
                statistics.GetHistoryVideosCount() + statistics.GetHistoryPlaylistsCount());
            return ShowDialog(owner);
        }

        private void AddRow(string name, int downloading, int history)
        {
            countsView.Items.Add(new ListViewItem(new[] { name, downloading.ToString(), history.ToString() }));
        }
    }
}
