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
    static Main StartWithAutoDownload(string folder, bool autoDownload)
    {
        Main main = AppFixture.StartMain(folder);
        main.GetProvider().set(Main.PreferenceKeys.AutoDownload.ToString(), autoDownload);
        return main;
    }

    static DliItem Paste(Main main, string url)
    {
        Clipboard.SetText(url);
        AppFixture.Get<Button>(main, "addButton").PerformClick();
        Dl2View view = AppFixture.Get<Dl2View>(main, "downloadView");
        DliItem item = null;
        AppFixture.Pump(() => (item = view.Items.Cast<DliItem>().FirstOrDefault()) != null, 10);
        return item;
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
    public void PastedUrlIsDetectedWithTheSiteTitle()
    {
        Main main = StartWithAutoDownload(AppFixture.NewFolder(), false);
        try
        {
            DliItem item = Paste(main, AppFixture.SiteUrl("/video/v2"));
            Assert.NotNull(item);
            Assert.True(AppFixture.Pump(() => item.State == DliItem.ItemState.Ready, 20));
            Assert.Equal(Site.Videos[1].Title, item.Title);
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
            DliItem item = Paste(main, AppFixture.SiteUrl("/video/v1"));
            Assert.True(AppFixture.Pump(() => item.State == DliItem.ItemState.Completed, 60), "state " + item.State);
            AssertHoldsServedMedia(folder, Site.Videos[0]);
        }
        finally { main.Close(); }
    }

    [Fact]
    public void ListIsWrittenOnCloseAndReadBackByTheNextWindow()
    {
        string url = AppFixture.SiteUrl("/video/v2");
        Main main = StartWithAutoDownload(AppFixture.NewFolder(), false);
        DliItem item = Paste(main, url);
        AppFixture.Pump(() => item.State == DliItem.ItemState.Ready, 20);
        main.Close();

        Main next = AppFixture.StartMain(AppFixture.NewFolder(), true);
        try
        {
            Dl2View view = AppFixture.Get<Dl2View>(next, "downloadView");
            Assert.True(AppFixture.Pump(() => view.Items.Cast<DliItem>().Any(i => i.Url == url), 20));
        }
        finally { next.Close(); }
    }

    [Fact]
    public void CommandLineDownloadsIntoTheGivenFolderAndExits()
    {
        string folder = AppFixture.NewFolder();
        int exitCode = AppFixture.RunProgram("-dir " + folder + " -urls " + AppFixture.SiteUrl("/video/v1") + " -exit", AppFixture.NewFolder(), 120);
        Assert.Equal(0, exitCode);
        AssertHoldsServedMedia(folder, Site.Videos[0]);
    }

    static void AssertHoldsServedMedia(string folder, Site.Video video)
    {
        byte[][] served = { Site.GetMedia(Site.MuxedPath(video)), Site.GetMedia(Site.VideoOnlyPath(video)), Site.GetMedia(Site.AudioPath(video)) };
        Assert.Contains(Directory.GetFiles(folder), file => served.Any(bytes => bytes.SequenceEqual(File.ReadAllBytes(file))));
    }
}
