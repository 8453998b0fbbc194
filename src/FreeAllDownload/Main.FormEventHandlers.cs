/*
 * Wires the main window's lifecycle and layout events and the per-row actions of the download
 * list. On first show, it activates the list, reads the command line, may prompt for an account,
 * checks browser cookies, shows the prerequisite form, and then processes any URL passed on the
 * command line. Resize and maximize handlers size the download view around the status label and an
 * optional web banner, then re-centre the startup controls. HandleRowAction maps each row button
 * or click type to an existing download operation: retry, start, pause, clear, open, play,
 * reformat or cancel playlist parsing.
 */
namespace FreeAllDownload
{
    using AlnoZa;
    using AlnoZa.AppFx;
    using AlnoZa.AppFxApi;
    using AlnoZa.Controls;
    using AlnoZa.DialogForms;
    using AlnoZa.dlhpr_extern;
    using AlnoZa.Utils;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using VideoDownloader;

    public partial class Main : DvsMain
    {
        /// <summary>
        /// Order matters here. InitializeFromCommandLine runs before the final check because that
        /// check reads m_sUrlFromTheCommandLine. The URL is processed only after the account prompt
        /// and the prerequisite form, so downloads start after those dialogs.
        /// </summary>
        private void HandleFormShown(object sender, EventArgs args)
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("try find comand line wrapper");
            }
            this.downloadView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
            this.appExtender.DoAction(Defs.ACT.OnShown, this, null, null, null);
            this.InitializeFromCommandLine();
            // The account prompt appears only on the first run after installation, and only when
            // the NeedAccount preference is true. It then opens the options at the Accounts tab
            // and applies the resulting settings.
            if (this.m_bRunningFirstTimeAfterInstallation && this.GetProvider().getBool(PreferenceKeys.NeedAccount.ToString()))
            {
                MessageBox.Show(this.GetNeedAccountMessage(), m_language.getCurrentTranslation("m_formTitleAppName"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Accounts);
                this.ApplySettings(this, null);
            }
            this.WarnIfCookiesDisabled();
            this.ShowPrerequisiteForm();
            if (!string.IsNullOrEmpty(this.m_sUrlFromTheCommandLine))
            {
                this.ProcessUrls(this.m_sUrlFromTheCommandLine, true, false, true, false, false);
            }
        }

        /// <summary>
        /// Only Firefox, Chrome and IEBrowser are checked. For any other selected browser,
        /// cookiesDisabled stays false and nothing is logged. The check never blocks startup; it
        /// only writes a warning that names the browser.
        /// </summary>
        private void WarnIfCookiesDisabled()
        {
            string message = "CookiesEnabled: ";
            bool cookiesDisabled = false;
            if (selectedBrowser == BrowserType.Firefox)
            {
                cookiesDisabled = !FirefoxBrowser.CookiesEnabled;
            }
            else if (selectedBrowser == BrowserType.Chrome)
            {
                cookiesDisabled = !ChromeBrowser.CookiesEnabled;
            }
            else if (selectedBrowser == BrowserType.IEBrowser)
            {
                cookiesDisabled = !IEBrowser.CookiesEnabled;
            }
            if (cookiesDisabled)
            {
                Log.Warning(message + selectedBrowser);
            }
        }

        /// <summary>
        /// Centres both controls vertically in the download view. linksPanel adds downloadView.Top,
        /// so its position is measured in the form's coordinates, while startupControl's position
        /// is not. For example, a view height of 400 and a control height of 100 give Top 150, plus
        /// the header height when the header is shown and the progress bar is hidden.
        /// </summary>
        private void LayoutStartupControls()
        {
            this.linksPanel.Top = this.downloadView.Top + ((this.downloadView.Height - this.linksPanel.Height) / 2);
            this.startupControl.Top = (this.downloadView.Height - this.startupControl.Height) / 2;
            this.startupControl.Left = (this.downloadView.Width - this.startupControl.Width) / 2;
            if (this.headerPanel.Visible && !this.progressBar.Visible)
            {
                this.startupControl.Top = this.startupControl.Top + this.headerPanel.Height;
            }
            // The startup control is passed its absolute screen origin, the form location plus the
            // view offset, so its global controls can be placed after every layout change.
            this.startupControl.UpdateGlobalControlsLocation(this.Location.X + this.downloadView.Left, this.Location.Y + this.downloadView.Top);
        }

