/*
 * End-to-end tests of the program's editions. Each test starts the real main window with a chosen
 * app extender, drives its controls, and checks preset filtering, conversions, DVD authoring and
 * the uploader bridge's error codes. StartWithExtender names the extender in the props file only
 * while the window is created. The DVD tests make a synthetic input clip with ffmpeg through
 * MakeClip and run inside WithFormsContext. Several tests reach into Main and the extenders
 * through AppFixture.Get with member names as strings, so those names are part of what the tests
 * depend on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Utils;
using FreeAllDownload;
using Xunit;
using YouTubeUploaderBridge;

public class EditionsTests
{
    /// <summary>
    /// Starts the main window with the extender named in the program's props file (under the key
    /// Main reads), as the edition starts; the shipped file is put back once the window is made.
    /// </summary>
    static Main StartWithExtender(Type extender, string folder, bool keepData = false)
    {
        // This is the props file beside the test binaries.
        string props = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FreeAllDownload.props");
        string shipped = File.ReadAllText(props);
        // Appends a line after the shipped text: the key from string table entry 4940, an equals
        // sign, and the extender's full type name.
        File.WriteAllText(props, shipped + Environment.NewLine + StringTable.StringTable.Get(4940) + "=" + extender.FullName + Environment.NewLine);
        // The finally block writes the shipped text back even if StartMain throws, so a failed
        // start can't leave the extender line for later tests.
        try { return AppFixture.StartMain(folder, keepData); }
        finally { File.WriteAllText(props, shipped); }
    }

    static string MakeClip(string folder, int seconds)
    {
        string clip = Path.Combine(folder, "clip.mp4");
        // Generates a test pattern and a sine tone of the given length from ffmpeg's lavfi
        // sources, encoded as MPEG-4 video and AAC audio. -y overwrites any earlier clip.mp4 in
        // the folder, and -nostdin stops ffmpeg from waiting on console input.
        var info = new ProcessStartInfo("ffmpeg", "-nostdin -y -loglevel error -f lavfi -i testsrc=duration=" + seconds +
            ":size=320x240:rate=25 -f lavfi -i sine=duration=" + seconds + " -c:v mpeg4 -c:a aac -shortest \"" + clip + "\"")
        { UseShellExecute = false };
        // Blocks until ffmpeg exits, so the clip is fully written before the caller uses it.
        using (Process p = Process.Start(info))
            p.WaitForExit();
        return clip;
    }

    /// <summary>Hands a finished file to the DVD extender as Main does when all downloads are done; returns the DVD folder.</summary>
    static string ConvertToDvd(Main main, string clip)
    {
        var extender = AppFixture.Get<IAppExtender>(main, "appExtender");
        // Takes the first preset that is not audio-only, so the extender is handed a video preset.
        Preset preset = AppFixture.Get<PresetCollection>(main, "presetCollection").Presets.First(p => !p.IsAudioOnly());
        extender.DoAction(Defs.ACT.OnAllItemsComplete, main, new List<string> { clip }, preset);
        // Backslashes in the extender's output folder become forward slashes in the returned path.
        return ((string)extender.Get(Defs.PN.OutputFolder)).Replace('\\', '/');
    }

    /// <summary>
    /// Runs test with the window thread's Windows Forms context current, as under Application.Run,
    /// so the DVD worker's completion comes back through the window's message loop.
    /// </summary>
    static void WithFormsContext(Action test)
    {
        SynchronizationContext previous = SynchronizationContext.Current;
        // WindowsFormsSynchronizationContext posts work to the thread that creates it, so the test
        // body must run on this same thread.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        // The previous context is put back in finally, so later code on this thread is not left
        // with the forms context.
        try { test(); }
        finally { SynchronizationContext.SetSynchronizationContext(previous); }
    }

    [Fact]
    public void CategoryComboFiltersThePresets()
    {
        Main main = StartWithExtender(typeof(AlnoZa.YTConverterAppExt.AppExtender), AppFixture.NewFolder());
        try
        {
            var categories = (ComboBox)main.Controls["cmbCategory"];
            var presets = AppFixture.Get<ComboBox>(main, "presetComboBox");
            var collection = AppFixture.Get<PresetCollection>(main, "presetCollection");
            Assert.True(categories.Items.Count >= 2);
            // Sets each category index in turn, from last to first. Index i must line up with
            // collection.Categories[i].
            for (int i = categories.Items.Count - 1; i >= 0; i--)
            {
                categories.SelectedIndex = i;
                var shown = presets.Items.Cast<ComboBoxItem<CustomListItem<CustomListItemRow>>>().Select(item => (Preset)item.Value.Object);
                // Assert.Equal compares sequences, so the combo must show exactly that category's
                // presets, in the collection's order.
                Assert.Equal(collection.Presets.Where(p => p.Category == collection.Categories[i]), shown);
                // The choice is kept in the settings, where the next start reads it.
                Assert.Equal(i, main.GetProvider().getInt(Defs.PN.PN_SEL_CATEGORY_INDEX.ToString()));
            }
        }
        finally { main.Close(); }
    }

    [Fact]
    public void ChosenCategoryAndPresetComeBackAtTheNextStartAndConvert()
    {
        // The plain program's first start, before a command line is read, has Default chosen: nothing is converted.
        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(Programs.DVS_REG_ROOT, false);
        using (var plain = new Main())
            Assert.Null(((ComboBoxItem<Preset>)AppFixture.Get<ComboBox>(plain, "presetComboBox").SelectedItem).Value);

        Main main = StartWithExtender(typeof(AlnoZa.YTConverterAppExt.AppExtender), AppFixture.NewFolder());
        var presets = AppFixture.Get<ComboBox>(main, "presetComboBox");
        // The download button shows beside the extender's wider preset combo.
        Assert.False(presets.Bounds.IntersectsWith(AppFixture.Get<Control>(main, "downloadButton").Bounds));
        var categories = (ComboBox)main.Controls["cmbCategory"];
        // Chooses the last category, index Count - 1, and expects it back at the next start.
        int category = categories.Items.Count - 1;
        categories.SelectedIndex = category;
        // The first preset of the category, which the next start shows by the same index as the program's Default.
        presets.SelectedIndex = 0;
        var chosen = (Preset)((ComboBoxItem<CustomListItem<CustomListItemRow>>)presets.SelectedItem).Value.Object;
        main.Close();

        Main next = StartWithExtender(typeof(AlnoZa.YTConverterAppExt.AppExtender), AppFixture.NewFolder(), true);
        // With AutoDownload on, the pasted link runs to completion below without pressing the
        // download button.
        next.GetProvider().set(Main.PreferenceKeys.AutoDownload.ToString(), true);
        try
        {
            Assert.Equal(category, ((ComboBox)next.Controls["cmbCategory"]).SelectedIndex);
            Assert.Equal(chosen.Name, AppFixture.Get<ComboBox>(next, "presetComboBox").Text);
            DliItem item = AppFixture.Paste(next, AppFixture.SiteUrl("/video/v1"));
            ConversionTests.AssertEnds(item, DliItem.ItemState.Completed);
            // The converted file's probe must report the chosen preset's height. This shows the
            // restored preset is the one actually used for the conversion.
            Assert.Contains("height=" + chosen.VideoHeight, ConversionTests.Probe(((DliItemInfo)item.UserData).OutputFileNameAfterConversion));
        }
        finally { next.Close(); }
    }

    [Fact]
    public void PresetShownUnderTheChosenCategoryConvertsTheDownload()
    {
        Main main = StartWithExtender(typeof(AlnoZa.YTConverterAppExt.AppExtender), AppFixture.NewFolder());
        main.GetProvider().set(Main.PreferenceKeys.AutoDownload.ToString(), true);
        try
        {
            var categories = (ComboBox)main.Controls["cmbCategory"];
            var collection = AppFixture.Get<PresetCollection>(main, "presetCollection");
            // Selects the category that holds the first video preset, so the preset shown after
            // the change converts video.
            categories.SelectedIndex = collection.Categories.IndexOf(collection.Presets.First(p => !p.IsAudioOnly()).Category);
            // Reads whatever preset the combo selects after the category change, without choosing
            // one explicitly.
            var shown = (Preset)((ComboBoxItem<CustomListItem<CustomListItemRow>>)AppFixture.Get<ComboBox>(main, "presetComboBox").SelectedItem).Value.Object;

            DliItem item = AppFixture.Paste(main, AppFixture.SiteUrl("/video/v1"));
            ConversionTests.AssertEnds(item, DliItem.ItemState.Completed);
            Assert.Contains("height=" + shown.VideoHeight, ConversionTests.Probe(((DliItemInfo)item.UserData).OutputFileNameAfterConversion));
        }
        finally { main.Close(); }
    }

    [Fact]
    public void DvdExtenderAuthorsAVideoTsFolderFromTheFinishedFiles()
    {
        WithFormsContext(() =>
        {
            string folder = AppFixture.NewFolder();
            string clip = MakeClip(folder, 1);
            Main main = StartWithExtender(typeof(AlnoZa.DownloaderYT2DvdAppExt.AppExtender), folder);
            try
            {
                // VTS_01_1.VOB under VIDEO_TS is the first video object file of the first title
                // set.
                string vob = Path.Combine(ConvertToDvd(main, clip), "VIDEO_TS", "VTS_01_1.VOB");
                // The finished files are removed once the DVD is done.
                Assert.True(AppFixture.Pump(() => !File.Exists(clip), 60));
                byte[] start = File.ReadAllBytes(vob).Take(4).ToArray();
                // The VOB must begin with exactly these four bytes.
                Assert.Equal(new byte[] { 0, 0, 1, 0xBA }, start);
            }
            finally { main.Close(); }
        });
    }

    [Fact]
    public void StopInTheProgressFormCancelsTheDvd()
    {
        WithFormsContext(() =>
        {
            string folder = AppFixture.NewFolder();
            // A 60-second clip keeps authoring busy long enough to stop it partway through.
            string clip = MakeClip(folder, 60);
            Main main = StartWithExtender(typeof(AlnoZa.DownloaderYT2DvdAppExt.AppExtender), folder);
            try
            {
                string dvd = ConvertToDvd(main, clip);
                // Single fails unless the main window owns exactly one FormProgress.
                FormProgress progress = main.OwnedForms.OfType<FormProgress>().Single();
                // Waits for a VOB to appear under temp, so Stop is pressed while authoring is
                // under way.
                Assert.True(AppFixture.Pump(() => File.Exists(Path.Combine(dvd, "temp", "VTS_01_1.VOB")), 30));
                // Single also requires the progress form to have exactly one button, which is
                // clicked as Stop.
                progress.Controls.OfType<Button>().Single().PerformClick();
                // The stopped DVD keeps the file it was made from.
                BackgroundWorker worker = AppFixture.Get<BackgroundWorker>(AppFixture.Get<object>(AppFixture.Get<IAppExtender>(main, "appExtender"), "_dlg"), "bgw");
                // The worker must finish before the files are checked, so the checks don't race
                // the cancellation.
                Assert.True(AppFixture.Pump(() => !worker.IsBusy, 30));
                Assert.True(File.Exists(clip));
                // After the stop, no VOB is present under VIDEO_TS.
                Assert.False(File.Exists(Path.Combine(dvd, "VIDEO_TS", "VTS_01_1.VOB")));
            }
            finally { main.Close(); }
        });
    }

    [Fact]
    public void BridgeMapsTheUploadersCredentialErrorsToItsCodes()
    {
        // An empty user name gets code 1000 and a message that names the cause.
        CheckCredentialsResult empty = UploaderBridgeClr.checkYoutubeUserCredentials("", "secret");
        Assert.Equal(1000, empty.errorCode);
        Assert.Contains("user name is empty", empty.message);
        // The credential check and the user id query both return 1001 for that name.
        Assert.Equal(1001, UploaderBridgeClr.checkYoutubeUserCredentials("no such user", "secret").errorCode);
        Assert.Equal(1001, UploaderBridgeClr.queryYoutubeUserId("no such user", "secret").errorCode);

        // The sign-in service can't be reached here: refused with the bridge's general code.
        CheckCredentialsResult unreachable = UploaderBridgeClr.checkYoutubeUserCredentials("someone", "secret");
        Assert.Equal(1000, unreachable.errorCode);
        Assert.Contains("WebException", unreachable.message);
        YotubeUserIdResult id = UploaderBridgeClr.queryYoutubeUserId("someone", "secret");
        Assert.Equal(1000, id.errorCode);
        // On failure the id comes back as an empty string, not null.
        Assert.Equal("", id.yotubeUserId);
    }
}
