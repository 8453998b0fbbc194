/*
 * Runs the main window's commands the way a user reaches them, then checks their effect on the
 * list, settings, files, registry or log. Start opens a window on a given output folder, and Paste
 * feeds the Paste button through the clipboard and waits for the new top row. The context-menu and
 * reflection helpers raise what clicks, the tray icon, timers and window messages would raise.
 * Dialogs answers the modal dialogs a command opens by polling the open forms from a timer on the
 * window's thread. Each test closes or exits its window in finally, and several also set back the
 * settings they changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Utils;
using FreeAllDownload;
using LocalSite;
using Xunit;

/// <summary>
/// The main window's commands, each run from its menu item, button, link, key or timer.
/// </summary>
public class MainCommandsTests
{
    /// <summary>
    /// autoDownload decides whether a pasted item goes on to download by itself. Tests that paste
    /// and wait for Completed or Downloading pass true.
    /// </summary>
    static Main Start(string folder, bool autoDownload = false)
    {
        Main main = AppFixture.StartMain(folder);
        main.GetProvider().set(Main.PreferenceKeys.AutoDownload.ToString(), autoDownload);
        // "Default": downloads are kept as the site serves them, with no conversion.
        AppFixture.Get<ComboBox>(main, "presetComboBox").SelectedIndex = 0;
        return main;
    }

    static Dl2View View(Main main) { return AppFixture.Get<Dl2View>(main, "downloadView"); }

    static ToolStripMenuItem Item(Main main, string name) { return AppFixture.Get<ToolStripMenuItem>(main, name); }

    /// <summary>
    /// Pastes url with the Paste button and waits until its new row reaches state.
    /// </summary>
    static DliItem Paste(Main main, string url, DliItem.ItemState state)
    {
        // The row count taken before the paste tells the new row apart from the rows already
        // there.
        int count = View(main).Items.Count;
        Clipboard.SetText(url);
        AppFixture.Get<Button>(main, "addButton").PerformClick();
        DliItem item = null;
        // The new row is taken as the one at index 0. Pump's result is ignored so that the next
        // assertion can report the state reached, or null if no row came.
        AppFixture.Pump(() => View(main).Items.Count > count && (item = View(main).Items[0]).State == state, 30);
        Assert.Equal(state, item != null ? item.State : (DliItem.ItemState?)null);
        return item;
    }

    /// <summary>
    /// Opens the list's context menu on the item's row as a right click there does, so the menu
    /// enables its items for that row.
    /// </summary>
    static ContextMenuStrip OpenContextMenu(Main main, DliItem item)
    {
        Dl2View view = View(main);
        view.SelectItem(item);
        Point point = view.GetRowSpecialPoint(item);
        point.Offset(2, -2);
        Cursor.Position = point;
        ContextMenuStrip menu = AppFixture.Get<ContextMenuStrip>(main, "listContextMenu");
        menu.Show(view, view.PointToClient(point));
        return menu;
    }

    static void ClickInContextMenu(Main main, DliItem item, string name)
    {
        ContextMenuStrip menu = OpenContextMenu(main, item);
        // PerformClick does nothing on a disabled item, so this check turns a silent no-op into a
        // failure that names the item.
        Assert.True(Item(main, name).Enabled, name + " is disabled");
        Item(main, name).PerformClick();
        menu.Close();
    }

    /// <summary>
    /// The list raises its row actions from the buttons it draws in each row; a test reaches the
    /// button only through the list's own raise.
    /// </summary>
    static void RaiseRowAction(Main main, ListItemActionType action, DliItem item)
    {
        // RaiseRowAction is not public, so it is found by reflection; its third argument is passed
        // as null.
        typeof(Dl2View).GetMethod("RaiseRowAction", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(View(main), new object[] { action, item, null });
    }

    /// <summary>
    /// Walks depth first, yielding each control before its own children, through all levels.
    /// </summary>
    static IEnumerable<Control> All(Control parent)
    {
        foreach (Control child in parent.Controls)
        {
            yield return child;
            foreach (Control grandChild in All(child))
                yield return grandChild;
        }
    }

    static void Press(Form form, string text)
    {
        // Ampersand mnemonics are stripped, so a button shown as &OK matches "OK". First throws if
        // no button has that text.
        All(form).OfType<Button>().First(b => b.Text.Replace("&", "") == text).PerformClick();
    }

    static bool IsMessageBox(Form form) { return form.GetType().Name == "MessageBoxForm"; }

    /// <summary>
    /// Answers the dialogs the window opens while the test waits: each one is handed to the first
    /// rule that matches it, once. A dialog no rule takes is closed after a while, so that the
    /// test fails instead of waiting for ever.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        /// <summary>
        /// This is a Windows Forms timer, so its ticks run on the thread that made it and keep
        /// coming while a modal dialog runs its own message loop.
        /// </summary>
        readonly Timer timer = new Timer { Interval = 100 };
        /// <summary>
        /// Rules are kept in the order On added them, and the first rule that matches a form takes
        /// it.
        /// </summary>
        readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> rules = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        /// <summary>
        /// Records when each unanswered modal form was first seen, for the 15-second cut-off.
        /// </summary>
        readonly Dictionary<Form, DateTime> waiting = new Dictionary<Form, DateTime>();
        /// <summary>
        /// The forms a rule has taken, in order; tests count or search this list to learn which
        /// dialogs came.
        /// </summary>
        public readonly List<Form> Seen = new List<Form>();

        public Dialogs()
        {
            timer.Tick += OnTick;
            timer.Start();
        }

        /// <summary>
        /// Returns the same Dialogs so that rules can be chained.
        /// </summary>
        public Dialogs On(Func<Form, bool> match, Action<Form> act)
        {
            rules.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(match, act));
            return this;
        }

        void OnTick(object sender, EventArgs e)
        {
            // Copies the open forms first, because a rule may close a form and change the
            // collection while it is walked.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                // Only this test's dialogs: those of tests running beside it belong to other threads.
                if (form.InvokeRequired || !form.Visible || Seen.Contains(form))
                    continue;
                foreach (var rule in rules)
                {
                    if (!rule.Key(form))
                        continue;
                    // Recorded before the action runs, so a form that the action leaves open is
                    // not handed to a rule again on later ticks.
                    Seen.Add(form);
                    rule.Value(form);
                    break;
                }
                // A modal form that no rule took is timed: the first tick notes it, and a tick
                // more than 15 s later closes it.
                if (form.Modal && !Seen.Contains(form))
                {
                    if (!waiting.ContainsKey(form))
                        waiting[form] = DateTime.Now;
                    else if (DateTime.Now - waiting[form] > TimeSpan.FromSeconds(15))
                        form.Close();
                }
            }
        }

        /// <summary>
        /// Stops the answering only; forms that are still open stay open.
        /// </summary>
        public void Dispose() { timer.Dispose(); }
    }

    [Fact]
    public void ContextAndEditMenusActOnTheSelectedItems()
    {
        string url = AppFixture.SiteUrl("/video/v2");
        Main main = Start(AppFixture.NewFolder());
        try
        {
            // Without auto-download the pasted item stops at Ready, detected but not downloaded.
            DliItem item = Paste(main, url, DliItem.ItemState.Ready);

            // Download Again adds a second row with the same URL beside the first.
            ClickInContextMenu(main, item, "menuDownloadAgain");
            Assert.True(AppFixture.Pump(() => View(main).Items.Count(i => i.Url == url) == 2, 10));

            View(main).SelectItem(item);
            Item(main, "copyMenuItem").PerformClick();
            // Copy puts the item's title on the clipboard, and Copy URLs puts its address there.
            Assert.Equal(Site.Videos[1].Title, Clipboard.GetText());
            Item(main, "copyUrlsMenuItem").PerformClick();
            Assert.Equal(url, Clipboard.GetText());
            // There is no browser here: the program logs the address it couldn't open.
            Item(main, "openInBrowserMenuItem").PerformClick();
            // The logged line is a table string followed by the URL.
            Assert.Contains(StringTable.StringTable.Get(13530) + url, File.ReadAllText(Logger.LogFilePath));
            Item(main, "renameMenuItem").PerformClick();
            Assert.True(View(main).IsEditing);
            View(main).Focus();

            // A preset without a picture size picks the item's sound stream.
            ContextMenuStrip menu = OpenContextMenu(main, item);
            // Clicks the first preset whose VideoHeight is 0; each menu entry's Tag holds its
            // preset.
            Item(main, "menuPresets").DropDownItems.Cast<ToolStripItem>()
                .First(p => ((AlnoZa.Presets.Preset)p.Tag).VideoHeight == 0).PerformClick();
            menu.Close();
            DliItemInfo info = (DliItemInfo)item.UserData;
            // Picking a sound-only preset makes the item's chosen stream its best audio stream.
            Assert.Equal(info.GetBestAudioStream().Id, info.SelectedItemFileId);

            ClickInContextMenu(main, item, "menuDelete");
            Assert.DoesNotContain(item, View(main).Items);
            Item(main, "clearMenuItem").PerformClick();
            // After Delete has taken one row, Clear must also remove the remaining copy.
            Assert.True(AppFixture.Pump(() => View(main).Items.Count == 0, 10));
        }
        finally { main.Close(); }
    }

    [Fact]
    public void DownloadsMenuPausesResumesAndStopsTheRunningDownloadOnly()
    {
        Main main = Start(AppFixture.NewFolder(), true);
        try
        {
            // With auto-download on, the first video is waited on until it finishes, so a finished
            // item sits in the list while the second one runs.
            DliItem done = Paste(main, AppFixture.SiteUrl("/video/v1"), DliItem.ItemState.Completed);
            string doneFile = ((DliItemInfo)done.UserData).OutputFileNameAfterDownloading;
            DliItem item = Paste(main, AppFixture.SiteUrl("/video/v3"), DliItem.ItemState.Downloading);
            // The pause comes only after the running download has shown some progress.
            AppFixture.Pump(() => item.Progress > 0, 10);
            Item(main, "pauseAllMenuItem").PerformClick();
            // Pause All must bring the running item to Paused within 10 s; the failure message
            // gives the state reached.
            Assert.True(AppFixture.Pump(() => item.State == DliItem.ItemState.Paused, 10), "pause: " + item.State);
            // The pause is over when the download helper has let go of the item.
            Assert.True(AppFixture.Pump(() => AppFixture.Get<VideoDownloadHelper>(main, "downloadHelper").IsFinished, 10));
            // The pausing thread sees the worker gone at its next look (every 100 ms) and only then drops the paused task.
            AppFixture.Pump(() => false, 1);
            // The progress at the pause; a resume counts only once progress passes this value.
            float paused = item.Progress;
            Item(main, "resumeAllMenuItem").PerformClick();
            // Resume is shown by the state leaving Paused and the progress rising beyond the
            // paused value.
            Assert.True(AppFixture.Pump(() => item.State != DliItem.ItemState.Paused && item.Progress > paused, 10), "resume: " + item.State);
            string partial = ((DliItemInfo)item.UserData).OutputFileNameAfterDownloading;
            Assert.True(File.Exists(partial));
            // Stop acts on the running item, and the finished item is checked afterwards to be
            // untouched.
            Item(main, "stopMenuItem").PerformClick();
            Assert.True(AppFixture.Pump(() => item.State == DliItem.ItemState.Cancelled, 10), "stop: " + item.State);
            // The running download's partial file goes, the finished download stays.
            Assert.False(File.Exists(partial));
            // The item finished before the stop keeps its Completed state and its file.
            Assert.True(done.State == DliItem.ItemState.Completed && File.Exists(doneFile), "finished: " + done.State);
            // The stopped row offers only Remove: no start link, which the start handlers would refuse.
            Assert.Equal(ListItemActionType.RemoveButtonClicked, Assert.Single((List<ListItemActionType>)typeof(Dl2View).GetMethod("RowActions", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(View(main), new object[] { item })));
        }
        finally { main.Close(); }
    }

    [Fact]
    public void FailedItemIsRetriedAndItsLearnMoreOpensTheErrorDialogs()
    {
        string privateUrl = AppFixture.SiteUrl("/video/private");
        Main main = Start(AppFixture.NewFolder());
        using (var dialogs = new Dialogs()
            .On(f => f.Text == "Connection error", f => Press(f, "Proxy settings"))
            .On(f => f is OptionsForm, f => f.DialogResult = DialogResult.Cancel)
            .On(f => f is LinkedMessageBox, f => f.DialogResult = DialogResult.OK))
        {
            try
            {
                // A download that failed on its way is downloaded again.
                DliItem failed = Paste(main, AppFixture.SiteUrl("/video/v1"), DliItem.ItemState.Ready);
                // Pasted without auto-download, the item is Ready, so it is marked Failed by hand
                // for Retry Failed to pick it up.
                failed.State = DliItem.ItemState.Failed;
                ClickInContextMenu(main, failed, "menuRetryFailed");
                // The retry runs the whole download, so the wait allows up to 30 s.
                Assert.True(AppFixture.Pump(() => failed.State == DliItem.ItemState.Completed, 30), "retry: " + failed.State);
                // The failed row's own Retry link does the same, once the engine's worker is gone
                // (a task queued while it ends waits for the next start).
                Assert.True(AppFixture.Pump(() => AppFixture.Get<VideoDownloadHelper>(main, "downloadHelper").IsFinished, 10));
                AppFixture.Pump(() => false, 1);
                // Marked Failed again because the retry left it Completed.
                failed.State = DliItem.ItemState.Failed;
                RaiseRowAction(main, ListItemActionType.StartButtonClicked, failed);
                Assert.True(AppFixture.Pump(() => failed.State == DliItem.ItemState.Completed, 30), "row retry: " + failed.State);

                // An item the site refuses gets the error message with its link to the FAQ.
                DliItem refused = Paste(main, privateUrl, DliItem.ItemState.Failed);
                // The site refuses this page, so the item fails by itself when pasted. Learn More
                // on it opens the error box, which the LinkedMessageBox rule answers with OK.
                RaiseRowAction(main, ListItemActionType.LearnMoreButtonClicked, refused);
                Assert.Contains(dialogs.Seen, f => f is LinkedMessageBox);

                // A connection that fails (nothing listens on port 1) gets the connection error
                // box, whose "Proxy settings" opens the options.
                DliItem unreachable = Paste(main, "http://127.0.0.1:1/video/v1", DliItem.ItemState.Failed);
                RaiseRowAction(main, ListItemActionType.LearnMoreButtonClicked, unreachable);
                // The connection-error rule presses Proxy settings, which opens the options; the
                // OptionsForm rule then closes them with Cancel.
                Assert.Contains(dialogs.Seen, f => f.Text == "Connection error");
                Assert.Contains(dialogs.Seen, f => f is OptionsForm);
            }
            finally { main.Close(); }
        }
    }

    [Fact]
    public void CommandLineOfASecondCopyAddsItsUrls()
    {
        string url = AppFixture.SiteUrl("/video/v2");
        Main main = Start(AppFixture.NewFolder());
        try
        {
            // What AppLauncher sends the first copy's window when a second copy starts.
            var data = new WinApi.COPYDATASTRUCT { dwData = (IntPtr)100, lpData = "FreeAllDownload.exe " + url + " " };
            // dwData 100 and the text made of the program's name, the URL and a space form the
            // message. cbData counts one more character than the text, for its terminating null.
            data.cbData = data.lpData.Length + 1;
            // Sent to the window's handle as the Windows copy-data message, 0x4A, the message that
            // carries a COPYDATASTRUCT.
            WinApi.SendMessage(main.Handle, 0x4A, 0, ref data);
            // The URL must arrive as a detected row within 20 s.
            Assert.True(AppFixture.Pump(() => View(main).Items.Any(i => i.Url == url && i.State == DliItem.ItemState.Ready), 20));
        }
        finally { main.Close(); }
    }

    [Fact]
    public void ListIsImportedFromAFileAndExportedToOne()
    {
        string one = AppFixture.SiteUrl("/video/v1"), two = AppFixture.SiteUrl("/video/v2");
        string file = Path.Combine(AppFixture.NewFolder(), "list.txt");
        string imported = Path.Combine(AppFixture.NewFolder(), "imported.txt");
        // The file to import holds two URLs, one per line.
        File.WriteAllText(imported, one + Environment.NewLine + two + Environment.NewLine);
        Main main = Start(AppFixture.NewFolder());
        using (new Dialogs().On(f => f.Text == "Save As" || f.Text == "Open", f =>
        {
            // One rule answers both file dialogs. It types a path into the editable combo box that
            // isn't the folder picker (the imported file for Open, the list file for Save As) and
            // then presses the matching button.
            All(f).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown && c.GetType().Name != "DirComboBox").Text = f.Text == "Open" ? imported : file;
            Press(f, f.Text == "Open" ? "Open" : "Save");
        }))
        {
            try
            {
                // The Open rule fills in the imported file, and both of its URLs must then appear
                // as rows.
                Item(main, "importListMenuItem").PerformClick();
                // Both rows are detected before the export and the close.
                Assert.True(AppFixture.Pump(() => View(main).Items.Count(i => (i.Url == one || i.Url == two) && i.State == DliItem.ItemState.Ready) == 2, 20));
                // One entry a row, in the (hidden) format the program writes them in.
                Item(main, "exportListMenuItem").PerformClick();
                // Two rows give the same table string twice, one after the other, with nothing
                // else in the file.
                Assert.Equal(StringTable.StringTable.Get(13600) + StringTable.StringTable.Get(13600), File.ReadAllText(file));
            }
            finally { main.Close(); }
        }
    }

    [Fact]
    public void SelectedItemGetsTheOutputFolderChosenForIt()
    {
        // The folder dialog finds folders under the home folder.
        string folder = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), Guid.NewGuid().ToString("N"))).FullName;
        // chosen is made inside folder, so it is a child node of that folder in the dialog's tree.
        string chosen = Directory.CreateDirectory(Path.Combine(folder, "chosen")).FullName;
        Main main = Start(folder);
        // The rule takes the folder dialog by its tree having a selected node, expands that node
        // and picks its child named chosen.
        using (new Dialogs().On(f => All(f).OfType<TreeView>().Any(t => t.SelectedNode != null), f =>
        {
            TreeView tree = All(f).OfType<TreeView>().First();
            tree.SelectedNode.Expand();
            // First throws if the expanded node has no child named chosen.
            tree.SelectedNode = tree.SelectedNode.Nodes.Cast<TreeNode>().First(n => n.Text == "chosen");
            Press(f, "OK");
        }))
        {
            try
            {
                DliItem item = Paste(main, AppFixture.SiteUrl("/video/v1"), DliItem.ItemState.Ready);
                ((DliItemInfo)item.UserData).OutputFolder = folder;
                // The rule expects the dialog's selected node to hold chosen, so the item's own
                // folder is first set to its parent, folder.
                ClickInContextMenu(main, item, "menuOutputFolder");
                Assert.Equal(chosen, ((DliItemInfo)item.UserData).OutputFolder);
            }
            finally { main.Close(); }
        }
    }

    [Fact]
    public void RowFormatMenuSetsTheDefaultQualityAndShowsAllFormats()
    {
        Main main = Start(AppFixture.NewFolder());
        string key = AlnoZa.AppFxApi.Defs.PN.DesiredVideoQuality.ToString();
        // The quality setting is kept here and written back in finally, because the test
        // overwrites it.
        int before = main.GetProvider().getInt(key);
        try
        {
            DliItem item = Paste(main, AppFixture.SiteUrl("/video/v2"), DliItem.ItemState.Ready);
            // The row's format button opens the item's streams with the two commands below them.
            RaiseRowAction(main, ListItemActionType.FormatButtonClicked, item);
            ContextMenuStrip formats = AppFixture.Get<ContextMenuStrip>(main, "contextMenu");
            ToolStripMenuItem quality = AppFixture.Get<ToolStripMenuItem>(main, "audioMenuItem");
            Assert.Contains(quality, formats.Items.Cast<ToolStripItem>());
            // The last entry of the quality submenu is clicked, and its position is what gets
            // saved; for example, with four entries index 3 is stored.
            int index = quality.DropDownItems.Count - 1;
            quality.DropDownItems[index].PerformClick();
            Assert.Equal(index, main.GetProvider().getInt(key));

            // The request count before the click shows whether the next command reached the site.
            int requests = Site.Requests.Length;
            AppFixture.Get<ToolStripMenuItem>(main, "subtitleMenuItem").PerformClick();
            formats.Close();
            // The subtitleMenuItem click must lead to new requests to the site and leave the item
            // Ready again.
            Assert.True(AppFixture.Pump(() => Site.Requests.Length > requests && item.State == DliItem.ItemState.Ready, 20), "state " + item.State);
        }
        finally
        {
            main.GetProvider().set(key, before);
            main.Close();
        }
    }

    [Fact]
    public void PopularEntryIsAddedAndTheListIsConfigured()
    {
        string url = AppFixture.SiteUrl("/video/v1");
        Main main = Start(AppFixture.NewFolder());
        // Counts the configure dialogs: the first is answered with Remove and every later one with
        // Reset to default, each followed by OK.
        int configured = 0;
        using (new Dialogs().On(f => f is ConfigurePopularListForm, f => { Press(f, configured++ == 0 ? "Remove" : "Reset to default"); Press(f, "OK"); }))
        {
            try
            {
                var entries = new List<MediaFormatHelper.PopularListItem>
                {
                    new MediaFormatHelper.PopularListItem(url, "Local", 0, MediaFormatHelper.PopularListCategory.Latest, null),
                    new MediaFormatHelper.PopularListItem(AppFixture.SiteUrl("/video/v2"), "Other", 0, MediaFormatHelper.PopularListCategory.Latest, null),
                };
                // Builds the popular menu from these two entries through Main's BuildPopularMenu;
                // clicking its first entry adds the Local URL.
                AppFixture.Call(main, "BuildPopularMenu", entries);
                ToolStripMenuItem popular = Item(main, "popularMenu");
                ((ToolStripMenuItem)popular.DropDownItems[0]).PerformClick();
                Assert.True(AppFixture.Pump(() => View(main).Items.Any(i => i.Url == url && i.State == DliItem.ItemState.Ready), 10));

                // The first configure dialog removes an entry.
                Item(main, "configurePopularMenuItem").PerformClick();
                // After Remove only one menu entry still carries a popular-list item in its Tag,
                // and the stored list holds only "Other".
                Assert.Single(popular.DropDownItems.Cast<ToolStripItem>(), i => i.Tag is MediaFormatHelper.PopularListItem);
                Assert.Equal("Other", AppFixture.Get<YouTubeDownloadQueue.DownloadListStore>(main, "downloadQueue").PopularItems.Single().Title);

                // "Reset to default" brings back the program's shipped list.
                Item(main, "configurePopularMenuItem").PerformClick();
                // GetPopularItems2 gives the shipped list, and after the reset the stored titles
                // match it in order.
                var shipped = (List<MediaFormatHelper.PopularListItem>)AppFixture.Call(main, "GetPopularItems2");
                Assert.Equal(shipped.Select(i => i.Title), AppFixture.Get<YouTubeDownloadQueue.DownloadListStore>(main, "downloadQueue").PopularItems.Select(i => i.Title));
            }
            finally { main.Close(); }
        }
    }

    [Fact]
    public void LanguageItemSwitchesAndSavesTheLanguage()
    {
        Main main = Start(AppFixture.NewFolder());
        // The UI culture before the test, set back in finally together with the saved language.
        string before = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
        try
        {
            ToolStripMenuItem languages = Item(main, "languagesMenu");
            // The German entry is found by its Tag, which holds the culture name.
            var german = (ToolStripMenuItem)languages.DropDownItems.Cast<ToolStripItem>().First(i => (string)i.Tag == "de-DE");
            german.PerformClick();
            Assert.True(german.Checked);
            // Exactly one language stays checked after the switch.
            Assert.Equal(1, languages.DropDownItems.Cast<ToolStripMenuItem>().Count(i => i.Checked));
            Assert.Equal("de-DE", main.GetProvider().getString(AlnoZa.AppFxApi.Defs.PN.AppCurLang.ToString()));
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(before);
            main.GetProvider().set(AlnoZa.AppFxApi.Defs.PN.AppCurLang.ToString(), before);
            main.Close();
        }
    }

    [Fact]
    public void LinksOpenTheBrowserOnTheAddressTheyBuild()
    {
        // There is no browser here, so each address the program tries to open is logged instead.
        Main main = Start(AppFixture.NewFolder());
        try
        {
            Item(main, "websiteMenuItem").PerformClick();
            LinkLabel top = AppFixture.Get<LinkLabel>(main, "TopLinkLabel");
            // OnLinkClicked is not public, so a click on the label's first link is raised by
            // reflection.
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(top, new object[] { new LinkLabelLinkClickedEventArgs(top.Links[0]) });
            string log = File.ReadAllText(Logger.LogFilePath);
            // Both built addresses must appear in the log: the one formatted for the culture, and
            // the site root followed by a query string.
            Assert.Contains(LocaleUtils.FormatDvsStringWithCultureName(BrareniaUrls.CompanyWwwRootUrlLangTemplate, false, 0), log);
            Assert.Contains(DvsUrls.CompanyWwwRoot + "?", log);
        }
        finally { main.Close(); }
    }

    [Fact]
    public void ClosedWindowGoesToTheTrayAndComesBackOnAClick()
    {
        Main main = Start(AppFixture.NewFolder());
        string key = Main.PreferenceKeys.MinimizeToSystemTray.ToString();
        using (new Dialogs().On(f => f is OptionsForm, f => f.DialogResult = DialogResult.OK))
        {
            try
            {
                // The option is taken into use when the options dialog closes with OK.
                main.GetProvider().set(key, true);
                // Opens the options, which the rule closes with OK, so the tray option takes
                // effect.
                AppFixture.Get<IconButton>(main, "SettingsIconButton").PerformClick();
                main.Close();
                NotifyIcon tray = AppFixture.Get<NotifyIcon>(main, "trayIcon");
                // After Close the window is hidden but not disposed, and the tray icon is showing.
                Assert.True(!main.IsDisposed && !main.Visible && tray.Visible);
                // A left click on the tray icon is raised through its non-public OnMouseClick.
                typeof(NotifyIcon).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(tray, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                Assert.True(AppFixture.Pump(() => main.Visible, 5));
            }
            finally
            {
                main.GetProvider().set(key, false);
                // Setting the key back does not take effect until the options close with OK, so
                // Close would still hide the window to the tray; Exit ends the window.
                Item(main, "exitMenuItem").PerformClick();
            }
        }
    }

    [Fact]
    public void WindowAnswersTheSizeLimitsWindowsAsksFor()
    {
        Main main = Start(AppFixture.NewFolder());
        // Unmanaged memory for the structure that the message's lParam points to, freed in
        // finally.
        IntPtr info = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MINMAXINFO)));
        try
        {
            // Starts from an all-zero structure, so the values read back are the ones the window
            // wrote.
            Marshal.StructureToPtr(new MINMAXINFO(), info, false);
            Message message = Message.Create(main.Handle, 0x24, IntPtr.Zero, info);
            // WndProc is not public, so the message is handed to it by reflection. The answer is
            // read back from the unmanaged memory, not from the Message value.
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { message });
            var limits = (MINMAXINFO)Marshal.PtrToStructure(info, typeof(MINMAXINFO));
            Assert.Equal(530, limits.ptMinTrackSize.Y);
            Assert.Equal(1280, limits.ptMaxTrackSize.Y);
            Assert.Equal(Main.MaximizedModeMaxWidth, limits.ptMaxSize.X);
        }
        finally
        {
            Marshal.FreeHGlobal(info);
            main.Close();
        }
    }

    [Fact]
    public void ClosingAsksFirstWhenItemsAreChecked()
    {
        Main main = Start(AppFixture.NewFolder());
        // Read when a message box appears, not when the rule is made, so changing it answers the
        // next box differently.
        string answer = "No";
        DliItem item = null;
        using (var dialogs = new Dialogs().On(IsMessageBox, f => Press(f, answer)))
        {
            try
            {
                item = Paste(main, AppFixture.SiteUrl("/video/v2"), DliItem.ItemState.Ready);
                // A checked item is what makes Exit ask first.
                item.Checked = true;
                Item(main, "exitMenuItem").PerformClick();
                // Answering No keeps the window open.
                Assert.True(main.Visible);
                answer = "Yes";
                Item(main, "exitMenuItem").PerformClick();
                Assert.True(main.IsDisposed || !main.Visible);
                // One box appears for each Exit attempt.
                Assert.Equal(2, dialogs.Seen.Count);
            }
            finally
            {
                if (!main.IsDisposed)
                {
                    // Unchecked so that this close is not held up by the question again.
                    if (item != null)
                        item.Checked = false;
                    main.Close();
                }
            }
        }
    }

    [Fact]
    public void FinishedDownloadsShowTheirFormsAndWriteThePlaylist()
    {
        string folder = AppFixture.NewFolder();
        Main main = Start(folder, true);
        // Playlist writing, non-visual access support and shut-down are switched on here and
        // switched off again in finally.
        main.GetProvider().set(AlnoZa.AppFxApi.Defs.PN.CreateM3UPlaylist.ToString(), true);
        main.GetProvider().set(Main.PreferenceKeys.NonVisualAccessSupport.ToString(), true);
        main.GetProvider().set(AlnoZa.AppFxApi.Defs.PN.ShutDown.ToString(), true);
        using (var dialogs = new Dialogs()
            .On(f => f is DownloadCompleteForm, f => Press(f, "OK"))
            .On(f => f is ShutDownWarningForm, f => Press(f, "Cancel")))
        {
            try
            {
                Paste(main, AppFixture.SiteUrl("/video/v1"), DliItem.ItemState.Completed);
                // Two forms are expected after the download: the completion form and the shut-down
                // warning.
                Assert.True(AppFixture.Pump(() => dialogs.Seen.Count == 2, 20), "forms seen: " + dialogs.Seen.Count);
                // Exactly one .m3u file must exist in the output folder.
                string playlist = Directory.GetFiles(folder, "*.m3u").Single();
                // The playlist must contain a line that is the full path of an existing file
                // inside the output folder.
                Assert.Contains(File.ReadAllLines(playlist), line => line.StartsWith(folder) && File.Exists(line));
            }
            finally
            {
                main.GetProvider().set(Main.PreferenceKeys.NonVisualAccessSupport.ToString(), false);
                main.GetProvider().set(AlnoZa.AppFxApi.Defs.PN.ShutDown.ToString(), false);
                main.GetProvider().set(AlnoZa.AppFxApi.Defs.PN.CreateM3UPlaylist.ToString(), false);
                main.Close();
            }
        }
    }

    [Fact]
    public void TagItemsOpenTheTagEditorAndTheRecognizer()
    {
        Main main = Start(AppFixture.NewFolder(), true);
        string edited = null;
        // The rule joins the text of every text box in the tag editor with |, so the test can look
        // for the title among them.
        using (new Dialogs()
            .On(f => f is TagsFormAdvanced, f => { edited = string.Join("|", All(f).OfType<TextBox>().Select(t => t.Text)); Press(f, "Cancel"); }))
        {
            try
            {
                DliItem item = Paste(main, AppFixture.SiteUrl("/video/v1"), DliItem.ItemState.Completed);
                View(main).SelectItem(item);
                Item(main, "tagsMenuItem").PerformClick();
                Assert.Contains(Site.Videos[0].Title, edited);
                // The recognizer isn't here, so its box closes as soon as the scan is done.
                Item(main, "getTagsMenuItem").PerformClick();
                GettingTagsForm getting = AppFixture.Get<GettingTagsForm>(main, "gettingTagsForm");
                Assert.NotNull(getting);
                // The getting-tags box must close within 10 s.
                Assert.True(AppFixture.Pump(() => !getting.Visible, 10));
            }
            finally { main.Close(); }
        }
    }

    [Fact]
    public void StatisticsDialogCountsTheList()
    {
        Main main = Start(AppFixture.NewFolder());
        string[] videos = null;
        using (new Dialogs().On(f => f is StatisticsForm, f =>
        {
            // The list view's first row, split into its cells.
            videos = All(f).OfType<ListView>().Single().Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
            Press(f, "Close");
        }))
        {
            try
            {
                Paste(main, AppFixture.SiteUrl("/video/v2"), DliItem.ItemState.Ready);
                Item(main, "showStatsMenuItem").PerformClick();
                // The first row reads: label "Videos", count 1, then 0.
                Assert.Equal(new[] { "Videos", "1", "0" }, videos);
            }
            finally { main.Close(); }
        }
    }

    [Fact]
    public void HistoryTimerClearsTheHistory()
    {
        Main main = Start(AppFixture.NewFolder());
        try
        {
            Timer timer = AppFixture.Get<Timer>(main, "historyTimer");
            Assert.True(timer.Enabled);
            // One week in milliseconds: 7 × 24 × 3600 × 1000 = 604,800,000, which fits in an int.
            Assert.Equal(7 * 24 * 3600 * 1000, timer.Interval);
            string key = Main.PreferenceKeys.LastClearHistoryTme.ToString();
            // Reset to 0 so that a value written by the tick shows up as a recent time.
            main.GetProvider().set(key, 0L);
            // A week is too long to wait: the tick the timer would raise is raised now.
            typeof(Timer).GetMethod("OnTick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(timer, new object[] { EventArgs.Empty });
            // Stored as DateTime ticks, and it must be no older than one minute.
            Assert.True(main.GetProvider().get<long>(key, 0L) > DateTime.Now.AddMinutes(-1).Ticks);
        }
        finally { main.Close(); }
    }

    [Fact]
    public void UpdateCheckReportsThatTheServerCantBeReached()
    {
        Main main = Start(AppFixture.NewFolder());
        using (var dialogs = new Dialogs().On(IsMessageBox, f => Press(f, "OK")))
        {
            try
            {
                Item(main, "checkUpdateMenuItem").PerformClick();
                // A single message box reports the result, and the rule answers it with OK.
                Assert.True(AppFixture.Pump(() => dialogs.Seen.Count == 1, 10));
                // The failed check is stored in the settings as NoConnection.
                Assert.Equal((int)UpdateCheckResult.NoConnection, main.GetProvider().getInt(AlnoZa.AppFxApi.Defs.PN.CheckUpdateResult.ToString()));
            }
            finally { main.Close(); }
        }
    }

    [Fact]
    public void TroubleshooterWritesTheChangedProxySettings()
    {
        Main main = Start(AppFixture.NewFolder());
        using (new Dialogs().On(f => f is AlnoZa.TroubleShooter.TroubleshooterForm, f =>
        {
            // The proxy stays off; only the address kept for it changes.
            All(f).OfType<TextBox>().First().Text = "proxy.invalid";
            Press(f, "OK");
        }))
        {
            // The proxy address is read straight from the suite's registry key, where the
            // troubleshooter writes it.
            string suite = Programs.GetRegKey(Programs.ID.FreeStudio), address = AlnoZa.AppFxApi.Defs.PN.ProxyAddress.ToString();
            try
            {
                Item(main, "proxyMenuItem").PerformClick();
                // The typed address must reach the registry under the suite's key.
                Assert.Equal("proxy.invalid", Regedit.ReadString(false, suite, address, ""));
                // UseProxy must be stored as 0; the -1 default would mean no value was written.
                Assert.Equal(0, Regedit.ReadInt(false, suite, AlnoZa.AppFxApi.Defs.CommonPN.UseProxy.ToString(), -1));
            }
            finally
            {
                // Both the window's setting and the registry value are emptied again.
                main.GetProvider().set(address, "");
                Regedit.WriteValue(false, suite, address, "");
                main.Close();
            }
        }
    }
}
