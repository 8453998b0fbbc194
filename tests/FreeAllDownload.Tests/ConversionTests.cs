/*
 * Drives the main window through real downloads from the local site and checks the output folder
 * with ffprobe and TagLib. A preset chosen in the combo converts the download, and an encoder
 * ffmpeg lacks ends the item as Failed. A stream picked from the row's format menu is joined with
 * its sound or repacked. Start, ChoosePreset and Close bracket each test. Close sets the combo,
 * original-file keeping and subtitles back because the settings carry into the next window of the
 * run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using FreeAllDownload;
using LocalSite;
using Xunit;
using PN = AlnoZa.AppFxApi.Defs.PN;

/// <summary>
/// The preset chosen in the main window's combo converts the next downloads; the engine joins a
/// video-only stream with its sound.
/// </summary>
public class ConversionTests
{
    /// <summary>
    /// With autoDownload true, the tests wait for Completed right after pasting. With false, the
    /// item stops at Ready so a stream can be picked first.
    /// </summary>
    internal static Main Start(string folder, bool autoDownload)
    {
        Main main = AppFixture.StartMain(folder);
        main.GetProvider().set(Main.PreferenceKeys.AutoDownload.ToString(), autoDownload);
        return main;
    }

    /// <summary>Picks the first preset of the combo that matches, as the user does.</summary>
    internal static Preset ChoosePreset(Main main, Func<Preset, bool> match)
    {
        ComboBox combo = AppFixture.Get<ComboBox>(main, "presetComboBox");
        // Entries with no Preset are skipped. The index must be above 0, which rules out both -1
        // (no match) and entry 0, the entry Close sets back to.
        int index = combo.Items.Cast<ComboBoxItem<Preset>>().ToList().FindIndex(item => item.Value != null && match(item.Value));
        Assert.True(index > 0);
        combo.SelectedIndex = index;
        return ((ComboBoxItem<Preset>)combo.Items[index]).Value;
    }

    /// <summary>
    /// Closes the window with the choices these tests make set back: the settings are kept for the
    /// next window of the run.
    /// </summary>
    internal static void Close(Main main)
    {
        AppFixture.Get<ComboBox>(main, "presetComboBox").SelectedIndex = 0;
        main.GetProvider().set(PN.SaveOriginalFiles.ToString(), false);
        main.GetProvider().set(Main.PreferenceKeys.DownloadSubtitles.ToString(), false);
        main.Close();
    }

    internal static void AssertEnds(DliItem item, DliItem.ItemState state)
    {
        // The wait stops on the wanted state or on Failed, so a failure doesn't use up the 60
        // seconds. The first message shows the state reached if time ran out. Assert.Equal then
        // tells the two outcomes apart.
        Assert.True(AppFixture.Pump(() => item.State == state || item.State == DliItem.ItemState.Failed, 60), "state " + item.State);
        Assert.Equal(state, item.State);
    }

    /// <summary>ffprobe's view of a file: its format and each stream's codec, type and size.</summary>
    internal static string Probe(string file)
    {
        // In compact output each section is one line of key=value fields joined by '|', such as a
        // stream line with codec_name, codec_type, width and height. The tests match parts of
        // these lines with Contains.
        var start = new ProcessStartInfo("ffprobe", "-v error -show_entries format=format_name:stream=codec_name,codec_type,width,height -of compact \"" + file + "\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
        };
        using (Process p = Process.Start(start))
        {
            // Standard output is read to its end before WaitForExit, so ffprobe can't block on a
            // full pipe while the test waits for it to exit.
            string text = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return text;
        }
    }

    static bool IsServed(string file, Site.Video video)
    {
        byte[] bytes = File.ReadAllBytes(file);
        // A file counts as served only when its bytes equal one of the site's three forms of the
        // video: muxed, video-only or sound-only. Any conversion or written tag makes it differ.
        return new[] { Site.MuxedPath(video), Site.VideoOnlyPath(video), Site.AudioPath(video) }.Any(path => Site.GetMedia(path).SequenceEqual(bytes));
    }

    [Fact]
    public void ChosenMp3PresetConvertsTheDownloadIntoATaggedMp3AndDropsTheOriginal()
    {
        string folder = AppFixture.NewFolder();
        Main main = Start(folder, true);
        try
        {
            ChoosePreset(main, p => p.Extension == "mp3");
            DliItem item = AppFixture.Paste(main, AppFixture.SiteUrl("/video/v1"));
            AssertEnds(item, DliItem.ItemState.Completed);

            // The converted file's path comes from the item's info, not from a folder listing.
            string converted = ((DliItemInfo)item.UserData).OutputFileNameAfterConversion;
            Assert.Contains("format_name=mp3", Probe(converted));
            Assert.Equal(Path.GetFullPath(folder), Path.GetDirectoryName(converted));
            // SaveOriginalFiles is left off here, so the downloaded original must be gone and no
            // file may match the served bytes.
            Assert.DoesNotContain(Directory.GetFiles(folder), file => IsServed(file, Site.Videos[0]));
            // The MP3 carries the video's title and its thumbnail as artwork.
            using (TagLib.File file = TagLib.File.Create(converted, "taglib/mp3", TagLib.ReadStyle.Average))
            {
                Assert.Equal(Site.Videos[0].Title, file.Tag.Title);
                Assert.Equal("image/jpeg", Assert.Single(file.Tag.Pictures).MimeType);
            }
        }
        finally { Close(main); }
    }

    [Fact]
    public void VideoPresetEncodesToItsFrameAndKeepsTheOriginalWhenAsked()
    {
        string folder = AppFixture.NewFolder();
        Main main = Start(folder, true);
        try
        {
            // This is set before pasting, so the original is kept beside the encoded file. The
            // last assert finds that original byte for byte.
            main.GetProvider().set(PN.SaveOriginalFiles.ToString(), true);
            Preset preset = ChoosePreset(main, p => p.VideoCodec == "libx264" && p.VideoHeight == 360);
            DliItem item = AppFixture.Paste(main, AppFixture.SiteUrl("/video/v1"));
            AssertEnds(item, DliItem.ItemState.Completed);

            string probe = Probe(((DliItemInfo)item.UserData).OutputFileNameAfterConversion);
            // The encoded video must be H.264 at exactly the preset's width and height, and its
            // sound must be AAC.
            Assert.Contains("codec_name=h264|codec_type=video|width=" + preset.VideoWidth + "|height=" + preset.VideoHeight, probe);
            Assert.Contains("codec_name=aac|codec_type=audio", probe);
            Assert.Contains(Directory.GetFiles(folder), file => IsServed(file, Site.Videos[0]));
        }
        finally { Close(main); }
    }

    [Fact]
    public void ConversionErrorEndsTheItemAsFailed()
    {
        Main main = Start(AppFixture.NewFolder(), true);
        try
        {
            // A preset whose encoder ffmpeg doesn't have.
            AppFixture.Get<PresetCollection>(main, "presetCollection").Presets.First(p => p.VideoHeight == 360).VideoCodec = "no-such-encoder";
            // The test relies on the combo holding the same Preset objects as the collection just
            // changed; otherwise no entry would have the new codec name.
            ChoosePreset(main, p => p.VideoCodec == "no-such-encoder");
            DliItem item = AppFixture.Paste(main, AppFixture.SiteUrl("/video/v1"));
            // ffmpeg can't find the encoder, and that failure must end the item as Failed rather
            // than Completed.
            AssertEnds(item, DliItem.ItemState.Failed);
        }
        finally { Close(main); }
    }

    /// <summary>Downloads the video's stream served at path, chosen in the row's format menu, with no conversion.</summary>
    static DliItemInfo DownloadStream(Main main, string path)
    {
        // Auto-download is off here, so the item stops at Ready and its streams can be listed.
        DliItem item = AppFixture.Paste(main, AppFixture.SiteUrl("/video/v1"));
        AssertEnds(item, DliItem.ItemState.Ready);
        var info = (DliItemInfo)item.UserData;
        // PopulateStreamMenu fills the context menu. Entries without a StreamDef tag give null and
        // are skipped by the == true test. The first entry whose stream URL contains path is
        // clicked to choose that stream.
        AppFixture.Call(main, "PopulateStreamMenu", info);
        AppFixture.Get<ContextMenuStrip>(main, "contextMenu").Items.OfType<ToolStripMenuItem>()
            .First(entry => (entry.Tag as VssHelpers.StreamDef)?.StreamUrl.Contains(path) == true).PerformClick();
        // Download all then starts the item with the chosen stream.
        AppFixture.Get<ToolStripMenuItem>(main, "downloadAllMenuItem").PerformClick();
        AssertEnds(item, DliItem.ItemState.Completed);
        return info;
    }

    [Fact]
    public void VideoOnlyStreamIsJoinedWithItsSound()
    {
        string folder = AppFixture.NewFolder();
        Main main = Start(folder, false);
        try
        {
            // Even though only the video-only stream was chosen, the result must hold both video
            // and sound, joined by the engine.
            string probe = Probe(DownloadStream(main, Site.VideoOnlyPath(Site.Videos[0])).OutputFileNameAfterDownloading);
            Assert.Contains("codec_type=video", probe);
            Assert.Contains("codec_type=audio", probe);
            // Exactly one file in the folder has sound, so no separate sound file is left beside
            // the joined one.
            Assert.Single(Directory.GetFiles(folder), file => Probe(file).Contains("codec_type=audio"));
        }
        finally { Close(main); }
    }

    [Fact]
    public void AudioStreamIsRepacked()
    {
        string folder = AppFixture.NewFolder();
        Main main = Start(folder, false);
        try
        {
            string file = DownloadStream(main, Site.AudioPath(Site.Videos[0])).OutputFileNameAfterDownloading;
            // The site's sound stream comes out as AAC after repacking, and it is the only file
            // with sound in the folder.
            Assert.Contains("codec_name=aac|codec_type=audio", Probe(file));
            Assert.Single(Directory.GetFiles(folder), f => Probe(f).Contains("codec_type=audio"));
        }
        finally { Close(main); }
    }
}
