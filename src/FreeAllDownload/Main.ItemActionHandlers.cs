/*
 * Partial class Main handlers for actions raised from the download list and the playlist form.
 * HandleDownloadError reads the failed item's error code and checks it against a fixed series of
 * cases; the first case that matches decides whether the user sees a dialog, a browser page, a
 * timer start or the options form. EnsurePlaylistForm creates the playlist form on first use and
 * subscribes its events back to handlers in this class. UpdateItemFromPlaylist disposes the form
 * and clears the field after every dialog, so the next call builds and wires a fresh one. Most of
 * the remaining handlers forward to shared helpers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.DialogForms;
using AlnoZa.Controls;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.Presets;
using AlnoZa.VideoUtils;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using VideoDownloader;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Checks run in a fixed order and each matching branch returns. The WinInet check compares
        /// with &gt;=, so every code at or above that base goes to proxy handling, and only lower
        /// codes reach the checks after it.
        /// </summary>
        private void HandleDownloadError(DliItem e)
        {
            uint errorCode = 1u;
            string errorMessage = "";
            bool isLiveStream = false;
            LinkedMessageBox customMsgBox = new LinkedMessageBox(this);
            DliItemInfo dliItemInfo;

            Log.Debug(string.Format(StringTable.StringTable.Get(16206), errorCode));

            if (DownloadHelpers.TryGetItemInfo(e, out dliItemInfo))
            {
                errorMessage = dliItemInfo.LastErrorMessage;
                errorCode = dliItemInfo.LastError;
                isLiveStream = (dliItemInfo.LastError == VssErrCodes.NotAvailableInYourCountry) || (dliItemInfo.LastError == VssErrCodes.AgeRestrictedContent);
            }

            if (errorCode == VssErrCodes.AdobePluginMissed)
            {
                string text = DownloadHelpers.GetErrorMessage(errorCode);
                // Any result other than OK, such as Cancel or closing the box, returns without
                // launching the process.
                if (MessageBox.Show(text, GetMessageCaption(), MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK)
                    return;

                try
                {
                    // A failed launch is only logged, and the method returns in either case.
                    Process.Start(StringTable.StringTable.Get(16226), DownloadHelpers.DefaultCaption);
                }
                catch (Exception ex)
                {
                    Log.Debug(StringTable.StringTable.Get(16254) + ex.Message);
                }
                return;
            }

            if (errorCode >= VssErrCodes.WinInetErrorCodeBase)
            {
                HandleProxyError(errorCode, e.Url);
                return;
            }

            if (errorCode == VssErrCodes.MustBeLoggedInToGetVideo)
            {
                ShowLinkedNotice();
                return;
            }

            if (errorCode == VssErrCodes.RtmpNotSupported)
            {
                // The Tag is set before Start, so the value is already in place by the time the
                // timer ticks.
                CloseTimer.Tag = 1;
                CloseTimer.Start();
                sendDvsAnalyticsEvent(new List<string> { StringTable.StringTable.Get(16302), StringTable.StringTable.Get(16320), StringTable.StringTable.Get(16332) });
                return;
            }

            string cultureName = Thread.CurrentThread.CurrentUICulture.Name;
            // These three culture names are replaced by one shared name before the localized
            // support URL is built.
            if (cultureName != null &&
                (cultureName == StringTable.StringTable.Get(16354) ||
                 cultureName == StringTable.StringTable.Get(16368) ||
                 cultureName == StringTable.StringTable.Get(16382)))
            {
                cultureName = StringTable.StringTable.Get(16396);
            }

            string productSupportPage = LocaleUtils.FormatDvsStringWithCultureName(DvsUrls.CompanyWwwRootUrlLangTemplate, cultureName, false, 0);
            // The suffix is appended only when it is missing, so the FAQ part joins cleanly
            // whether or not the template already ends with it.
            if (!productSupportPage.EndsWith(StringTable.StringTable.Get(16410)))
                productSupportPage += StringTable.StringTable.Get(16416);
            string faqUrl = productSupportPage + DvsUrls.FaqErrDldPart;

            // dliItemInfo is only assigned when TryGetItemInfo succeeds, so every branch works from
            // errorCode, which stays at its default of 1 on failure.
            if (errorCode == VssErrCodes.ProbablyMustBeLoggedInToGetRtmpVideo)
            {
                MessageBox.Show(this, StringTable.StringTable.Get(16422), GetMessageCaption(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (errorCode == VssErrCodes.AgeRestrictedContent)
            {
                if (MessageBox.Show(this, errorMessage, GetMessageCaption(), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) != DialogResult.Yes)
                    return;

                string url = e.Url;
                if (NetUtils.OpenUrlInBrowser(url) != 0)
                    Log.Error(StringTable.StringTable.Get(16560) + url + StringTable.StringTable.Get(16602));
                return;
            }

            if (errorCode == VssErrCodes.EnterVerificationCode)
            {
                // The method continues only when PromptForUpdate returns true. The item's URL then
                // rides on addTimer's Tag, the item leaves the view, and a wait form is shown.
                if (!PromptForUpdate())
                    return;

                addTimer.Tag = e.Url;
                addTimer.Start();
                RemoveItemsFromView(new List<DliItem> { e });
                ShowWaitForm();
                return;
            }

            string status = e.Status;
            // A null status is replaced with an empty string, so messageText below is built from a
            // non-null value whenever errorMessage is empty.
            if (status == null)
                status = "";

            // An empty status, or one equal to any of the three generic error texts, opens the FAQ
            // page directly instead of a dialog, unless isLiveStream is set.
            if (!isLiveStream &&
                (string.IsNullOrEmpty(status) ||
                 status == (string)GetDownloadingErrorMessage() ||
                 status == GetErrorStatus() ||
                 status == GetUnknownErrorText()))
            {
                NetUtils.OpenUrlInBrowser(faqUrl);
                return;
            }

            string hyperLinkText = GetFaqLinkText();
            // The item's own error message is preferred, and the row status is used only when that
            // message is empty.
            string messageText = string.IsNullOrEmpty(errorMessage) ? status : errorMessage;

            DialogResult dr;
            if (isLiveStream)
                dr = customMsgBox.Show(GetMessageCaption(), messageText, true);
            else
                dr = customMsgBox.Show(GetMessageCaption(), messageText, hyperLinkText, faqUrl);

            // Code 2005 always opens the Output tab, while 10003 does so only after the user
            // confirmed with OK in the box above.
            if ((errorCode == 2005u) || (errorCode == 10003u && dr == DialogResult.OK))
            {
                GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Output);
                ApplySettings(this, null);
            }
        }

        /// <summary>
        /// The events are subscribed only when the form is created, so repeated calls never attach
        /// a handler twice. Blind is read from the NonVisualAccessSupport preference.
        /// </summary>
        IPlaylist EnsurePlaylistForm()
        {
            if (playlistForm == null)
            {
                playlistForm = new PlaylistForm(GetProvider());
                playlistForm.Blind = GetProvider().getBool(PreferenceKeys.NonVisualAccessSupport.ToString());
                playlistForm.Owner = this;
                playlistForm.RedownloadActionClick += new VoidStringDelegate(OnRedownloadClick);
                playlistForm.CancelActionClick += new TaskActionClickDelegate(OnCancelActionClick);
                playlistForm.LearnMoreActionClick += new TaskActionClickDelegate(OnLearnMoreClick);
                playlistForm.TagsButtonClick += new TagsClickDelegate(EditTags);
                playlistForm.showAllFormatsClick += new TaskActionClickDelegate(OnShowAllFormatsClick);
                playlistForm.setDefaultFormatClick += new VoidDelegate(OnSetDefaultFormatClick);
                playlistForm.PauseActionClick += new TaskActionClickDelegate(PauseSelectedItems);
                playlistForm.ResumeActionClick += new TaskActionClickDelegate(ResumeSelectedItems);
            }

            return playlistForm;
        }

        void OnSetDefaultFormatClick()
        {
            ApplyDesiredQuality();
            UpdateFormatsList();
        }

        /// <summary>
        /// The method acts only on multi-items. It takes the first sub-item whose Id equals m and
        /// queues it for re-detection. If nothing matches, nothing is queued.
        /// </summary>
        void OnShowAllFormatsClick(DliItem e, ulong m)
        {
            DliItem subItemToDetect = null;

            if (e.IsMultiItem)
            {
                foreach (DliItem item in (e.UserData as DliItemInfo).SubItems)
                {
                    if ((item.UserData as DliItemInfo).Id != m)
                        continue;

                    subItemToDetect = item;
                    break;
                }
            }

            if (subItemToDetect != null)
                GetDetectHelper().AddTask(subItemToDetect, VideoDownloadHelper.Mode.ReDetect, 0);
        }

        void EditTags(IList<DliItem> items)
        {
            // Every item must be Completed. An empty list passes the check, because the flag
            // starts as true.
            bool allItemsCompleted = true;
            foreach (var item in items)
            {
                if (item.State != DliItem.ItemState.Completed)
                {
                    allItemsCompleted = false;
                    break;
                }
            }

            if (!allItemsCompleted)
            {
                MessageBox.Show(CommonData.BeAbleSetTagsAfterDownloadComplete, CommonData.Information, MessageBoxButtons.OK);
                return;
            }

            TagsFormStateData savedTagsFormStateData;
            IList<ConversionInfo> tagsItems = CollectConversionInfos(items, out savedTagsFormStateData);

            TagsFormStateData newTaskSettings;
            if (GetTagsEditor().ShowModal(this, tagsItems, out newTaskSettings, savedTagsFormStateData, true))
            {
                ApplyConversionInfos(tagsItems, newTaskSettings);
                // Conversions are queued on a new thread, with items passed as the start
                // parameter, so the UI thread does not wait for them.
                Thread tagsThread = new Thread(QueueConversions);
                tagsThread.Start(items);
            }
        }

        void UpdateItemFromPlaylist(DliItem e)
        {
            DliItemInfo dliItemInfo;

            // Duration and counts are refreshed only when the dialog returns OK and the item info
            // can be read.
            if (EnsurePlaylistForm().ShowDialog(e, GetProvider().getString(Defs.PN.OutputFolder.ToString()), presets.Presets, SelectedPreset()) == DialogResult.OK)
            {
                if (!DownloadHelpers.TryGetItemInfo(e, out dliItemInfo))
                    return;

                e.Duration = (int)dliItemInfo.SelectedVideosDuration;

                if (dliItemInfo.SubItems == null)
                    return;

                int videoCheckedCount;
                if (dliItemInfo.CheckedSubItems != null)
                    videoCheckedCount = dliItemInfo.CheckedSubItems.Count;
                else
                    videoCheckedCount = 0;

                // Example: 5 sub-items with 3 checked gives VideoCount 5 and CheckedVideoCount 3.
                // When CheckedSubItems is null, the checked count is 0.
                e.VideoCount = dliItemInfo.SubItems.Count;
                e.CheckedVideoCount = videoCheckedCount;

                UpdateControls();
            }

            // The form is disposed and the field is nulled whatever the dialog returned, so
            // EnsurePlaylistForm recreates it next time.
            playlistForm.Dispose();
            playlistForm = null;
        }

        void RefreshItemRow(DliItem e)
        {
            DliItemInfo dliItemInfo;

            if (!DownloadHelpers.TryGetItemInfo(e, out dliItemInfo))
                return;

            // The stream menu is shown only when the item info exists and holds at least one
            // stream definition.
            if (dliItemInfo.StreamDefs == null)
                return;

            if (dliItemInfo.StreamDefs.Count == 0)
                return;

            PopulateStreamMenu(dliItemInfo);
            contextMenu.Show(downloadView.GetRowSpecialPoint(e));
        }

        void OnLearnMoreClick(DliItem e, ulong m)
        {
            // The learn-more action reuses the full error routing above, and m is ignored.
            HandleDownloadError(e);
        }

        void OnCancelActionClick(DliItem e, ulong m)
        {
            if (Log.IsDebugEnabled)
            {
                // m is used only for this debug log line, while ApplyItemState receives the item
                // with false.
                Log.Debug(string.Format(StringTable.StringTable.Get(16630), m));
            }

            ApplyItemState(e, false);
        }

        void OnRedownloadClick(string e)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.StringTable.Get(16742));
            }

            // The URL is sent back through the normal URL processing path with fixed flags.
            ProcessUrls(e, false, true, false, false, false);
        }

        void OnCheckForUpdateClick(object e, EventArgs args)
        {
            updateChecker.checkForUpdate(true, true);
        }

        void OnHostRefresh()
        {
            ClearHistory();
        }

        void OpenSelectedConversion()
        {
            // The source depends on whether the playlist form is visible. If EnsurePlaylistForm
            // has just created it, the form is not visible and the download view is used. Either
            // source must have at least one selected item, because element 0 is read.
            ConversionItem conversionItem = (EnsurePlaylistForm() as PlaylistForm).Visible
                ? ((EnsurePlaylistForm() as PlaylistForm).GetSelectedVideoItems()[0].UserData as DliItemInfo).ConvItem
                : (downloadView.SelectedItems[0].UserData as DliItemInfo).ConvItem;
            ShowTagsDialog(conversionItem);
        }

        void OnPremiumOfferClick()
        {
            ShowPremiumOffer();
        }
    }
}
