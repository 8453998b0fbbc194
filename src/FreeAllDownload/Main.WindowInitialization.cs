/*
 * Sets up the main download window after its designer controls exist and keeps its menus and
 * preset list filled. InitializeWindow runs the setup in a fixed order: it sizes the window,
 * creates a hidden startup panel and joins the clipboard viewer chain, then fills images, menus
 * and localized text before layout. OnStartupControlClosed hides that panel again and restores the
 * links. The program menu items store an executable path in Tag, and the click handler launches
 * that path. LoadPresetList rebuilds the preset combo box and keeps the current selection, or
 * falls back to a stored one.
 */
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Reloads the maximized width from the theme, then switches to Minimized and back to the
        /// saved state. The form passes through two state changes but ends in the state it started
        /// in; the value parameter is not read.
        /// </summary>
        private void ApplyWindowState(bool value)
        {
            MaximizedModeMaxWidth = (int)ThemeManager.Get(1);
            FormWindowState state = WindowState;
            WindowState = FormWindowState.Minimized;
            WindowState = state;
        }

        private void InitializeWindow()
        {
            if (DvsMain.Log.IsDebugEnabled)
                DvsMain.Log.Debug(StringTable.Get(1984));

            MaximizedModeMaxWidth = (int)ThemeManager.Get(1);
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
            // Integer division centres the form on the primary screen's working area, e.g. a
            // 1920-pixel width and an 800-pixel form give 960 - 400 = 560.
            MaximizedModeLeft = workingArea.Width / 2 - Width / 2;
            DefaultHeight = Height;

            // The startup panel starts hidden inside downloadView, and OnStartupControlClosed
            // hides it again when it raises onClose.
            startupControl = new StartupControl(StartupControl.ViewMode.OnlyPremium);
            startupControl.Parent = downloadView;
            startupControl.onClose += new VoidDelegate(OnStartupControlClosed);
            startupControl.Visible = false;
            LayoutStartupControls();

            Text = controller.PropMan[DvsMain.App_Title_PN];
            FooterLinkLabel.TabStop = false;
            TopLinkLabel.TabStop = false;
            statusLabel.TabStop = false;

            downloadView.SetLogger(Logger.GetLogger(typeof(Dl2View).FullName));
            // The Win32 call returns the handle of the next viewer in the clipboard chain, and
            // this handle is kept in nextClipboardViewer.
            nextClipboardViewer = WinApi.SetClipboardViewer(Handle);

            RemoveIconButton.ImageNorm = (Image)ResPool.GetResource(StringTable.Get(2010));
            SettingsIconButton.ImageNorm = (Image)ResPool.GetResource(StringTable.Get(2030));
            AddIconButton.ImageNorm = (Image)ResPool.GetResource(StringTable.Get(2046));
            downloadButton.ImageNorm = (Image)ResPool.GetResource(StringTable.Get(2064));
            iconPictureBox.Image = (Image)ResPool.GetResource(StringTable.Get(2086));

            // Only these three program IDs lose the popular menu; every other program keeps it.
            if (legacyDvsProgId == Programs.ID.FreeDailymotionDownload
                || legacyDvsProgId == Programs.ID.FreeNicoVideoDownload
                || legacyDvsProgId == Programs.ID.FreeInstagramDownload)
            {
                mainMenuStrip.Items.Remove(popularMenu);
            }

            // The menus are built before the localized texts and layout are applied, and the
            // preset combo is enabled last.
            RebuildPresetMenu();
            BuildMoreProgramsMenu();
            ApplyLocalizedTexts();
            LayoutControls();
            SetPresetComboEnabled(true);

            if (DvsMain.Log.IsDebugEnabled)
                DvsMain.Log.Debug(StringTable.Get(2100));
        }

        /// <summary>
        /// Swaps the startup panel for the links panel, refreshes the links and lays the panel area
        /// out again.
        /// </summary>
        private void OnStartupControlClosed()
        {
            startupControl.Visible = false;
            linksPanel.Visible = true;
            UpdateProgramLinks();
            LayoutStartupControls();
        }

        /// <summary>
        /// Each of the 28 text items gets a resource looked up by a string-table key; a resource
        /// that is not a string makes the cast throw.
        /// </summary>
        private void ApplyLocalizedTexts()
        {
            textItem1.Text = (string)ResPool.GetResource(StringTable.Get(2126));
            textItem2.Text = (string)ResPool.GetResource(StringTable.Get(2150));
            textItem3.Text = (string)ResPool.GetResource(StringTable.Get(2180));
            textItem4.Text = (string)ResPool.GetResource(StringTable.Get(2212));
            textItem5.Text = (string)ResPool.GetResource(StringTable.Get(2244));
            textItem6.Text = (string)ResPool.GetResource(StringTable.Get(2272));
            textItem7.Text = (string)ResPool.GetResource(StringTable.Get(2304));
            textItem8.Text = (string)ResPool.GetResource(StringTable.Get(2342));
            textItem9.Text = (string)ResPool.GetResource(StringTable.Get(2382));
            textItem10.Text = (string)ResPool.GetResource(StringTable.Get(2406));
            textItem11.Text = (string)ResPool.GetResource(StringTable.Get(2450));
            textItem12.Text = (string)ResPool.GetResource(StringTable.Get(2476));
            textItem13.Text = (string)ResPool.GetResource(StringTable.Get(2504));
            textItem14.Text = (string)ResPool.GetResource(StringTable.Get(2546));
            textItem15.Text = (string)ResPool.GetResource(StringTable.Get(2586));
            textItem16.Text = (string)ResPool.GetResource(StringTable.Get(2630));
            textItem17.Text = (string)ResPool.GetResource(StringTable.Get(2672));
            textItem18.Text = (string)ResPool.GetResource(StringTable.Get(2706));
            textItem19.Text = (string)ResPool.GetResource(StringTable.Get(2730));
            textItem20.Text = (string)ResPool.GetResource(StringTable.Get(2772));
            textItem21.Text = (string)ResPool.GetResource(StringTable.Get(2812));
            textItem22.Text = (string)ResPool.GetResource(StringTable.Get(2848));
            textItem23.Text = (string)ResPool.GetResource(StringTable.Get(2872));
            textItem24.Text = (string)ResPool.GetResource(StringTable.Get(2898));
            textItem25.Text = (string)ResPool.GetResource(StringTable.Get(2934));
            textItem26.Text = (string)ResPool.GetResource(StringTable.Get(2974));
            textItem27.Text = (string)ResPool.GetResource(StringTable.Get(3010));
            textItem28.Text = (string)ResPool.GetResource(StringTable.Get(3050));
        }

        private void BuildMoreProgramsMenu()
        {
            // If the preferences lack this key, the method returns and the menu gets no program
            // entries.
            string key = string.Format(StringTable.Get(3100), PreferenceKeys.MoreYTPrograms.ToString());
            if (!propman.ContainsKey(key))
                return;

            string value = propman[key];
            // RemoveEmptyEntries drops the empty pieces left by doubled or trailing separators, so
            // no blank ID reaches the checks below.
            IList<string> programIds = value.Split(StringTable.Get(3110).ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            using (IEnumerator<string> enumerator = programIds.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    string programId = enumerator.Current;
                    // An entry is added only if its ID is a known program and its executable
                    // exists on disk.
                    if (Programs.GetProgramID(programId) == Programs.ID.Unknown)
                        continue;

                    if (!File.Exists(Programs.GetAppPath(programId)))
                        continue;

                    // IndexOf finds the first match, so the separator appears only when the list's
                    // first ID passes both checks. If that ID is skipped, no separator is added.
                    if (programIds.IndexOf(programId) == 0)
                        moreProgramsMenuItem.DropDownItems.Add(new ToolStripSeparator());

                    ToolStripMenuItem item = new ToolStripMenuItem(Programs.GetHumanName(programId));
                    // Tag keeps the executable path that OnProgramMenuItemClick later launches.
                    item.Tag = Programs.GetAppPath(programId);
                    item.Click += new EventHandler(OnProgramMenuItemClick);
                    moreProgramsMenuItem.DropDownItems.Add(item);
                }
            }
        }

        private void OnProgramMenuItemClick(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == null)
                return;

            // The file is checked again at click time, because it may have been removed since the
            // menu was built. A null Tag makes File.Exists return false, so nothing starts.
            if (File.Exists(item.Tag as string))
                Process.Start(item.Tag as string);
        }

        private void LoadPresetList()
        {
            // The selection is saved before Clear, which leaves the combo box with no selection.
            int index = presetComboBox.SelectedIndex;

            presetComboBox.Items.Clear();
            presetComboBox.Items.Add(new ComboBoxItem<Preset>(null, DefaultPresetName));
            // The presets of the profile follow "Default" (no conversion), so item i + 1 is preset i.
            foreach (Preset preset in presetCollection.Presets)
                presetComboBox.Items.Add(new ComboBoxItem<Preset>(preset, preset.Category + " - " + preset.Name));

            // With nothing selected, the stored LastPresetIndex is used. Its fallback is the
            // SelectedIndex after Clear, which is -1 and then becomes 0 below.
            if (index == -1)
                index = GetProvider().get<int>(Defs.PN.LastPresetIndex.ToString(), presetComboBox.SelectedIndex);

            // This clamps a stored index that no longer fits the list: one past the last preset
            // becomes 0 (Default), and so does -1.
            if (presetComboBox.Items.Count <= 0)
                index = -1;
            else if (index == -1 || index > presetComboBox.Items.Count - 1)
                index = 0;

            // If two presets give three items and the stored index is 2, the second preset is
            // selected.
            presetComboBox.SelectedIndex = index;
        }
    }
}
