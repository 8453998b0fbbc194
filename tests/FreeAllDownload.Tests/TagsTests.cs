using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Utils;
using FreeAllDownload;
using LocalSite;
using Xunit;

/// <summary>
/// Tags written into downloaded files by the tags dialog, and subtitle
/// tracks saved as .srt.
/// </summary>
public class TagsTests
{
    /// <summary>A downloaded video of the site, completed in the list and selected.</summary>
    static DliItem Download(Main main, string id)
    {
        DliItem item = AppFixture.Paste(main, AppFixture.SiteUrl("/video/" + id));
        ConversionTests.AssertEnds(item, DliItem.ItemState.Completed);
        AppFixture.Get<Dl2View>(main, "downloadView").SelectItem(item);
        return item;
    }

    /// <summary>The file's tags; its name tells no type (hidden name pattern), its bytes do.</summary>
    static TagLib.File ReadTags(string path, string type)
    {
        return TagLib.File.Create(path, type, TagLib.ReadStyle.Average);
    }

    /// <summary>
    /// Acts on the open forms of type T from a timer tick, since the dialogs block this thread,
    /// until the action says it is done (20 seconds at most).
    /// </summary>
    static Timer WhenOpen<T>(Func<T, bool> act) where T : Form
    {
        var timer = new Timer { Interval = 100 };
        var watch = System.Diagnostics.Stopwatch.StartNew();
        timer.Tick += (s, e) =>
        {
            // A dialog that doesn't come as awaited is closed, so the test fails instead of waiting.
            if (watch.Elapsed.TotalSeconds > 20)
            {
                timer.Stop();
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    open.Close();
                return;
            }
            foreach (T form in Application.OpenForms.OfType<T>().Where(f => f.Visible).ToList())
                if (act(form))
                {
                    timer.Stop();
                    return;
                }
        };
        timer.Start();
        return timer;
    }

    [Fact]
    public void TagsEditedInTheDialogAreWrittenIntoTheFile()
    {
        Main main = ConversionTests.Start(AppFixture.NewFolder(), true);
        try
        {
            DliItem item = Download(main, "v1");
            using (WhenOpen<TagsFormAdvanced>(form =>
            {
                AppFixture.Get<TextBox>(form, "artistBox").Text = "Edited Artist";
                AppFixture.Get<TextBox>(form, "yearBox").Text = "1999";
                AppFixture.Get<Button>(form, "okButton").PerformClick();
                return true;
            }))
                AppFixture.Get<ToolStripMenuItem>(main, "tagsMenuItem").PerformClick();

            string path = ((DliItemInfo)item.UserData).OutputFileNameAfterDownloading;
            // The tags are written on a worker thread; while it holds the file, reading it fails.
            Assert.True(AppFixture.Pump(() =>
            {
                try { using (TagLib.File file = ReadTags(path, "taglib/mp4")) return file.Tag.FirstPerformer == "Edited Artist" && file.Tag.Year == 1999; }
                catch (IOException) { return false; }
            }, 10));
        }
        finally { ConversionTests.Close(main); }
    }

    [Fact]
    public void SubtitleTrackIsSavedBesideTheVideoAsSrt()
    {
        string folder = AppFixture.NewFolder();
        Main main = ConversionTests.Start(folder, true);
        try
        {
            AppFixture.Get<ToolStripMenuItem>(main, "downloadSubtitlesMenuItem").PerformClick();
            Download(main, "v1");
            string srt = File.ReadAllText(Assert.Single(Directory.GetFiles(folder, "*.srt")));
            Assert.Contains("00:00:00,000 --> 00:00:01,500", srt);
            Assert.Contains("This is " + Site.Videos[0].Title, srt);
        }
        finally { ConversionTests.Close(main); }
    }
}
