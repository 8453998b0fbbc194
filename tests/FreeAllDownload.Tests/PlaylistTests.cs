/*
 * Exercises playlist handling against a local test site. A pasted playlist URL becomes a multi
 * item whose UserData holds one sub item per video, and the tests drive it by feeding row actions
 * into the main window's private HandleRowAction handler. Videos reads that sub-item list, and
 * Detected waits for the playlist to be Ready with stream definitions on every video, which most
 * tests need before starting. Site.Throttle slows the served media so pause, resume and stop can
 * land mid-download; each test resets it and closes Main in finally. The last test runs its own
 * HttpListener that never answers one request, which holds a playlist in Opening.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using FreeAllDownload;
using LocalSite;
using Xunit;

public class PlaylistTests
{
    /// <summary>
    /// Sub items live in the playlist's DliItemInfo rather than in the view, and ToArray takes a
    /// snapshot of them.
    /// </summary>
    static DliItem[] Videos(DliItem playlist)
    {
        return ((DliItemInfo)playlist.UserData).SubItems.ToArray();
    }

    static bool Detected(DliItem playlist)
    {
        // Needs both the Ready state and StreamDefs on every video; All is true for an empty list,
        // so a playlist without videos counts as detected once Ready.
        return playlist.State == DliItem.ItemState.Ready && Videos(playlist).All(v => ((DliItemInfo)v.UserData).StreamDefs != null);
    }

    static void RowAction(Main main, ListItemActionType action, DliItem item)
    {
        // Passes the main window's download view as sender, the same sender a click in that view
        // would give.
        AppFixture.Call(main, "HandleRowAction", AppFixture.Get<Dl2View>(main, "downloadView"), new Dl2View.RowActionEventArgs(action, item));
    }

    [Fact]
    public void PlaylistUrlBecomesAPlaylistItemWithTheSiteVideos()
    {
        Main main = MainWindowTests.StartWithAutoDownload(AppFixture.NewFolder(), false);
        try
        {
            DliItem playlist = AppFixture.Paste(main, AppFixture.SiteUrl("/playlist/p1"));
            Assert.True(AppFixture.Pump(() => Detected(playlist), 30), "state " + playlist.State);
            Assert.True(playlist.IsMultiItem);
            // Counts, titles and URLs must match the site's list in the same order, each video
            // pointing at /video/ plus its id.
            Assert.Equal(Site.Videos.Length, playlist.VideoCount);
            Assert.Equal(Site.Videos.Select(v => v.Title), Videos(playlist).Select(v => v.Title));
            Assert.Equal(Site.Videos.Select(v => AppFixture.SiteUrl("/video/" + v.Id)), Videos(playlist).Select(v => v.Url));
        }
        finally { main.Close(); }
    }

    [Fact]
    public void AutoDownloadFetchesEveryVideoAndCompletesThePlaylist()
    {
        string folder = AppFixture.NewFolder();
        Main main = MainWindowTests.StartWithAutoDownload(folder, true);
        try
        {
            DliItem playlist = AppFixture.Paste(main, AppFixture.SiteUrl("/playlist/p1"));
            // No start action is sent here; the playlist must complete by itself, and then every
            // video must be Completed with its output file on disk.
            Assert.True(AppFixture.Pump(() => playlist.State == DliItem.ItemState.Completed, 60), "state " + playlist.State);
            foreach (DliItem video in Videos(playlist))
            {
                Assert.Equal(DliItem.ItemState.Completed, video.State);
                Assert.True(File.Exists(((DliItemInfo)video.UserData).OutputFileNameAfterDownloading), video.Title);
            }
        }
        finally { main.Close(); }
    }

    [Fact]
    public void VideoUntickedInTheWindowIsLeftOutOfTheDownload()
    {
        string folder = AppFixture.NewFolder();
        Main main = MainWindowTests.StartWithAutoDownload(folder, false);
        try
        {
            DliItem playlist = AppFixture.Paste(main, AppFixture.SiteUrl("/playlist/p1"));
            Assert.True(AppFixture.Pump(() => Detected(playlist), 30), "state " + playlist.State);
            // The second video is the one unticked, so the site must serve at least two videos.
            DliItem left = Videos(playlist)[1];

            // The window is modal: a timer working inside its message loop unticks the video in the
            // window's own list and presses OK (or closes it after 20 s, so the test fails, not hangs).
            var timer = new System.Windows.Forms.Timer { Interval = 200 };
            DateTime until = DateTime.Now.AddSeconds(20);
            timer.Tick += (s, e) =>
            {
                PlaylistForm form = AppFixture.Get<PlaylistForm>(main, "playlistForm");
                if (form == null || !form.Visible)
                    return;
                Dl2View list = AppFixture.Get<Dl2View>(form, "downloadView");
                // Waits until the window's list shows every site video, so the untick never lands
                // on a half-filled list.
                if (list.Items.Count == Site.Videos.Length)
                {
                    timer.Stop();
                    // Sends the window's own CheckClicked row action for the chosen video and then
                    // presses close; the checked-count assertion below depends on that choice
                    // reaching the playlist.
                    AppFixture.Call(form, "OnRowAction", list, new Dl2View.RowActionEventArgs(ListItemActionType.CheckClicked, left, false));
                    AppFixture.Get<Button>(form, "closeButton").PerformClick();
                }
                else if (DateTime.Now > until)
                {
                    timer.Stop();
                    form.Close();
                }
            };
            timer.Start();
            // Opening the window blocks until it closes, so the timer has to be running before
            // this call.
            RowAction(main, ListItemActionType.FormatButtonClicked, playlist);
            timer.Dispose();
            // With one video unticked, the checked count is one less than the number of site
            // videos.
            Assert.Equal(Site.Videos.Length - 1, playlist.CheckedVideoCount);

            RowAction(main, ListItemActionType.StartButtonClicked, playlist);
            Assert.True(AppFixture.Pump(() => playlist.State == DliItem.ItemState.Completed, 60), "state " + playlist.State);
            foreach (DliItem video in Videos(playlist).Where(v => v != left))
                Assert.True(video.State == DliItem.ItemState.Completed && File.Exists(((DliItemInfo)video.UserData).OutputFileNameAfterDownloading), video.Title);
            Assert.NotEqual(DliItem.ItemState.Completed, left.State);
            // The unticked video never received a download id, so it was never handed to a
            // download.
            Assert.Equal(0u, ((DliItemInfo)left.UserData).DownloadVideoId);
        }
        finally { main.Close(); }
    }

    [Fact]
    public void PausingAndResumingOneVideoStillCompletesThePlaylist()
    {
        string folder = AppFixture.NewFolder();
        Main main = MainWindowTests.StartWithAutoDownload(folder, false);
        // Site is static and shared by the other tests, so throttling is switched back off in
        // finally whatever happens.
        Site.Throttle = true;
        try
        {
            DliItem playlist = AppFixture.Paste(main, AppFixture.SiteUrl("/playlist/p1"));
            Assert.True(AppFixture.Pump(() => Detected(playlist), 30), "state " + playlist.State);
            DliItem first = Videos(playlist)[0];
            // This id is what the pause and resume methods below use to pick the video inside the
            // playlist.
            ulong id = ((DliItemInfo)first.UserData).Id;
            RowAction(main, ListItemActionType.StartButtonClicked, playlist);
            // Waits for a real running download, Downloading state plus a nonzero DownloadVideoId,
            // so the pause has something to stop.
            Assert.True(AppFixture.Pump(() => first.State == DliItem.ItemState.Downloading && ((DliItemInfo)first.UserData).DownloadVideoId > 0, 20), "state " + first.State);

            // The playlist window's row Pause and start buttons call these two with the video's id.
            var both = new[] { typeof(DliItem), typeof(ulong) };
            // GetMethod is given the exact parameter list (DliItem, ulong), so only a method with
            // that signature is picked and invoked.
            typeof(Main).GetMethod("PauseSelectedItems", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, both, null).Invoke(main, new object[] { playlist, id });
            Assert.Equal(DliItem.ItemState.Paused, first.State);
            // A condition that is never true just runs the message loop for the full limit,
            // letting the pause settle before resuming.
            AppFixture.Pump(() => false, 1);
            typeof(Main).GetMethod("ResumeSelectedItems", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, both, null).Invoke(main, new object[] { playlist, id });

            Assert.True(AppFixture.Pump(() => playlist.State == DliItem.ItemState.Completed, 60), "state " + playlist.State);
            foreach (DliItem video in Videos(playlist))
                Assert.True(video.State == DliItem.ItemState.Completed && File.Exists(((DliItemInfo)video.UserData).OutputFileNameAfterDownloading), video.Title);
        }
        finally
        {
            Site.Throttle = false;
            main.Close();
        }
    }

    [Fact]
    public void PausingAndResumingThePlaylistRowDownloadsEachVideoOnce()
    {
        Main main = MainWindowTests.StartWithAutoDownload(AppFixture.NewFolder(), false);
        Site.Throttle = true;
        try
        {
            DliItem playlist = AppFixture.Paste(main, AppFixture.SiteUrl("/playlist/p1"));
            Assert.True(AppFixture.Pump(() => Detected(playlist), 30), "state " + playlist.State);
            // Remembers how many requests the site has already logged, so only requests made by
            // this download are counted later.
            int seen = Site.Requests.Length;
            RowAction(main, ListItemActionType.StartButtonClicked, playlist);
            // Pausing while the second video downloads leaves the first one finished and the later
            // ones not yet started.
            Assert.True(AppFixture.Pump(() => Videos(playlist)[1].State == DliItem.ItemState.Downloading, 30), "state " + Videos(playlist)[1].State);

            // The row's Pause link while the second video downloads, then its start link.
            RowAction(main, ListItemActionType.PauseButtonClicked, playlist);
            Assert.Equal(DliItem.ItemState.Paused, playlist.State);
            AppFixture.Pump(() => false, 1);
            RowAction(main, ListItemActionType.StartButtonClicked, playlist);

            Assert.True(AppFixture.Pump(() => playlist.State == DliItem.ItemState.Completed, 60), "state " + playlist.State);
            foreach (DliItem video in Videos(playlist))
                Assert.True(video.State == DliItem.ItemState.Completed && File.Exists(((DliItemInfo)video.UserData).OutputFileNameAfterDownloading), video.Title);
            // Each video is fetched from its start once; the paused one goes on with a Range.
            string[] fetched = Site.Requests.Skip(seen).Where(r => r.StartsWith("GET /media/") && !r.Contains("bytes=")).ToArray();
            Assert.Equal(Site.Videos.Length, fetched.Length);
        }
        finally
        {
            Site.Throttle = false;
            main.Close();
        }
    }

    [Fact]
    public void StoppingAPlaylistKeepsItsFinishedVideos()
    {
        Main main = MainWindowTests.StartWithAutoDownload(AppFixture.NewFolder(), false);
        Site.Throttle = true;
        try
        {
            DliItem playlist = AppFixture.Paste(main, AppFixture.SiteUrl("/playlist/p1"));
            Assert.True(AppFixture.Pump(() => Detected(playlist), 30), "state " + playlist.State);
            RowAction(main, ListItemActionType.StartButtonClicked, playlist);
            Assert.True(AppFixture.Pump(() => Videos(playlist)[1].State == DliItem.ItemState.Downloading, 30), "state " + Videos(playlist)[1].State);

            // The stop menu item ends the playlist as Completed while the first video, already
            // finished, keeps its output file.
            AppFixture.Get<ToolStripMenuItem>(main, "stopMenuItem").PerformClick();
            Assert.Equal(DliItem.ItemState.Completed, playlist.State);
            Assert.True(File.Exists(((DliItemInfo)Videos(playlist)[0].UserData).OutputFileNameAfterDownloading));
        }
        finally
        {
            Site.Throttle = false;
            main.Close();
        }
    }

    [Fact]
    public void CancellingAPlaylistStillOpeningEndsIt()
    {
        // A site whose playlist page names an info file that never comes, so the playlist stays opening.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var site = new HttpListener();
        site.Prefixes.Add("http://127.0.0.1:" + port + "/");
        site.Start();
        var release = new ManualResetEvent(false);
        // The accept loop runs on a background thread. Each request gets its own thread, so the
        // blocked /never request never holds up the others. GetContext throws once the site is
        // closed, and the empty catch then ends the loop.
        new Thread(() =>
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = site.GetContext();
                    new Thread(() =>
                    {
                        // Only /never waits for release; every other path, /list included, gets
                        // the page at once.
                        if (context.Request.Url.AbsolutePath == "/never")
                            release.WaitOne();
                        byte[] page = System.Text.Encoding.UTF8.GetBytes("<html><head><title>List</title><link rel=\"playlist-info\" href=\"/never\"></head></html>");
                        // Write errors, such as on a connection the client already dropped, are
                        // swallowed so the thread ends quietly.
                        try { context.Response.ContentType = "text/html"; context.Response.OutputStream.Write(page, 0, page.Length); context.Response.Close(); } catch (Exception) { }
                    }) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();

        Main main = MainWindowTests.StartWithAutoDownload(AppFixture.NewFolder(), false);
        try
        {
            DliItem playlist = AppFixture.Paste(main, "http://127.0.0.1:" + port + "/list");
            Assert.True(AppFixture.Pump(() => playlist.State == DliItem.ItemState.Opening, 10), "state " + playlist.State);
            // Gives the parser time to reach the /never request before it is stopped.
            AppFixture.Pump(() => false, 1);
            AppFixture.Call(main, "StopPlaylistParser", playlist);
            Assert.True(AppFixture.Pump(() => playlist.State == DliItem.ItemState.Failed, 10), "state " + playlist.State);
        }
        finally
        {
            main.Close();
            // Releasing after Main closes lets the blocked request thread finish, and only then is
            // the site closed.
            release.Set();
            site.Close();
        }
    }
}
