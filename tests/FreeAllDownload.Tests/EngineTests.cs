/*
 * Drives the download engine directly against the local test site. AddUrl registers a job and
 * resolves its URL, Helper builds a VideoDownloadHelper whose callbacks record into an Events
 * object, and Detect, StartDownload and Until queue tasks and poll those records from the test
 * thread. The tests check detection, downloading, pause and resume, playlist-entry detection,
 * playlist parsing and the saved download list end to end. The static constructor opens and closes
 * a main window once before the first test, and the collection keeps these tests out of parallel
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using AlnoZa.Controls;
using AlnoZa.dlhpr_extern;
using AlnoZa.Utils;
using FreeAllDownload;
using LocalSite;
using Xunit;
using PN = AlnoZa.AppFxApi.Defs.PN;

/// <summary>
/// The engine shares static state with the main window (Main's extra debug log reads the
/// settings of the window last made; one detection runs at a time in the process), so its tests
/// run alone, after the others.
/// </summary>
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}

/// <summary>
/// The download engine as Main drives it: helpers made and subscribed as GetDetectHelper,
/// GetDownloadHelper and GetPlaylistParser make them, jobs added as ProcessUrls adds them, all
/// against the local site.
/// </summary>
[Collection("Engine")]
public class EngineTests
{
    /// <summary>What a helper reported through its callbacks.</summary>
    class Events
    {
        /// <summary>
        /// Marks that no error has been reported yet. errorEventHandler overwrites Error with
        /// whatever code it gets, so any reported code, 0 included, makes Error differ from
        /// NoError.
        /// </summary>
        public const int NoError = int.MinValue;
        /// <summary>
        /// Volatile because a helper callback writes it while Until polls it from the test thread.
        /// It holds only the last detected item, so a reused Events must be set back to null before
        /// the next Detect.
        /// </summary>
        public volatile DliItem Detected;
        /// <summary>
        /// Counted with Interlocked so that concurrent detection callbacks each add exactly one;
        /// EveryEntryOfALongPlaylistIsDetected waits for this to reach 20.
        /// </summary>
        public int DetectedCount;
        public volatile int Error = NoError;
        /// <summary>
        /// Ids of finished downloads. The lock on this list also guards Downloads, which Progress
        /// reads.
        /// </summary>
        public readonly List<ulong> Completed = new List<ulong>();
        /// <summary>
        /// Maps a job id to the item StartDownload queued for it, because progress reports carry
        /// only the id.
        /// </summary>
        public readonly Dictionary<ulong, DliItem> Downloads = new Dictionary<ulong, DliItem>();

        public bool HasCompleted(DliItem item)
        {
            // Matches by the job id that AddUrl stored in the item's DliItemInfo, which is the id
            // the completion callback passes as child.
            lock (Completed) return Completed.Contains(((DliItemInfo)item.UserData).Id);
        }

        /// <summary>As Main.OnProgress does for a single item.</summary>
        public void Progress(ulong child, double percent)
        {
            DliItem item;
            lock (Completed)
                if (!Downloads.TryGetValue(child, out item))
                    return;
            // Only reports in (0, 100] move the item, so 0 or 150 are ignored. A Paused item keeps
            // its state and progress, so a report that arrives after a pause does not turn it back
            // to Downloading.
            if (percent > 0 && percent <= 100 && item.State != DliItem.ItemState.Paused)
            {
                item.State = DliItem.ItemState.Downloading;
                item.Progress = (float)percent;
            }
        }
    }

    static readonly ILogWriter Log = Logger.GetLogger("EngineTests");

    static EngineTests()
    {
        // The engine writes its extra debug log under the main window's settings
        // (Main.WriteExtraDebugLogDBG), so the window has been made, as in the program.
        AppFixture.StartMain(AppFixture.NewFolder()).Close();
    }

    static PropsProvider Settings(string folder)
    {
        var settings = new PropsProvider();
        settings.set(PN.OutputFolder.ToString(), folder);
        return settings;
    }

    /// <summary>A helper with the callbacks Main's GetDetectHelper and GetDownloadHelper set.</summary>
    static VideoDownloadHelper Helper(PropsProvider settings, Events events)
    {
        var helper = new VideoDownloadHelper(settings, "", Log);
        // Each hook mirrors one of Main's. Detection stores the item handed back as data, an error
        // stores its code, progress goes through Events.Progress, and completion records the child
        // id under the lock.
        helper.detectCompletedEventHandler = (task, child, data) => { events.Detected = (DliItem)data; Interlocked.Increment(ref events.DetectedCount); };
        helper.errorEventHandler = (task, child, error) => events.Error = error;
        helper.progressEventHandler = (task, child, progress) => events.Progress(child, (double)progress);
        helper.downloadCompletedEventHandler = (task, child) => { lock (events.Completed) events.Completed.Add(child); };
        return helper;
    }

    /// <summary>As Main.ProcessUrls: the item, its job from addJob_raw, the resolved URL and the job id.</summary>
    static DliItem AddUrl(string url)
    {
        var info = new DliItemInfo();
        var item = new DliItem(url) { State = DliItem.ItemState.Opening, UserData = info };
        // addJob_raw writes the resolved URL into this buffer, and its capacity of 4000 is passed
        // as the limit.
        var buffer = new StringBuilder(4000);
        int type = 0;
        uint subtype = 0, id = 0;
        // A nonzero return fails the test here, before any task is queued.
        Assert.Equal(0, dlhpr.addJob_raw(url, buffer, 4000, ref type, ref subtype, ref id));
        // From here on the item carries the resolved address, for example /watch?v=v2 becomes
        // /video/v2 as VideoIsDetectedWithTitleDurationAndStreams checks; the pasted form stays in
        // OriginalUrl.
        item.Url = buffer.ToString();
        info.OriginalUrl = url;
        info.UrlType = type;
        info.Id = id;
        return item;
    }

    /// <summary>Adds and detects a video as Main does; returns what detectCompleted gave.</summary>
    static DliItem Detect(VideoDownloadHelper helper, Events events, DliItem item)
    {
        item.Kind = DliItem.ItemKind.Video;
        helper.AddTask(item, VideoDownloadHelper.Mode.Detect, 0);
        // Returns as soon as either callback has fired. The next assertion fails if it was the
        // error callback, and Until fails after 10 s if neither fired.
        Until(() => events.Detected != null || events.Error != Events.NoError, 10);
        Assert.Equal(Events.NoError, events.Error);
        return events.Detected;
    }

    /// <summary>Detects the video, picks its stream with picture and sound (as the format menu does) and queues the download.</summary>
    static DliItem StartDownload(VideoDownloadHelper helper, Events events, Site.Video video)
    {
        DliItem item = AddUrl(AppFixture.SiteUrl("/video/" + video.Id));
        Detect(helper, events, item);
        var info = (DliItemInfo)item.UserData;
        // The stream whose URL holds the video's muxed path is the one with picture and sound.
        // First throws if detection listed no such stream.
        info.SelectedItemFileId = info.StreamDefs.First(s => s.StreamUrl.Contains(Site.MuxedPath(video))).Id;
        item.State = DliItem.ItemState.Enqueued;
        // Registered under the lock before AddTask, so the very first progress report already
        // finds its item.
        lock (events.Completed) events.Downloads[info.Id] = item;
        helper.AddTask(item, VideoDownloadHelper.Mode.Download, -1);
        return item;
    }

    static void Until(Func<bool> condition, int seconds)
    {
        var watch = Stopwatch.StartNew();
        // The condition is tested before the clock, so a condition that is already true returns at
        // once. Each miss waits 20 ms, and once the given seconds have passed the assertion fails
        // with "timed out".
        while (!condition())
        {
            Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
            Thread.Sleep(20);
        }
    }

    static void AssertDownloaded(DliItem item, Site.Video video)
    {
        string file = ((DliItemInfo)item.UserData).OutputFileNameAfterDownloading;
        // The whole file must equal the bytes the site serves for the muxed stream, so a partial
        // or overlong file fails.
        Assert.Equal(Site.GetMedia(Site.MuxedPath(video)), File.ReadAllBytes(file));
    }

    [Fact]
    public void VideoIsDetectedWithTitleDurationAndStreams()
    {
        var events = new Events();
        Site.Video video = Site.Videos[1];
        DliItem detected = Detect(Helper(Settings(AppFixture.NewFolder()), events), events, AddUrl(AppFixture.SiteUrl("/watch?v=v2")));
        var info = (DliItemInfo)detected.UserData;
        Assert.Equal(AppFixture.SiteUrl("/video/v2"), detected.Url);
        Assert.Equal(video.Title, detected.Title);
        Assert.Equal(video.Duration, detected.Duration);
        Assert.Equal(video.Author, detected.User);
        // Three streams are expected: the muxed MP4 matched below by frame width and exact byte
        // size, an audio-only stream, and one more.
        Assert.Equal(3, info.StreamDefs.Count);
        Assert.Contains(info.StreamDefs, s => s.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_MP4 && s.FrameWidth == video.Width
            && s.Size == (ulong)Site.GetMedia(Site.MuxedPath(video)).Length);
        Assert.Contains(info.StreamDefs, s => s.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO);
        Assert.True(info.ItemsReadyToDownload);

        // A helper closed while its detection is in a listener (a window closing) leaves the next detection free.
        var entered = new ManualResetEvent(false);
        VideoDownloadHelper closing = Helper(Settings(AppFixture.NewFolder()), new Events());
        // This listener never returns, so the detection stays inside it until Close.
        closing.detectCompletedEventHandler = (task, child, data) => { entered.Set(); Thread.Sleep(Timeout.Infinite); };
        DliItem cut = AddUrl(AppFixture.SiteUrl("/video/v1"));
        cut.Kind = DliItem.ItemKind.Video;
        closing.AddTask(cut, VideoDownloadHelper.Mode.Detect, 0);
        // Waits up to 10 s for the listener to be entered, so that Close runs while the detection
        // is still in it.
        Assert.True(entered.WaitOne(10000));
        closing.Close();
        events = new Events();
        // Uses a fresh Events because the old one already holds the v2 item, and Detect would
        // return that at once.
        Assert.NotNull(Detect(Helper(Settings(AppFixture.NewFolder()), events), events, AddUrl(AppFixture.SiteUrl("/video/v1"))));
    }

    [Fact]
    public void SubtitleTracksAreListedWhenAsked()
    {
        var events = new Events();
        PropsProvider settings = Settings(AppFixture.NewFolder());
        // With subtitles asked for, detection fills CcUrls; the site's v1 has one English track.
        settings.set(Main.PreferenceKeys.DownloadSubtitles.ToString(), true);
        DliItem detected = Detect(Helper(settings, events), events, AddUrl(AppFixture.SiteUrl("/video/v1")));
        Assert.Equal(new[] { AppFixture.SiteUrl("/cc/v1/en.xml") }, ((DliItemInfo)detected.UserData).CcUrls);
    }

    [Fact]
    public void SelectedStreamDownloadsIntoTheOutputFolder()
    {
        var events = new Events();
        string folder = AppFixture.NewFolder();
        DliItem item = StartDownload(Helper(Settings(folder), events), events, Site.Videos[0]);
        var info = (DliItemInfo)item.UserData;
        Until(() => events.HasCompleted(item) || events.Error != Events.NoError, 10);
        Assert.Equal(Events.NoError, events.Error);
        // A finished download must have reported exactly 100 percent, the top of the range
        // Events.Progress accepts.
        Assert.Equal(100f, item.Progress);
        Assert.Equal(folder, Path.GetDirectoryName(info.OutputFileNameAfterDownloading));
        AssertDownloaded(item, Site.Videos[0]);
    }

    [Fact]
    public void PausedDownloadResumesWhereItStoppedAfterAnotherDownload()
    {
        var events = new Events();
        VideoDownloadHelper helper = Helper(Settings(AppFixture.NewFolder()), events);
        DliItem slow = StartDownload(helper, events, Site.Videos[2]);
        var slowInfo = (DliItemInfo)slow.UserData;
        // The pause must come after the first progress report, which is what turns the state to
        // Downloading.
        Until(() => slow.State == DliItem.ItemState.Downloading, 10);
        string file = slowInfo.OutputFileNameAfterDownloading;

        // As Main.PauseSelectedItems; the helper then goes on with the next download.
        slow.State = DliItem.ItemState.Paused;
        Assert.Equal(0, helper.PauseItem(slow));
        // Cleared so that the next Detect waits for the fast video's detection instead of
        // returning the slow one's item at once.
        events.Detected = null;
        DliItem fast = StartDownload(helper, events, Site.Videos[0]);
        // Waiting for IsFinished as well as the completion means the helper is idle before the
        // paused file is measured.
        Until(() => events.HasCompleted(fast) && helper.IsFinished, 10);
        long partial = new FileInfo(file).Length;
        // The paused file must hold some but not all of the media: at least 1 byte and at most the
        // full length minus 1.
        Assert.InRange(partial, 1, Site.GetMedia(Site.MuxedPath(Site.Videos[2])).Length - 1);

        // As Main.ResumeSelectedItems.
        slow.State = DliItem.ItemState.Downloading;
        Assert.Equal(0, helper.ResumeItem(slow));
        Until(() => events.HasCompleted(slow) || events.Error != Events.NoError, 10);
        Assert.Equal(Events.NoError, events.Error);
        AssertDownloaded(slow, Site.Videos[2]);
        // The resume must ask for the rest with a range that starts at the partial length. For
        // example, 1000 bytes on disk give a request containing bytes=1000-.
        Assert.Contains(Site.Requests, r => r.Contains(Site.MuxedPath(Site.Videos[2])) && r.Contains("bytes=" + partial + "-"));
    }

    /// <summary>A playlist entry as Main.AddPlaylistEntries makes it: no job yet, its parent's id; queued for detection as there.</summary>
    static DliItem DetectEntry(VideoDownloadHelper helper, string path)
    {
        // Checked and Ready as in the list. Its address is set directly rather than through
        // addJob_raw.
        var entry = new DliItem(DliItem.ItemKind.Video) { Url = AppFixture.SiteUrl(path), State = DliItem.ItemState.Ready, Checked = true };
        // The entry has no job of its own (0, null) and is marked as a playlist entry in full
        // download mode with parent id 1.
        entry.UserData = new DliItemInfo(0, null) { BelongsToPlaylist = true, FullDownloadMode = true, ParentId = 1 };
        helper.AddTask(entry, VideoDownloadHelper.Mode.Detect, -1);
        return entry;
    }

    [Fact]
    public void EveryEntryOfALongPlaylistIsDetected()
    {
        var events = new Events();
        VideoDownloadHelper helper = Helper(Settings(AppFixture.NewFolder()), events);
        // Twenty entries cycle through v1, v2 and v3 (i = 4 gives v2), so each page is detected
        // several times over.
        for (int i = 0; i < 20; i++)
            DetectEntry(helper, "/video/v" + (1 + i % 3));
        // Waits up to 15 s for all twenty detections, and stops early at the first error.
        Until(() => events.DetectedCount == 20 || events.Error != Events.NoError, 15);
        Assert.Equal(Events.NoError, events.Error);
        // Detected holds whichever entry reported last, and its thumbnail must have been fetched.
        Assert.NotNull(events.Detected.Thumbnail);
    }

    [Fact]
    public void MissingPageOfAPlaylistEntryEndsInItsError()
    {
        var events = new Events();
        DetectEntry(Helper(Settings(AppFixture.NewFolder()), events), "/video/gone");
        Until(() => events.Error != Events.NoError, 10);
        // The site's 404 reaches the error callback only after mapping through
        // ComponentErrorToInternalError, and no detected item is reported.
        Assert.Equal((int)VssErrCodes.ComponentErrorToInternalError(404), events.Error);
        Assert.Null(events.Detected);
    }

    [Fact]
    public void PlaylistIsParsedIntoItsEntries()
    {
        string url = AppFixture.SiteUrl("/playlist/p1");
        var buffer = new StringBuilder(4000);
        int type = 0, normalizedType, normalizedSubtype;
        uint subtype = 0, id = 0;
        // Registers the playlist URL as a job. Its return value isn't checked here, but the type
        // it gives must be one Main accepts.
        dlhpr.addJob_raw(url, buffer, 4000, ref type, ref subtype, ref id);
        Assert.True(Main.IsUrlTypeSupported((AlnoZa.dlhpr_extern.UrlType)type));
        normalizedType = type;
        normalizedSubtype = (int)subtype;
        // The URL is read from the buffer before the call, so the same buffer can take the
        // normalized URL. The type and subtype start from addJob_raw's values and come back
        // normalized.
        dlhpr.normalizePlaylistUrl(id, buffer.ToString(), ref normalizedType, ref normalizedSubtype, buffer, 4000);

        int result = -1;
        string entries = null;
        var parser = new PlaylistParser(Log);
        // The callback stores the error code and the entry text; entries turning non-null is what
        // ends the wait below.
        parser.completedEventHandler = (task, error, info, urls) => { result = error; entries = urls; };
        parser.AddTask(id, buffer.ToString(), normalizedType, normalizedSubtype);
        Until(() => entries != null, 10);

        Assert.Equal(0, result);
        // Entries are separated by a table string. Each entry holds, before url:::, what
        // yt.makeVideoUrl turns into the video URL, and after it the title.
        string[] lines = entries.Split(new[] { StringTable.StringTable.Get(11662) }, StringSplitOptions.RemoveEmptyEntries);
        // Order matters: the parsed entries must match the site's videos one for one.
        Assert.Equal(Site.Videos.Select(v => AppFixture.SiteUrl("/video/" + v.Id)), lines.Select(e => yt.makeVideoUrl(e.Split(new[] { "url:::" }, StringSplitOptions.None)[0], false)));
        Assert.Equal(Site.Videos.Select(v => v.Title), lines.Select(e => e.Split(new[] { "url:::" }, StringSplitOptions.None)[1]));
    }

    [Fact]
    public void SavedListGivesThePendingUrlsBack()
    {
        string folder = AppFixture.NewFolder();
        var view = new Dl2View();
        // Three rows, one each in Ready, Opening and Failed, with the path as title and an empty
        // status.
        foreach (var row in new[] { Tuple.Create("/video/v1", DliItem.ItemState.Ready), Tuple.Create("/video/v2", DliItem.ItemState.Opening), Tuple.Create("/video/gone", DliItem.ItemState.Failed) })
            view.Items.Add(new DliItem(AppFixture.SiteUrl(row.Item1)) { State = row.Item2, Title = row.Item1, Status = "", UserData = new DliItemInfo() });

        var store = new YouTubeDownloadQueue.DownloadListStore(view.Items, folder);
        // The second row, v2, is the selected one when the list is saved.
        store.SelectedItem = view.Items[1];
        store.SaveItems();

        // A new store over an empty view reads the saved list back from the same folder.
        var next = new YouTubeDownloadQueue.DownloadListStore(new Dl2View().Items, folder);
        next.LoadItems();
        // The pending URLs come back with the selected v2 ahead of v1, and the Failed row's URL is
        // left out.
        Assert.Equal(new[] { "/video/v2", "/video/v1" }.Select(AppFixture.SiteUrl), next.GetPendingUrls());
    }
}
