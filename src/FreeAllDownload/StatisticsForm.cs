/*
 * Displays a modal dialog with video, playlist and total counts from a DownloadStatistics, in a
 * Downloading column and a History column. The constructor builds the three-column list once. Each
 * ShowForm call clears it, refills it and then runs the dialog, so one form can be shown many
 * times.
 */
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.DialogForms;

namespace FreeAllDownload
{
    /// <summary>
    /// Shows the counts of a <see cref="DownloadStatistics"/>: videos and playlists in the download
    /// list and in history, with totals.
    /// </summary>
    public class StatisticsForm : DialogFormBase
    {
        private readonly ListView countsView;

        public StatisticsForm(Form owner)
            : base(owner)
        {
            Text = "Statistics";
            countsView = AddControl(new ListView
            {
                Size = new Size(336, 130),
                View = View.Details,
                FullRowSelect = true,
                HeaderStyle = ColumnHeaderStyle.Nonclickable
            });
            // The first column has an empty header and holds each row's label: Videos, Playlists
            // or Total.
            countsView.Columns.Add("", 130);
            countsView.Columns.Add("Downloading", 100, HorizontalAlignment.Right);
            countsView.Columns.Add("History", 100, HorizontalAlignment.Right);
            // Set as CancelButton, so Esc closes the dialog too, and it returns DialogResult.OK.
            CancelButton = AddButton("Close", DialogResult.OK);
        }

        public DialogResult ShowForm(DownloadStatistics statistics)
        {
            // Without this clear, rows from an earlier call would stay and pile up.
            countsView.Items.Clear();
            AddRow("Videos", statistics.GetDownloadingVideosCount(), statistics.GetHistoryVideosCount());
            AddRow("Playlists", statistics.GetDownloadingPlaylistsCount(), statistics.GetHistoryPlaylistsCount());
            // Totals are summed here, not read from the statistics: for example, 3 downloading
            // videos and 2 downloading playlists show a Downloading total of 5.
            AddRow("Total", statistics.GetDownloadingVideosCount() + statistics.GetDownloadingPlaylistsCount(),
                statistics.GetHistoryVideosCount() + statistics.GetHistoryPlaylistsCount());
            return RunModal();
        }

        private void AddRow(string name, int downloading, int history)
        {
            countsView.Items.Add(new ListViewItem(new[] { name, downloading.ToString(), history.ToString() }));
        }
    }
}
