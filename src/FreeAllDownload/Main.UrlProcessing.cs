/*
 * Takes text entered or pasted by the user, splits it into URLs and turns each accepted URL into
 * an item in the download view, then routes that item to video detection or playlist parsing.
 * ProcessUrls drives the flow: each URL passes the helper flag check, IsValidUrl and the
 * ShouldAddUrl duplicate check, is registered with dlhpr through addJob_raw, and is then
 * classified by the returned URL type and subtype. Pages with embedded links are parsed and fed
 * back into ProcessUrls, which runs under itemsLock. Preset-based helpers pick the output folder
 * and push the conversion settings to MediaConverter, and a registry cookie setting can be
 * switched on by the user partway through the flow.
 */
using System.Text;
using System;
using System.Threading;
using AlnoZa;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using System.Windows.Forms;
using System.Collections.Generic;
using AlnoZa.Controls;
namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        private string ResolveOutputFolder(string outputPath)
        {
            // A null or empty path is returned unchanged before any preset is read.
            if (string.IsNullOrEmpty(outputPath))
            {
                return outputPath;
            }
            // With an audio-only preset, a path that does not end with "Video" gets "\Music"
            // appended, so "C:\Downloads" becomes "C:\Downloads\Music". Only a path that already
            // ended with "Video" can match the video folder check below.
            if (!outputPath.EndsWith("Video") && SelectedPreset() != null && SelectedPreset().IsAudioOnly())
            {
                outputPath = outputPath + "\\Music";
            }
            if (SelectedPreset() == null)
            {
                return outputPath;
            }
            // A preset whose category contains "music", in any letter case, keeps the path as it
            // is, even when that path is the video folder.
            if (SelectedPreset().Category.ToLower().Contains("music"))
            {
                return outputPath;
            }
            if (!SelectedPreset().IsAudioOnly())
            {
                return outputPath;
            }
            // Only an audio-only preset that is not in a music category reaches this point, so
            // only that case redirects the user's video folder to the music folder.
            if (FileUtils.GetMyVideoFolderPath() == outputPath)
            {
                return FileUtils.GetMyMusicFolderPath();
            }
            return outputPath;
        }

        /// <summary>
        /// Copies the audio and video fields of the selected preset into MediaConverter. With no
        /// preset selected, the converter keeps whatever settings it already had.
        /// </summary>
        void ApplyConversionPresets()
        {
            if (DvsMain.Log.IsTraceEnabled)
            {
                DvsMain.Log.Trace("Setting audio preset");
            }
            if (SelectedPreset() == null)
            {
                return;
            }
            MediaConverter.setAudioPreset(SelectedPreset().AudioFormat, SelectedPreset().AudioBitrate, SelectedPreset().AudioSampleRate, SelectedPreset().AudioChannels);
            MediaConverter.setVideoPreset(SelectedPreset().VideoCodec, SelectedPreset().Container, SelectedPreset().VideoFrameRate, SelectedPreset().VideoBitrate, SelectedPreset().VideoWidth, SelectedPreset().VideoHeight, true);
            DvsMain.Log.Debug("Setting audio preset: acodec=" + SelectedPreset().AudioFormat + ", abr=" + SelectedPreset().AudioBitrate + ", freq=" + SelectedPreset().AudioSampleRate + ", ch=" + SelectedPreset().AudioChannels);
            DvsMain.Log.Debug("Setting custom: vcodec=" + SelectedPreset().VideoCodec + ", container=" + SelectedPreset().Container + ", fps=" + SelectedPreset().VideoFrameRate + ", vbr=" + SelectedPreset().VideoBitrate);
            if (DvsMain.Log.IsTraceEnabled)
            {
                DvsMain.Log.Trace("Setting custom video preset");
            }
        }

        /// <summary>
        /// Returns an answer that depends only on which program this instance is. Two programs need
        /// a preset index above 0, which excludes both the first entry and -1 (nothing selected).
        /// Three programs are always allowed, and any other program is refused.
        /// </summary>
        bool IsProgramAllowed()
        {
            int selectedIndex = presetComboBox.SelectedIndex;
            var which = Programs.GetProgramID(Id);

            switch (which)
            {
                case Programs.ID.FreeYTVDownloaderClassic:
                case Programs.ID.FreeDailymotionDownload:
                    return selectedIndex > 0;
                case Programs.ID.FreeYouTubeToiPhoneConverter:
                case Programs.ID.FreeYouTubeToiPodConverter:
                case Programs.ID.FreeYouTubeToMP3ConverterClassic:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Shows the no-valid-URLs text with a single OK button and returns the button the user
        /// chose.
        /// </summary>
        DialogResult ShowInfoMessage(string url)
        {
            var text = (string)GetNoValidUrlsMessage();
            return MessageBoxEx.Show(this, text, (string)GetConfirmText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// forceVideo skips playlist detection, checkDuplicates enables the ShouldAddUrl prompt,
        /// collectAdded records new items in processedItems, and isEmbedded marks the recursive
        /// call made for links found inside a page. An empty or null input returns before any
        /// preference or helper property is touched.
        /// </summary>
        void ProcessUrls(string url, bool isPasted, bool forceVideo = false, bool checkDuplicates = true, bool collectAdded = false, bool isEmbedded = false)
        {
            int videoCountLimit;
            bool show3DFormats;
            if (DvsMain.Log.IsDebugEnabled)
            {
                DvsMain.Log.Debug("main.add");
            }
            if (!string.IsNullOrEmpty(url))
            {
                videoCountLimit = GetProvider().getInt(PreferenceKeys.MaxVideoCountForPlaylist.ToString());
            }
            else
            {
                return;
            }
            // When m_bActivated is false, the stored preference is replaced by a fixed limit of 20
            // videos per playlist.
            if (!m_bActivated)
            {
                videoCountLimit = 20;
            }
            // The helper properties are set before any job is added, so every addJob_raw call in
            // this batch sees them.
            dlhpr.setProperty(dlhpr.s_pszConfig_videoCountLimitForPlaylists, videoCountLimit.ToString());
            dlhpr.setProperty(dlhpr.s_pszConfig_instagramType, GetProvider().getInt(AlnoZa.AppFxApi.Defs.PN.LastPresetIndex.ToString()).ToString());
            show3DFormats = GetProvider().Get(PreferenceKeys.Show3DFormats.ToString(), false);
            dlhpr.setProperty(dlhpr.s_pszConfig_optionsShow3DFormats, show3DFormats ? StringTable.StringTable.Lookup(10196) : StringTable.StringTable.Lookup(10190));
            // A null list stops the method before the lock is taken and before the view is
            // changed.
            IList<string> urls = ParseUrls(url);
            if (urls == null)
            {
                return;
            }
            // Monitor locks are reentrant, so the recursive call made for embedded links takes
            // this lock again on the same thread without blocking. Per-item refreshes of the view
            // stay off until the batch ends.
            lock (itemsLock)
            {
                downloadView.RefreshUpdateOnItemCountChanged = false;
                DliItem focusedItem = null;
                var first = true;
                bool bMessagesAboutBrokenLinks = false;
                for (var i = 0; i < urls.Count; ++i)
                {
                    var curUrl = urls[i];
                    if (!CheckHelperFlag(curUrl))
                    {
                        // A URL longer than 70 characters is cut to its first 70 characters and
                        // marked with "..." in the message, so a 100-character URL shows 70
                        // characters plus the marker. The URL is then skipped.
                        string shortUrl = curUrl.Substring(0, Math.Min(curUrl.Length, 70));
                        if (shortUrl.Length != curUrl.Length)
                        {
                            shortUrl = shortUrl + "...";
                        }
                        ShowMessageBox(string.Format(StringTable.StringTable.Lookup(10212), shortUrl, GetTooManyVideosMessage(), GetChooseVideosMessage()), GetInformationText(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        continue;
                    }
                    // An invalid URL only sets the flag; the message about it is decided after the
                    // loop.
                    if (!IsValidUrl(curUrl))
                    {
                        bMessagesAboutBrokenLinks = true;
                        continue;
                    }
                    if (checkDuplicates && !ShouldAddUrl(curUrl))
                    {
                        continue;
                    }
                    DliItem item = null;

                    try
                    {
                        item = CreateItem(curUrl);
                        // URLs that come from an embedded page are appended with Add, while
                        // directly entered ones go through Insert.
                        if (!isEmbedded)
                        {
                            downloadView.Items.Insert(item);
                        }
                        else
                        {
                            downloadView.Items.Add(item);
                        }
                        if (collectAdded)
                        {
                            processedItems.Add(item);
                        }
                    }
                    catch (Exception ex)
                    {
                        // If creating or inserting the item throws, the view is refreshed, the
                        // exception text is shown and the loop moves on to the next URL.
                        downloadView.Refresh();

                        ShowSimpleMessageBox(ex.Message);
                        continue;
                    }

                    // addJob_raw writes a normalized URL of up to 4000 characters into the buffer
                    // and fills in the URL type, subtype and job id through the ref arguments.
                    uint outLength = 4000;
                    var outBuffer = new StringBuilder((int)outLength);
                    int outUrlType = 0;
                    uint outUrlSubtype = 0;
                    var unpArgs = item.UserData as DliItemInfo;
                    uint id = 0;

                    var addResult = dlhpr.addJob_raw(item.Url, outBuffer, outLength, ref outUrlType, ref outUrlSubtype, ref id);
                    if (addResult != 0)
                    {
                        DvsMain.Log.Info("addJob_raw failed, returned urlType = " + outUrlType + " and urlSubtype = " + outUrlSubtype);
                        // For the result code 100014 the same call is repeated once, with
                        // identical arguments.
                        if (addResult == 100014)
                        {
                            addResult = dlhpr.addJob_raw(item.Url, outBuffer, outLength, ref outUrlType, ref outUrlSubtype, ref id);
                            if (addResult != 0)
                            {
                                DvsMain.Log.Error("addpageagain" + addResult);
                            }
                        }

                        // If the job still could not be added, the item is marked failed and the
                        // list is saved, and the method returns at once. Any URLs later in this
                        // batch are not processed.
                        if (DvsMain.Log != null && 0 != addResult)
                        {
                            DvsMain.Log.Error("Modern API handled 3rd party url incorrectly. Error code = " + addResult);

                            unpArgs.LastError = (uint)addResult;
                            unpArgs.DownloadSpeed = 0;
                            WriteHelperData(item, unpArgs.LastError, GetDownloadingErrorMessage());
                            item.State = DliItem.ItemState.Failed;
                            downloadView.Refresh(true);
                            fullSaveList();
                            return;
                        }
                    }

                    // The returned URL is kept before the buffer is replaced, because the buffer
                    // is reused for the next helper call.
                    string toRecognize = outBuffer.ToString();
                    outBuffer = new StringBuilder((int)outLength);

                    // For URL type 8192 the page is parsed for embedded links and its placeholder
                    // item is removed. If no links are found, the URL counts as broken. Otherwise
                    // the links are processed recursively as pasted and embedded input, and this
                    // call returns without handling the rest of its list.
                    if (outUrlType == 8192)
                    {
                        Cursor = Cursors.WaitCursor;
                        dlhpr.parsePageWithEmbeddedLinks(toRecognize, outBuffer, outLength);
                        Cursor = Cursors.Default;
                        string outBufferString = outBuffer.ToString();
                        RemoveItem(item, false);

                        if (string.IsNullOrEmpty(outBufferString))
                        {
                            bMessagesAboutBrokenLinks = true;
                            continue;
                        }
                        ProcessUrls(outBufferString, true, false, true, false, true);
                        return;
                    }
                    // The last item that gets this far is selected once the batch is finished.
                    focusedItem = item;

                    Cursor = Cursors.WaitCursor;
                    // The loop runs at most twice. For type -7, when the cookie setting is off and
                    // the user answers Yes, SetUseCookies writes 1 and sets isAcceleratedMode. The
                    // next pass clears that flag, reads the value 1 and breaks.
                    for (; ; )
                    {
                        if (isAcceleratedMode)
                        {
                            isAcceleratedMode = false;
                        }
                        if (outUrlType != -7)
                        {
                            break;
                        }
                        if (Regedit.ReadInt(false, Programs.GetRegKey(Programs.ID.FreeStudio), AlnoZa.AppFxApi.Defs.CommonPN.UseCookies.ToString(), 1) != 0)
                        {
                            break;
                        }
                        var dResult = ShowMessageBox(((string)GetUseCookiesMessage()).Replace(StringTable.StringTable.Lookup(10456), StringTable.StringTable.Lookup(10464)), GetInformationText(), MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);

                        if (dResult != DialogResult.Yes)
                        {
                            break;
                        }
                        SetUseCookies(true);
                        Thread.Sleep(1500);
                    }
                    Cursor = Cursors.Default;
                    // The URL is stored as OriginalUrl before it may be replaced by the normalized
                    // URL below.
                    unpArgs.OriginalUrl = item.Url;
                    unpArgs.UrlType = outUrlType;
                    unpArgs.Id = id;
                    if (!String.IsNullOrEmpty(toRecognize) && toRecognize != item.Url)
                    {
                        item.Url = toRecognize;
                        DvsMain.Log.Info("Injected (normalized) new URL: " + item.Url);
                    }

                    // Types -1, -2 and -3 mark the item as failed with GetVideoInfoFailed. An
                    // error message that is already set is kept; otherwise the helper text is
                    // used, or the no-video message when that text is empty.
                    if (outUrlType == -3 || outUrlType == -2 || outUrlType == -1)
                    {
                        unpArgs.LastError = VssErrCodes.GetVideoInfoFailed;
                        if (string.IsNullOrEmpty(unpArgs.LastErrorMessage))
                        {
                            String errorText = (string)GetHelperValue(unpArgs.LastError);
                            if (string.IsNullOrEmpty(errorText))
                            {
                                errorText = (string)GetNoVideoToDownloadMessage();
                            }
                            unpArgs.LastErrorMessage = errorText;
                        }
                        WriteHelperData(item, unpArgs.LastError, GetUrlNotSupportedText());
                        item.State = DliItem.ItemState.Failed;
                    }
                    else
                    {
                        bool asVideo = forceVideo;
                        if (!asVideo)
                        {
                            // For a playlist-capable type with subtype 1, the user may be asked
                            // first, and the PasteVideoAsPlaylist preference then decides: true
                            // keeps the item as a playlist. Any other playlist-capable type
                            // becomes a playlist, and a type without playlist support becomes a
                            // video.
                            bool isPlaylistType = IsUrlTypeSupported((AlnoZa.dlhpr_extern.UrlType)unpArgs.UrlType);
                            if (isPlaylistType && outUrlSubtype == 1)
                            {
                                bool askToPastePlaylist = GetProvider().getBool(PreferenceKeys.AskToPastePlaylist.ToString());
                                DvsMain.Log.Debug(StringTable.StringTable.Lookup(10520) + askToPastePlaylist);
                                if (GetProvider().getBool(PreferenceKeys.AskToPastePlaylist.ToString()))
                                {
                                    ConfirmPastePlaylist(item.Url);
                                }
                                asVideo = !GetProvider().getBool(PreferenceKeys.PasteVideoAsPlaylist.ToString());
                            }
                            else
                            {
                                asVideo = !isPlaylistType;
                            }
                        }
                        if (asVideo)
                        {
                            item.Kind = DliItem.ItemKind.Video;
                            GetDetectHelper().AddTask(item, VideoDownloadHelper.Mode.Detect, 0);
                        }
                        else
                        {
                            outLength = 4000;
                            outBuffer = new StringBuilder((int)outLength);
                            // The normalized type and subtype start from the addJob_raw values.
                            // They are copied into unpArgs only when normalizePlaylistUrl returns
                            // 0. On failure, the URL and type stay as they were and the subtype
                            // from addJob_raw is used.
                            int outNormalizedUrlType = outUrlType;
                            var outNormalizedUrlSubtype = (int)outUrlSubtype;
                            var normalizeResult = dlhpr.normalizePlaylistUrl(id, item.Url, ref outNormalizedUrlType, ref outNormalizedUrlSubtype, outBuffer, outLength);

                            if (normalizeResult == 0)
                            {
                                item.Url = outBuffer.ToString();
                                unpArgs.UrlType = outNormalizedUrlType;
                                unpArgs.UrlSubtype = outNormalizedUrlSubtype;
                            }
                            else
                            {
                                unpArgs.UrlSubtype = (int)outUrlSubtype;
                            }
                            // OriginalUrlSubtype always keeps the subtype from addJob_raw,
                            // whatever normalization did.
                            unpArgs.OriginalUrlSubtype = (int)outUrlSubtype;

                            item.Kind = DliItem.ItemKind.Playlist;
                            item.State = DliItem.ItemState.Opening;
                            // The playlist parser receives the local subtype value, which starts
                            // as the addJob_raw subtype and is whatever normalizePlaylistUrl left
                            // in it.
                            GetPlaylistParser().AddTask(unpArgs.Id, item.Url, unpArgs.UrlType, outNormalizedUrlSubtype);
                        }
                    }
                    // Clearing first records that at least one URL got all the way through. The
                    // loop then releases its buffer.
                    first = false;
                    outBuffer.Length = 0;
                    outBuffer.Capacity = 0;
                    outBuffer = null;

                    // The list is saved and refreshed after every URL, not only once at the end.
                    if (DvsMain.Log != null)
                    {
                        fullSaveList();
                        SaveAndRefreshList();
                    }
                    else
                    {
                        Close();
                    }
                }
                GC.Collect();
                // The no-valid-URLs message appears only when no URL got through, at least one was
                // rejected as invalid or broken, and the input was not pasted. In that case the
                // method returns before the view refresh below.
                if (first && bMessagesAboutBrokenLinks && !isPasted)
                {
                    ShowInfoMessage("");
                    return;
                }
                // Per-item refreshes are turned back on, and the view is scrolled to the top and
                // redrawn in one pass.
                downloadView.RefreshUpdateOnItemCountChanged = true;
                downloadView.Position = 0;
                downloadView.Refresh(true);
                if (focusedItem != null)
                {
                    downloadView.SelectItem(focusedItem);
                    downloadView.Refresh(true);
                }
                if (DvsMain.Log != null)
                {
                    DvsMain.Log.Debug("main.add:exit");
                }
            }
        }

        string GetUrlFileName(string url)
        {
            // Takes the text after the last '/'. When the URL has no '/', LastIndexOf gives -1, so
            // the whole URL is used. The result is then formatted with a string table entry.
            return string.Format(StringTable.StringTable.Lookup(10596), url.Substring(url.LastIndexOf('/') + 1));
        }

        bool IsValidUrl(string url)
        {
            if (url.Length < 5)
            {
                return false;
            }
            int firstDot = url.IndexOf(".");
            if (firstDot < 3)
            {
                return false;
            }
            return url.Length - firstDot >= 2;
        }

        /// <summary>
        /// Returns true when no item in the view has exactly this URL, or when every match is a
        /// restored queue item. The first match that is not restored triggers the confirmation, and
        /// the PasteAddedUrls preference then decides whether the URL is added again.
        /// </summary>
        bool ShouldAddUrl(string url)
        {
            if (DvsMain.Log.IsDebugEnabled)
            {
                DvsMain.Log.Debug("Clipboard paste");
            }
            foreach (DliItem item in downloadView.Items)
            {
                if (url != item.Url)
                {
                    continue;
                }
                if (downloadQueue.RestoredItems.IndexOf(item) >= 0)
                {
                    continue;
                }
                ConfirmPasteAddedUrls(url, item.Title);
                return GetProvider().getBool(PreferenceKeys.PasteAddedUrls.ToString());
            }
            return true;
        }

        /// <summary>
        /// Stores 1 or 0 under the shared FreeStudio key, which the cookie loop in ProcessUrls
        /// reads back. It also raises isAcceleratedMode, which that loop clears on its next pass.
        /// </summary>
        void SetUseCookies(bool enabled)
        {
            Regedit.WriteValue(false, Programs.GetRegKey(Programs.ID.FreeStudio), AlnoZa.AppFxApi.Defs.CommonPN.UseCookies.ToString(), enabled ? 1 : 0);
            isAcceleratedMode = true;
        }
    }
}
