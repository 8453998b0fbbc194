/*
 * Drives the options dialog end to end through the running main window. Each test starts a Main on
 * a fresh folder, opens the dialog from a menu item, the settings button or the premium link, and
 * works its controls by name through AppFixture. The dialog is modal, so WithDialog starts a
 * WinForms timer before opening it. The test steps then run inside the dialog's own message loop,
 * and any exception is carried back out once the dialog closes. Results are checked in the
 * PropsProvider the dialog saves to, in the download it drives, and in a second start that reads
 * the saved preferences back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Resources;
using AlnoZa.Utils;
using FreeAllDownload;
using Xunit;

public class OptionsTests
{
    /// <summary>
    /// Runs work on the options dialog once the program has it on screen (ShowModal blocks the
    /// caller), then opens it with open as the user does. A dialog still open after the time-out
    /// is cancelled, so a failing step can't hang the run.
    /// </summary>
    static void WithDialog(Main main, Action open, Action<OptionsForm> work)
    {
        // Stays false unless work ran on a visible dialog, so the closing assertion reports a
        // dialog that never appeared instead of passing silently.
        bool done = false;
        // An exception thrown inside the Tick handler would surface in the message loop rather
        // than in the test, so it is stored here and rethrown after open returns.
        Exception failure = null;
        var timer = new Timer { Interval = 100 };
        int ticks = 0;
        timer.Tick += (sender, e) =>
        {
            OptionsForm form = AppFixture.Get<OptionsForm>(main, "optionsForm");
            bool shown = form != null && form.Visible;
            // The timer polls every 100 ms and gives up after 100 ticks, about 10 seconds; the
            // count only rises while the dialog is not yet visible.
            if (!shown && ++ticks < 100)
                return;
            // Disposing on the first decisive tick means work runs at most once, even though work
            // may itself pump messages and let further ticks through.
            timer.Dispose();
            try
            {
                if (shown)
                    work(form);
                done = shown;
            }
            catch (Exception ex)
            {
                failure = ex;
            }
            finally
            {
                // If work left the dialog open, for example after a failed assertion or a
                // check-only step, pressing Cancel ends the modal loop so open can return.
                if (form != null && form.Visible && form.DialogResult == DialogResult.None)
                    AppFixture.Get<Button>(form, "cancelButton").PerformClick();
            }
        };
        timer.Start();
        // Returns only after the dialog has closed, because the click shows it modally.
        open();
        if (failure != null)
            throw failure;
        Assert.True(done, "the options dialog did not open");
    }

    static T Control<T>(OptionsForm form, string name)
    {
        return AppFixture.Get<T>(form, name);
    }

    [Fact]
    public void OkSavesTheFolderAndFileNameThatTheDownloadAndTheNextStartUse()
    {
        Main main = AppFixture.StartMain(AppFixture.NewFolder());
        string folder = AppFixture.NewFolder();
        try
        {
            WithDialog(main, AppFixture.Get<ToolStripMenuItem>(main, "openOptionsMenuItem").PerformClick, form =>
            {
                Control<TextBox>(form, "folderTextBox").Text = folder;
                Control<TextBox>(form, "prefixTextBox").Text = "pre";
                // Index 3 is the separator that the later assertion expects GetSeparatorChar to
                // turn into "-".
                Control<ComboBox>(form, "separatorCombo").SelectedIndex = 3;
                // "Start downloading automatically".
                Control<CheckBox>(form, "autoDownloadCheck").Checked = true;
                // The author part, ticked and moved to the top of the list, comes before the title.
                Control<TabControl>(form, "mainTabControl").SelectedTab = Control<TabPage>(form, "fileNamePage");
                ListView parts = Control<ListView>(form, "itemsListView");
                ListViewItem author = parts.Items.Cast<ListViewItem>().First(i => (OptionsForm.NamePart)i.Tag == OptionsForm.NamePart.Author);
                author.Checked = true;
                author.Selected = true;
                // Pressing move up once per list item carries the selected author row to the top
                // from any starting position.
                for (int i = 0; i < parts.Items.Count; i++)
                    Control<IconButton>(form, "moveUpButton").PerformClick();
                Control<Button>(form, "okButton").PerformClick();
            });
            // What the name builder reads (the built name itself is hidden behind a StringTable format).
            PropsProvider provider = main.GetProvider();
            // The saved order must begin with the author part's numeric value followed by the
            // table string, proving the moved row was stored first.
            Assert.StartsWith((int)OptionsForm.NamePart.Author + StringTable.StringTable.GetString(50226), provider.getString(Main.PreferenceKeys.NameFormatOrder.ToString()));
            Assert.True(provider.getBool(Main.PreferenceKeys.IncludeAuthorName.ToString()));
            Assert.Equal("-", OptionsForm.GetSeparatorChar(provider.getInt(Defs.PN.SeparatorIndex.ToString())));

            // The add button takes its URL from the clipboard, so the local site's video address
            // is placed there first.
            Clipboard.SetText(AppFixture.SiteUrl("/video/v1"));
            AppFixture.Get<Button>(main, "addButton").PerformClick();
            Dl2View view = AppFixture.Get<Dl2View>(main, "downloadView");
            // Pump keeps the message loop running until some item completes or the limit passes;
            // the file must then land in the folder chosen in the dialog.
            Assert.True(AppFixture.Pump(() => view.Items.Cast<DliItem>().Any(i => i.State == DliItem.ItemState.Completed), 60));
            Assert.NotEmpty(Directory.GetFiles(folder));
        }
        finally { main.Close(); }

        // A fresh start must show the prefix typed earlier, so the value survived closing the
        // program.
        Main next = AppFixture.StartMain(AppFixture.NewFolder(), true);
        try
        {
            WithDialog(next, AppFixture.Get<ToolStripMenuItem>(next, "openOptionsMenuItem").PerformClick,
                form => Assert.Equal("pre", Control<TextBox>(form, "prefixTextBox").Text));
        }
        finally { next.Close(); }
    }

    [Fact]
    public void CancelKeepsTheSavedFolder()
    {
        string folder = AppFixture.NewFolder();
        Main main = AppFixture.StartMain(folder);
        try
        {
            WithDialog(main, AppFixture.Get<IconButton>(main, "SettingsIconButton").PerformClick, form =>
            {
                // The dialog opens filled with the saved folder the program started with.
                Assert.Equal(folder, Control<TextBox>(form, "folderTextBox").Text);
                Control<TextBox>(form, "folderTextBox").Text = AppFixture.NewFolder();
                // okButton is the dialog's Cancel button (saveButton is its OK).
                Control<Button>(form, "cancelButton").PerformClick();
            });
            // After Cancel, the stored OutputFolder is still the starting folder, not the one
            // typed in.
            Assert.Equal(folder, main.GetProvider().getString(Defs.PN.OutputFolder.ToString()));
        }
        finally { main.Close(); }
    }

    [Fact]
    public void ProxyPortIsANumber()
    {
        Main main = AppFixture.StartMain(AppFixture.NewFolder());
        try
        {
            WithDialog(main, AppFixture.Get<IconButton>(main, "SettingsIconButton").PerformClick, form =>
            {
                TextBox port = Control<TextBox>(form, "proxyPortTextBox");
                port.Text = "abc";
                // ValidateChildren runs the controls' validators: non-numeric text must fail and a
                // plain port number must pass.
                Assert.False(form.ValidateChildren());
                port.Text = "8080";
                Assert.True(form.ValidateChildren());
            });
        }
        finally { main.Close(); }
    }

    [Fact]
    public void ActivationIsRefusedAndTheProgramStaysUnactivated()
    {
        Main main = AppFixture.StartMain(AppFixture.NewFolder());
        var boxes = new List<string>();
        // The answers come in message boxes, each with a modal loop of its own: a timer closes them.
        var closer = new Timer { Interval = 100 };
        closer.Tick += (sender, e) =>
        {
            // ToList copies the matching forms before any is closed, because closing a box changes
            // Application.OpenForms while it is being enumerated.
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.GetType().Name.Contains("MessageBox")).ToList())
            {
                // Mono's message box keeps its text in msgbox_text.
                object text = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                // Each record holds owner type, caption and message, so the final assertion checks
                // that exactly one box came, owned by the options dialog, with the expected
                // caption and text.
                boxes.Add((box.Owner != null ? box.Owner.GetType().Name : "") + ": " + box.Text + ": " + text);
                box.Close();
            }
        };
        closer.Start();
        try
        {
            // The premium link opens the dialog on the page with the key field.
            WithDialog(main, () => AppFixture.Call(main, "OnPremiumLinkClicked", main, EventArgs.Empty), form =>
            {
                Control<TextBox>(form, "activationKeyTextBox").Text = "AAAA-BBBB-CCCC-DDDD";
                Button activate = Control<Button>(form, "activateButton");
                activate.PerformClick();
                // Pumping until the button is enabled again gives the answer's message box time to
                // appear and be closed before WithDialog cancels the dialog.
                AppFixture.Pump(() => activate.Enabled, 20);
            });
            Assert.Equal(new[] { "OptionsForm: " + CommonData.PremiumMembership + ": " + CommonData.WrongActivationKey }, boxes);
            // The private flag, read by name, must still be false after the refusal.
            Assert.False(AppFixture.Get<bool>(main, "m_bActivated"));
        }
        finally
        {
            // The closer is disposed whether or not the assertions passed.
            closer.Dispose();
            main.Close();
        }
    }
}
