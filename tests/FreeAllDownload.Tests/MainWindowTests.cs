/*
 * Runs the main window against the local site. It checks the window's controls, finds links in
 * pasted text and in a drop on the list, downloads into the output folder, and writes the list on
 * close for the next window to read back. It also runs the whole program from a command line.
 * Downloads are matched against the bytes the site served: either the whole file, or the served
 * MP4's media data once the program has written tags around it.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using FreeAllDownload;
using LocalSite;
using Xunit;

public class MainWindowTests
{
    /// <summary>
    /// The detection-only tests pass false, so their items stop at Ready instead of downloading.
    /// </summary>
    internal static Main StartWithAutoDownload(string folder, bool autoDownload)
    {
        Main main = AppFixture.StartMain(folder);
        main.GetProvider().set(Main.PreferenceKeys.AutoDownload.ToString(), autoDownload);
        // "Default": the download is kept as the site serves it, with no conversion.
        AppFixture.Get<ComboBox>(main, "presetComboBox").SelectedIndex = 0;
        return main;
    }

    [Fact]
    public void WindowStartsWithListPresetsAndMenu()
    {
        Main main = AppFixture.StartMain(AppFixture.NewFolder());
        try
        {
            Assert.True(AppFixture.Get<Dl2View>(main, "downloadView").Visible);
            Assert.NotEmpty(AppFixture.Get<ComboBox>(main, "presetComboBox").Items);
            Assert.True(AppFixture.Get<MenuStrip>(main, "mainMenuStrip").Items.Count > 0);
        }
        finally { main.Close(); }
    }

    [Fact]
    public void LinksPastedInTextAreDetectedWithTheSiteTitles()
    {
        Main main = StartWithAutoDownload(AppFixture.NewFolder(), false);
        try
        {
            // The links sit inside ordinary text, next to a comma, a newline and parentheses. Both
            // must be cut out as plain URLs, and each row's title must come from the site.
            AppFixture.Paste(main, "see " + AppFixture.SiteUrl("/video/v2") + ", and\n(" + AppFixture.SiteUrl("/video/v3") + ") too");
            Dl2View view = AppFixture.Get<Dl2View>(main, "downloadView");
            Assert.True(AppFixture.Pump(() => view.Items.Count == 2 && view.Items.Cast<DliItem>().All(i => i.State == DliItem.ItemState.Ready), 20));
            // Both sides are sorted because the order of the rows is not part of the check.
            Assert.Equal(new[] { Site.Videos[1].Title, Site.Videos[2].Title }.OrderBy(t => t), view.Items.Cast<DliItem>().Select(i => i.Title).OrderBy(t => t));
        }
        finally { main.Close(); }
    }

    [Fact]
    public void UrlDroppedOnTheListIsAdded()
    {
        Main main = StartWithAutoDownload(AppFixture.NewFolder(), false);
        try
        {
            string url = AppFixture.SiteUrl("/video/v3");
            Dl2View view = AppFixture.Get<Dl2View>(main, "downloadView");
            var drop = new DragEventArgs(new DataObject(DataFormats.Text, url), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
            // OnDragDrop is protected on Control, so it is called through reflection to hand the
            // list a drop as a real drag would.
            typeof(Control).GetMethod("OnDragDrop", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(view, new object[] { drop });
            Assert.True(AppFixture.Pump(() => view.Items.Cast<DliItem>().Any(i => i.State == DliItem.ItemState.Ready && i.Title == Site.Videos[2].Title), 20));
        }
        finally { main.Close(); }
    }

    [Fact]
    public void PastedUrlDownloadsIntoTheOutputFolder()
    {
        string folder = AppFixture.NewFolder();
        Main main = StartWithAutoDownload(folder, true);
        try
        {
            DliItem item = AppFixture.Paste(main, AppFixture.SiteUrl("/video/v1"));
            Assert.True(AppFixture.Pump(() => item.State == DliItem.ItemState.Completed, 60), "state " + item.State);
            AssertHoldsServedMedia(folder, Site.Videos[0]);
        }
        finally { main.Close(); }
    }

    [Fact]
    public void ListIsWrittenOnCloseAndReadBackByTheNextWindow()
    {
        string[] urls = { AppFixture.SiteUrl("/video/v1"), AppFixture.SiteUrl("/video/v2") };
        // The condition never holds, so this always spends the full three seconds processing
        // messages before the window is created.
        AppFixture.Pump(() => false, 3);
        Main main = StartWithAutoDownload(AppFixture.NewFolder(), false);
        AppFixture.Paste(main, string.Join(" ", urls));
        Dl2View list = AppFixture.Get<Dl2View>(main, "downloadView");
        AppFixture.Pump(() => list.Items.Count == 2 && list.Items.Cast<DliItem>().All(i => i.State == DliItem.ItemState.Ready), 20);
        // Closing is what writes the list, so it must come before the next window starts.
        main.Close();

        // Each row not yet downloaded comes back as a row of its own.
        Main next = AppFixture.StartMain(AppFixture.NewFolder(), true);
        try
        {
            Dl2View view = AppFixture.Get<Dl2View>(next, "downloadView");
            // The next window keeps the program data (keepData is true) but has a new output
            // folder. Every pasted URL must come back there as a Ready row.
            Assert.True(AppFixture.Pump(() => urls.All(url => view.Items.Cast<DliItem>().Any(i => i.Url == url && i.State == DliItem.ItemState.Ready)), 20));
        }
        finally { next.Close(); }
    }

    [Fact]
    public void CommandLineDownloadsEachUrlInTheChosenQualityAndExits()
    {
        string folder = AppFixture.NewFolder();
        // -presetDIndex 4: the last of the shipped download qualities (Presets_default.xml), the sound alone.
        int exitCode = AppFixture.RunProgram("-dir " + folder + " -presetCIndex 0 -presetDIndex 4 -urls " + AppFixture.SiteUrl("/video/v1") + " " + AppFixture.SiteUrl("/video/v2") + " -exit", AppFixture.NewFolder(), 120);
        // The -exit switch must make the program end by itself. RunProgram gives -1 only when it
        // had to kill the program after 120 seconds.
        Assert.Equal(0, exitCode);
        // Preset 4 downloads the sound alone, so each of the first two videos must leave a file
        // holding its served sound stream.
        foreach (Site.Video video in Site.Videos.Take(2))
            Assert.Contains(Directory.GetFiles(folder), file => HoldsMedia(File.ReadAllBytes(file), Site.GetMedia(Site.AudioPath(video))));
    }

    /// <summary>
    /// Passes when any file in the folder holds any one of the video's three served forms.
    /// </summary>
    static void AssertHoldsServedMedia(string folder, Site.Video video)
    {
        byte[][] served = { Site.GetMedia(Site.MuxedPath(video)), Site.GetMedia(Site.VideoOnlyPath(video)), Site.GetMedia(Site.AudioPath(video)) };
        Assert.Contains(Directory.GetFiles(folder), file => served.Any(bytes => HoldsMedia(File.ReadAllBytes(file), bytes)));
    }

    /// <summary>
    /// The file is what the site served, or (once the program wrote its tags) holds the served
    /// MP4's media data unchanged.
    /// </summary>
    static bool HoldsMedia(byte[] file, byte[] served)
    {
        if (file.SequenceEqual(served))
            return true;
        // Finds the first "mdat" in the served bytes. An MP4 box starts with a 4-byte big-endian
        // size before its type, so at least 4 bytes must come before it.
        int box = IndexOf(served, System.Text.Encoding.ASCII.GetBytes("mdat"), 0);
        if (box < 4)
            return false;
        // Reads that size, which counts the 8-byte header. For example, the bytes 00 00 10 08 give
        // 4104, which leaves 4096 bytes of media data after the type.
        int size = (served[box - 4] << 24) | (served[box - 3] << 16) | (served[box - 2] << 8) | served[box - 1];
        // The file holds the media if that payload appears anywhere in it, so tags written before
        // or after the payload don't matter.
        return IndexOf(file, served.Skip(box + 4).Take(size - 8).ToArray(), 0) >= 0;
    }

    static int IndexOf(byte[] data, byte[] part, int from)
    {
        // A plain forward search that returns the first index where part matches in full, or -1.
        // An empty part matches at from.
        for (int i = from; i <= data.Length - part.Length; i++)
        {
            int j = 0;
            while (j < part.Length && data[i + j] == part[j])
                j++;
            if (j == part.Length)
                return i;
        }
        return -1;
    }
}