        private void HandleMainResize(object sender, EventArgs args)
        {
            if (this.WindowState != FormWindowState.Minimized)
            {
                // The download view fills the space down to statusLabel4. For example, with
                // statusLabel4.Top at 500 and downloadView.Top at 50, the height is 450. A visible
                // 60-pixel banner is then docked above the label, which cuts the view to 390.
                this.downloadView.Height = this.statusLabel4.Top - this.downloadView.Top;
                if (this.webBanner != null && this.webBanner.Visible)
                {
                    this.webBanner.Location = new System.Drawing.Point(0, this.statusLabel4.Top - this.webBanner.Height);
                    this.downloadView.Height -= this.webBanner.Height;
                    this.linksPanel.Top = this.linksPanel.Top - (this.webBanner.Height / 2);
                    this.startupControl.Top = this.startupControl.Top - (this.webBanner.Height / 2);
                }
            }
            // Runs even while minimized, so the startup controls are re-laid out against whatever
            // sizes the view currently has.
            this.LayoutStartupControls();
        }

        private void HandleMainActivated(object sender, EventArgs args)
        {
            this.downloadView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
            // Activating the window consumes a pending activation flag, so it is cleared at most
            // once per pending request.
            if (activationPending)
            {
                activationPending = false;
            }
        }

        private void HandleMaximizedLayout(object sender, EventArgs args)
        {
            if (this.WindowState != FormWindowState.Minimized)
            {
                // Math.DivRem returns the quotient and writes the remainder into
                // MaximizedModeLeft. This records the form's Left modulo the primary screen width.
                // For example, Left 2000 on a 1920-wide screen gives 80.
                Math.DivRem(this.Left, Screens.GetCurerntScreenResolution(Screen.PrimaryScreen).Width, out MaximizedModeLeft);
            }
            this.startupControl.UpdateGlobalControlsLocation(this.Location.X + this.downloadView.Left, this.Location.Y + this.downloadView.Top);
        }

