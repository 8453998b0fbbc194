/*
 * Runs the main window against the local site and downloads one video with auto download on. It
 * then checks the history window that download fills: its rows, its survival across a restart,
 * redownloading from it and clearing it. StartWithOneDownloadInHistory does the shared setup, and
 * each test closes its windows in finally.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using FreeAllDownload;
using Xunit;

public class HistoryTests
{
    /// <summary>
    /// Starts the program, downloads one video to the end, and opens the history from its menu item.
    /// </summary>
    static Main StartWithOneDownloadInHistory(out HistoryForm history, out string url)
    {
        Main main = AppFixture.StartMain(AppFixture.NewFolder());
        // Auto download makes the pasted URL start downloading without a further click.
        main.GetProvider().set(Main.PreferenceKeys.AutoDownload.ToString(), true);
        url = AppFixture.SiteUrl("/video/v1");
        // The Paste button reads the clipboard, so the URL is put there first.
        Clipboard.SetText(url);
        AppFixture.Get<Button>(main, "addButton").PerformClick();
        Dl2View view = AppFixture.Get<Dl2View>(main, "downloadView");
        // Up to 60 seconds are allowed for the download to reach Completed before the history is
        // opened.
        Assert.True(AppFixture.Pump(() => view.Items.Cast<DliItem>().Any(i => i.State == DliItem.ItemState.Completed), 60));
        AppFixture.Get<ToolStripMenuItem>(main, "historyMenuItem").PerformClick();
        history = AppFixture.Get<HistoryForm>(main, "historyForm");
        return main;
    }

    static List<DliItem> Rows(HistoryForm history)
    {
        return AppFixture.Get<Dl2View>(history, "dl2View").Items.Cast<DliItem>().ToList();
    }

    [Fact]
    public void HistoryShowsTheCompletedDownloadBeforeAndAfterARestart()
    {
        HistoryForm history;
        string url;
        Main main = StartWithOneDownloadInHistory(out history, out url);
        try
        {
            Assert.True(history.Visible);
            Assert.Equal(new[] { url }, Rows(history).Select(i => i.Url));
        }
        finally { main.Close(); }

        // A second window on a fresh folder still lists the URL, so the history outlives the first
        // window.
        Main next = AppFixture.StartMain(AppFixture.NewFolder(), true);
        try
        {
            AppFixture.Get<ToolStripMenuItem>(next, "historyMenuItem").PerformClick();
            Assert.Equal(new[] { url }, Rows(AppFixture.Get<HistoryForm>(next, "historyForm")).Select(i => i.Url));
        }
        finally { next.Close(); }
    }

    [Fact]
    public void DownloadAgainAddsTheItemToTheListAgain()
    {
        HistoryForm history;
        string url;
        Main main = StartWithOneDownloadInHistory(out history, out url);
        try
        {
            Dl2View rows = AppFixture.Get<Dl2View>(history, "dl2View");
            rows.SelectItem(rows.Items[0]);
            AppFixture.Get<ToolStripMenuItem>(history, "redownloadMenuItem").PerformClick();
            Dl2View view = AppFixture.Get<Dl2View>(main, "downloadView");
            // Passes when the list holds two completed rows with that URL: the first download and
            // the one started from the history.
            Assert.True(AppFixture.Pump(() => view.Items.Cast<DliItem>().Count(i => i.Url == url && i.State == DliItem.ItemState.Completed) == 2, 60));
        }
        finally { main.Close(); }
    }

    [Fact]
    public void ClearEmptiesTheHistory()
    {
        HistoryForm history;
        string url;
        Main main = StartWithOneDownloadInHistory(out history, out url);
        try
        {
            AppFixture.Get<ToolStripMenuItem>(history, "clearToolStripMenuItem").PerformClick();
            // The cleared history stays empty after it is closed and opened again from the main
            // menu.
            Assert.Empty(Rows(history));
            history.Close();
            AppFixture.Get<ToolStripMenuItem>(main, "historyMenuItem").PerformClick();
            Assert.Empty(Rows(history));
        }
        finally { main.Close(); }
    }
}
