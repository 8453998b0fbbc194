/*
 * Handles the end of a download batch, the failure of a single item, and the modal wait form shown
 * while other actions run. OnAllItemsFinished moves to the UI thread, starts queued conversions,
 * and runs the after-batch steps only while hasPendingItems is set, then clears that flag.
 * HandleItemError may turn cookies on and send the item's URL back through ProcessUrls, returning
 * early so the item is not marked Failed. ShowWaitForm and FinishWaitForSomeActions work as a
 * pair: the second closes the form and, after a proxy change, resubmits every failed item's URL.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

using AlnoZa.DialogForms;
using AlnoZa.Utils;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using System.Media;
using AlnoZa;
using System.Security.Permissions;
using AlnoZa.Controls;
using System.IO;
using System.Drawing;
using TagAdapter;
using AlnoZa.VideoUtils;
using VideoDownloader;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        private void OnAllItemsFinished()
        {
            // Called from worker threads as well, so it re-enters itself on the UI thread through
            // Invoke, and the return stops the body from running a second time on the calling
            // thread.
            if (InvokeRequired)
            {
                Invoke(new VoidDelegate(OnAllItemsFinished));
                return;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug(LConsts._6462);
            }

            Log.Debug(LConsts._6500 + iTunesHelper.IsITtunesInstalled.ToString());
            Log.Debug(LConsts._6542 + GetProvider().getBool(Defs.PN.CreateITunesPlaylist.ToString()));

            // This check comes before the AllItemsFinished gate, so queued conversions can start
            // once downloading is done even when the method returns early below.
            if (GetDownloadHelper().IsFinished &&
                CanStartConversion() &&
                GetProvider().getBool(PreferenceKeys.ConversionAfterDownload.ToString()) &&
                GetConverter().isQueuedTasks())
            {
                GetConverter().start();
            }

            if (!AllItemsFinished())
            {
                return;
            }

            if (iTunesHelper.IsITtunesInstalled &&
                GetProvider().getBool(Defs.PN.CreateITunesPlaylist.ToString()))
            {
                PromptItunesCompatibility();
                // The list is rebuilt from scratch on each pass and takes Cancelled and Failed
                // items as well as Completed ones.
                completedItems.Clear();

                foreach (DliItem dliItem in downloadView.Items)
                {
                    if (dliItem.State == DliItem.ItemState.Completed ||
                        dliItem.State == DliItem.ItemState.Cancelled ||
                        dliItem.State == DliItem.ItemState.Failed)
                    {
                        completedItems.Add(dliItem);
                    }
                }
            }

            // The sound, playlist, extender action, sleep reactivation and shutdown warning run
            // only while this flag is set; it is cleared below, so a repeated call with no new
            // work skips them.
            if (hasPendingItems)
            {
                PlayFinishSound(Functions.FinishSound.Success);

                if (GetProvider().getBool(PreferenceKeys.NonVisualAccessSupport.ToString()))
                {
                    ShowDownloadCompleteForm();
                }

                if (GetProvider().getBool(Defs.PN.CreateM3UPlaylist.ToString()))
                {
                    BuildPlaylist();
                }

                appExtender.DoAction(Defs.ACT.OnAllItemsComplete, this,
                    GetCompletedOutputFiles(), SelectedPreset(), null);

                string strOutputFolder = appExtender.Get(Defs.PN.OutputFolder) as string;

                // When the extender supplies an existing folder, it overwrites the folder and both
                // output file name fields of each item with that same folder path.
                if (!string.IsNullOrEmpty(strOutputFolder) && Directory.Exists(strOutputFolder))
                {
                    // Every item's UserData is cast with "as"; items without a DliItemInfo are
                    // skipped.
                    foreach (DliItem dliItem in downloadView.Items)
                    {
                        DliItemInfo dliItemInfo = dliItem.UserData as DliItemInfo;
                        if (dliItemInfo == null)
                        {
                            continue;
                        }
                        dliItemInfo.OutputFolder = strOutputFolder;
                        dliItemInfo.OutputFileNameAfterConversion = strOutputFolder;
                        dliItemInfo.OutputFileNameAfterDownloading = strOutputFolder;
                    }
                }

                int iSleepState = SysUtils.ActivateSystemSleep();

                Log.Debug(LConsts._6622 + iSleepState);

                ShowShutdownWarning();
                ResetProgress();
            }

            hasPendingItems = false;

            bool bHasCompleted = false;

            // The banner is shown if at least one item ended Completed; Cancelled or Failed items
            // alone do not trigger it.
            foreach (DliItem dliItem in downloadView.Items)
            {
                if (dliItem.State == DliItem.ItemState.Completed)
                {
                    bHasCompleted = true;
                }
            }

            if (bHasCompleted)
            {
                getBannerParamsAndShowBannerInThread(100);
            }

            if (GetProvider().getBool(PreferenceKeys.AutoRedownloadFailedVideos.ToString()))
            {
                // The post-decrement gives three automatic retries: with retryCount at 3 the test
                // passes at 3, 2 and 1, then fails at 0 (leaving -1), and the else branch resets
                // the count to 3.
                if (retryCount-- > 0)
                {
                    RetryFailedDownloads(true);
                }
                else
                {
                    retryCount = 3;
                }
            }

            // When the command-line helper asks for it, the application closes after the batch
            // steps above have run.
            if (CommandLineHelper.Exit)
            {
                Application.Exit();
            }
        }

        private void ShowDownloadCompleteForm()
        {
            DownloadCompleteForm dcf =
                new DownloadCompleteForm(this);
            dcf.ShowModal(getOutputFolder());
        }

        private void HandleItemError(ulong lUrlId, DliItem dliItem)
        {
            DliItemInfo dliItemInfo;

            // All handling that reads the item's info happens here; if no info is found, the item
            // is only stamped and marked Failed.
            if (DownloadHelpers.TryGetItemInfo(dliItem, out dliItemInfo))
            {
                dliItemInfo.InfoDetectedSuccessfully = false;

                // The cookie setting is read from the registry with a default of 1, so a missing
                // value counts as cookies on.
                bool bUseCookies = Regedit.ReadInt(false, Programs.GetRegKey(Programs.ID.FreeStudio),
                    Defs.CommonPN.UseCookies.ToString(), 1) != 0;

                // For age-restricted or login-only content without cookies, the user is asked; on
                // Yes, cookies are enabled, the URL is queued again after a 1.5 s pause and the
                // old item is removed before returning.
                if (dliItemInfo.LastError == VssErrCodes.AgeRestrictedContent || dliItemInfo.LastError == VssErrCodes.MustBeLoggedInToGetVideo)
                {
                    if (!bUseCookies)
                    {
                        DialogResult dr = MessageBox.Show(this,
                            string.Format(tr("Str_3007_UrlDontWork"), LConsts._6686, LConsts._6694),
                            tr("Str_3007_Title"),
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Information);

                        if (dr == DialogResult.Yes)
                        {
                            SetUseCookies(true);
                            Thread.Sleep(1500);
                            ProcessUrls(dliItem.Url, true, false, false, false, false);
                            RemoveItemById(lUrlId);
                            return;
                        }
                    }
                }
                else if (dliItemInfo.LastError == VssErrCodes.EnterVerificationCode)
                {
                    // A verification-code error with cookies off turns cookies on and requeues the
                    // URL without asking the user.
                    if (!bUseCookies)
                    {
                        SetUseCookies(true);
                        Thread.Sleep(1500);
                        ProcessUrls(dliItem.Url, true, false, false, false, false);
                        RemoveItemById(lUrlId);
                        return;
                    }

                    // The CaptchaDlgIsShown flag limits this prompt to once per item, even if the
                    // error repeats.
                    if (!dliItem.CaptchaDlgIsShown)
                    {
                        dliItem.CaptchaDlgIsShown = true;

                        if (PromptForUpdate())
                        {
                            // The URL travels to the timer through its Tag before the item is
                            // removed and the wait form is shown.
                            addTimer.Tag = dliItem.Url;
                            addTimer.Start();
                            RemoveItemById(lUrlId);
                            ShowWaitForm();
                        }
                    }
                }
                else if (dliItemInfo.LastError == 103007)
                {
                    HandleProxyError(103007, dliItem.Url);
                }

                string strErr = DownloadHelpers.GetErrorMessage(dliItemInfo.LastError);

                if (string.IsNullOrEmpty(strErr))
                {
                    strErr = GetUnknownErrorText();
                }

                // A matching multi-item is removed and its URL processed again, but control falls
                // through, so the removed item still gets an error message and the Failed state.
                if (dliItem.IsMultiItem &&
                    dliItem.Url.Contains(LConsts._6700) &&
                    dliItemInfo.UrlType != UrlType.Captcha)
                {
                    if (!bUseCookies)
                    {
                        SetUseCookies(true);
                        Thread.Sleep(1500);
                    }

                    string strUrl = dliItem.Url;
                    RemoveItem(dliItem, false);
                    ProcessUrls(strUrl, false, true, false, false, false);
                }

                dliItemInfo.LastErrorMessage = strErr;
            }

            StampDownloadDate(dliItem);

            // This null check keeps fillInfoCaptchaNeeded from being called without an info
            // object.
            if (dliItemInfo != null)
            {
                fillInfoCaptchaNeeded(dliItem, dliItemInfo.LastError, GetUnknownErrorText());
            }

            // Failed is set last, on every path except the early returns that requeue the URL.
            dliItem.State = DliItem.ItemState.Failed;
        }

        protected override void StartWaitForSomeActions()
        {
            ShowWaitForm();
        }

        private void ShowWaitForm()
        {
            Log.Debug(LConsts._6718);

            // One form is created lazily and reused; a form that is already visible is not shown
            // again.
            if (progressForm == null)
            {
                progressForm = new PleaseWaitForm(this);
            }

            if (progressForm.Visible)
            {
                return;
            }

            linksPanel.Visible = false;
            startupControl.Visible = false;

            // Centres the form vertically over downloadView in screen coordinates. Height minus
            // ClientRectangle.Height adds the non-client height: for a 600 px window with a 570 px
            // client area, that adds 30.
            int top = Top + downloadView.Top + (Height - ClientRectangle.Height) +
                (downloadView.Height - progressForm.Height) / 2;
            int left = Left + (downloadView.Width - progressForm.Width) / 2;
            progressForm.ShowModal(30000, new Point(left, top));
        }

        protected override void FinishWaitForSomeActions()
        {
            if (progressForm != null)
            {
                progressForm.CloseForm();
            }

            IList<string> listCmdLineUrls = new List<string>();
            IList<DliItem> listCmdLine = new List<DliItem>();

            // Failed items are collected first and removed as a group, so downloadView.Items is
            // never changed while it is being enumerated; their URLs are then processed again.
            if (m_bProxyIsChanged)
            {
                foreach (DliItem dliItem in downloadView.Items)
                {
                    if (dliItem.State == DliItem.ItemState.Failed)
                    {
                        listCmdLineUrls.Add(dliItem.Url);
                        listCmdLine.Add(dliItem);
                    }
                }

                RemoveItemsFromView(listCmdLine);

                foreach (string url in listCmdLineUrls)
                {
                    ProcessUrls(url, false, false, true, false, false);
                }

                m_bProxyIsChanged = false;
            }

            // The proxy is applied to all items whether or not anything was resubmitted.
            setProxyForAll();
        }
    }
}