        private void HandleRowAction(object sender, Dl2View.RowActionEventArgs e)
        {
            if (Log.IsTraceEnabled)
            {
                Log.Trace("[Dl2View_ProcessCommand] cmd: " + e.ActionType.ToString());
            }
            switch (e.ActionType)
            {
                case ListItemActionType.Click:
                case ListItemActionType.MouseRightButtonClicked:
                case ListItemActionType.ComboIndexChanged:
                case ListItemActionType.SelectedStateChanged:
                case ListItemActionType.CheckClicked:
                    break;

                // The checks are applied in priority order. A failed row shows error handling, a
                // multi-item that is not still opening reloads from its playlist, and a completed
                // row opens its output. Any other state does nothing.
                case ListItemActionType.DoubleClick:
                    if (e.Item.State == DliItem.ItemState.Failed)
                    {
                        this.HandleDownloadError(e.Item);
                    }
                    else if (e.Item.IsMultiItem && e.Item.State != DliItem.ItemState.Opening)
                    {
                        this.UpdateItemFromPlaylist(e.Item);
                    }
                    else if (e.Item.State == DliItem.ItemState.Completed)
                    {
                        this.OnOpenOutputClicked(sender, null);
                    }
                    break;

                case ListItemActionType.DoubleClickCtrl:
                    {
                        string url = e.Item.Url;
                        // OpenUrlInBrowser reports failure with a nonzero result, which is logged
                        // along with the URL. An empty URL skips the attempt entirely.
                        if (!string.IsNullOrEmpty(url) && NetUtils.OpenUrlInBrowser(url) != 0)
                        {
                            Log.Error("[Open Url] Url for item is useless: " + url + " via item.Url");
                        }
                        break;
                    }

                case ListItemActionType.TitleChanged:
                    // Renaming a multi-item re-applies the current output folder to it, so its
                    // path follows the new title.
                    if (e.Item.IsMultiItem)
                    {
                        this.ApplyOutputFolder(e.Item, this.getOutputFolder());
                    }
                    break;

                case ListItemActionType.RemoveButtonClicked:
                    if (e.Item != null)
                    {
                        // After the removal, the command state and status bar are refreshed so
                        // that the buttons and counts match the shorter list.
                        this.RemoveItem(e.Item, false);
                        this.UpdateCommandState();
                        this.UpdateStatusBar();
                    }
                    break;

                case ListItemActionType.StartButtonClicked:
                    // A failed row's Retry queues it again as Retry failed does.
                    if (e.Item.State == DliItem.ItemState.Failed)
                    {
                        this.RetryFailedDownloads(false, e.Item);
                        break;
                    }
                    // For the FreeYouTubeToDVDConverter program with the action button hidden, the
                    // row's start click re-runs OnMainFormLoad2 instead of starting the download.
                    if (Programs.GetProgramID(Id) != Programs.ID.FreeYouTubeToDVDConverter || this.actionButton.Visible)
                    {
                        this.getBannerParamsAndShowBannerInThread(100);
                        this.StartDownloads(e.Item);
                    }
                    else
                    {
                        this.OnMainFormLoad2(sender, null);
                    }
                    break;

                // A pause click calls PauseItems and a stop click calls
                // ClearAllDownloads for the row's item.
                case ListItemActionType.PauseButtonClicked:
                    this.PauseItems(e.Item);
                    break;

                case ListItemActionType.StopButtonClicked:
                    this.ClearAllDownloads(e.Item);
                    break;

                case ListItemActionType.FormatButtonClicked:
                    {
                        if (e.Item.IsMultiItem)
                        {
                            this.UpdateItemFromPlaylist(e.Item);
                            break;
                        }
                        DliItemInfo itemInfo;
                        // allUnknown starts from the first stream's format and is ANDed over every
                        // stream, so it stays true only when all formats are unknown. The row is
                        // refreshed only when there are at least two streams and at least one has
                        // a known format. Missing info, a single stream or all-unknown formats
                        // fall through to re-activating the view.
                        if (DownloadHelpers.TryGetItemInfo(e.Item, out itemInfo) && itemInfo.StreamDefs != null && itemInfo.StreamDefs.Count > 1)
                        {
                            bool allUnknown = itemInfo.StreamDefs[0].VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN;
                            foreach (VssHelpers.StreamDef streamDef in itemInfo.StreamDefs)
                            {
                                allUnknown &= streamDef.VideoFormat == WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN;
                            }
                            if (!allUnknown)
                            {
                                this.RefreshItemRow(e.Item);
                                break;
                            }
                        }
                        this.downloadView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
                        break;
                    }

                case ListItemActionType.LearnMoreButtonClicked:
                    this.HandleDownloadError(e.Item);
                    break;

                case ListItemActionType.OutputFolderButtonClicked:
                    this.OpenOutputFolder();
                    break;

                case ListItemActionType.PlayButtonClicked:
                    if (!e.Item.IsMultiItem)
                    {
                        // The converted file is preferred. If it does not exist, the downloaded
                        // file is used, and it is opened with the shell's default application.
                        // When neither file exists, the click does nothing.
                        DliItemInfo info = e.Item.UserData as DliItemInfo;
                        string argument = info.OutputFileNameAfterConversion;
                        if (!File.Exists(argument))
                        {
                            argument = info.OutputFileNameAfterDownloading;
                        }
                        if (File.Exists(argument))
                            Process.Start(argument);
                    }
                    break;

                case ListItemActionType.CancelOpeningClick:
                    {
                        // Parsing is stopped only if the user answers Yes. Any other answer leaves
                        // the item opening.
                        DialogResult result = MessageBoxEx.Show(this, m_language.getCurrentTranslation("m_labelCancelOperation"), m_language.getCurrentTranslation("m_formTitleAppName"), MessageBoxButtons.YesNo);
                        if (result == DialogResult.Yes)
                        {
                            this.StopPlaylistParser(e.Item);
                        }
                        break;
                    }

                default:
                    break;
            }
        }

        /// <summary>
        /// Acts only on playlist items while a parser exists, and calls Stop on the shared parser
        /// rather than on a per-item one. Any exception thrown by Stop is caught and discarded, so
        /// the cancel click never propagates an error to the UI.
        /// </summary>
        private void StopPlaylistParser(DliItem item)
        {
            if (item.Kind == DliItem.ItemKind.Playlist && this.playlistParser != null)
            {
                try
                {
                    this.playlistParser.Stop();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
