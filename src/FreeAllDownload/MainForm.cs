/*
 * Reacts to download events by refreshing the item's view and, once every item in downloadView has
 * reached Completed, Cancelled or Failed, optionally hands the new playable files to an iTunes
 * playlist on a background thread. It then records the finished items in completedItems.
 * completedItems works as a watermark: CollectPlayableFiles and BuildPlaylist skip items already
 * in it, so each batch covers only items finished since the previous full completion. A separate
 * routine offers a system shutdown when the shutdown preference and the app extender allow it.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.YouTubeResources;
#endregion

namespace FreeAllDownload
{
    // Главное окно (форма)
    public partial class Main : DvsMain
    {
        #region Вывод message после окончания загрузок
        [MethodImpl(MethodImplOptions.NoInlining)]
        void ProcessItemById2(ulong idEvent)
        {
            Log.Debug("ProcessItemById2 enter");
            m_bShowOfferScreen = true;

            if (Log.IsDebugEnabled) Log.Debug("SavePlaylist idEvent: " + idEvent);

            DliItem fi;
            // An unknown id returns here, so neither the iTunes step nor completedItems is
            // touched.
            if (!TryFindItemById(idEvent, out fi))
                return;

            UpdateItemView(fi);

            Log.Debug("iTunes installed: " + iTunesHelper.IsITtunesInstalled.ToString());
            Log.Debug("Create iTunes playlist: " + GetProvider().getBool(Defs.PN.CreateITunesPlaylist.ToString()));

            bool allFinished = AllItemsFinished();
            Log.Debug("All items finished: " + allFinished.ToString());

            // This must run before completedItems is rebuilt below; otherwise the items that just
            // finished would already count as handled and be left out of the playlist.
            if (iTunesHelper.IsITtunesInstalled &&
                GetProvider().getBool(Defs.PN.CreateITunesPlaylist.ToString()) &&
                allFinished)
                PromptItunesCompatibility();

            if (allFinished)
            {
                // Because allFinished is true, every item is in a terminal state, so after this
                // loop completedItems holds every item of downloadView.Items.
                completedItems.Clear();

                foreach (DliItem item in downloadView.Items)
                {
                    if ((item.State == DliItem.ItemState.Completed) ||
                        (item.State == DliItem.ItemState.Cancelled) ||
                        (item.State == DliItem.ItemState.Failed))
                        completedItems.Add(item);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void BuildPlaylist()
        {
            if (Log.IsDebugEnabled) Log.Debug("Saved PlayList");

            // Each call starts a fresh playlist, so only the tracks added in this pass are saved.
            playlist = new M3U();

            foreach (DliItem item in downloadView.Items)
            {
                // Only items completed since the last batch count; a multi-item contributes its
                // checked sub-items instead of itself.
                if (!completedItems.Contains(item) &&
                    (item.State == DliItem.ItemState.Completed))
                {
                    DliItemInfo info = item.UserData as DliItemInfo;
                    if (!item.IsMultiItem)
                        AddTrackToPlaylist(item);
                    else
                    {
                        foreach (DliItem subItem in info.CheckedSubItems)
                            AddTrackToPlaylist(subItem);
                    }
                }
            }
            // The playlist is written to the folder stored under the OutputFolder preference.
            playlist.Save(GetProvider().getString(Defs.PN.OutputFolder.ToString()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddTrackToPlaylist(DliItem item)
        {
            // Sub-items that are not completed, or whose downloaded file no longer exists on disk,
            // are skipped without error.
            if (item == null || item.State != DliItem.ItemState.Completed)
                return;

            DliItemInfo info = item.UserData as DliItemInfo;
            if (info == null || !File.Exists(info.OutputFileNameAfterDownloading))
                return;

            // The track title is the file name without its extension, and the duration is cast to
            // int.
            playlist.AddTrack(Path.GetFileNameWithoutExtension(info.OutputFileNameAfterDownloading),
                info.OutputFileNameAfterDownloading, (int)info.TotalDuration);
        }
        #endregion

        #region Создание плейлиста iTunes

        #region Файлы для ITunes
        [MethodImpl(MethodImplOptions.NoInlining)]
        void PromptItunesCompatibility()
        {
            if (Log.IsDebugEnabled) Log.Debug("ShowITunesMsgBox enter");

            IList<string> fileNames = new List<string>();

            // The list is filled on this thread before being handed to the worker thread.
            bool hasUnsupported = CollectPlayableFiles(fileNames);

            // The playlist is built on a separate thread, so the message box below can be shown
            // while it runs.
            Thread thread = new Thread(new ParameterizedThreadStart(CreateItunesPlaylistThread));
            thread.Start(fileNames);

            // The warning appears only if at least one file had an unsupported extension and the
            // user has not turned the prompt off.
            if (hasUnsupported && GetProvider().getBool(PreferenceKeys.AskAboutItunesUnsupportedFiles.ToString()))
            {
                RestoreIfMinimized();

                CheckedMessageBox msgBox = new CheckedMessageBox(this);
                bool dontAsk = false;
                msgBox.Show(Strings.ItunesUnsupportedTitle,
                    Strings.ItunesUnsupportedMessage.Replace("\\n", "\n"),
                    Strings.DontShowAgain, ref dontAsk, CheckedMessageBox.BtnsMode.SingleBtn);

                // The checkbox is stored inverted, so ticking it writes false and suppresses later
                // prompts.
                GetProvider().set(PreferenceKeys.AskAboutItunesUnsupportedFiles.ToString(), !dontAsk);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void CreateItunesPlaylistThread(object param)
        {
            Log.Debug("CreateItunesPlaylistThread enter");
            try
            {
                IList<string> fileNames = param as IList<string>;
                System.Text.StringBuilder message = new System.Text.StringBuilder("FreeVideoDownloder videos ");
                message.AppendFormat("{0}", System.DateTime.Now.ToShortDateString());
                // A null or empty list creates nothing, though the completion message is still
                // logged.
                if ((fileNames != null) && (fileNames.Count > 0))
                    lock (itunesLock)
                    {
                        // itunesLock lets only one thread at a time create a playlist when several
                        // batches finish close together.
                        VideoFunctions.CreateITunesPlaylist(fileNames, message.ToString());
                    }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failure does not escape the worker
                // thread and end the process.
                Log.Debug("Exception:" + ex.ToString());
            }
            Log.Debug("Playlist is created");
        }
        #endregion // Файлы для ITunes

        #region Unsupported Files
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool CollectPlayableFiles(IList<string> fileNames)
        {
            bool dontShow = false;

            foreach (DliItem item in downloadView.Items)
            {
                // Items with UrlType 7601 are left out, along with items already handled in an
                // earlier batch.
                if (!completedItems.Contains(item) &&
                    (item.State == DliItem.ItemState.Completed) &&
                    ((item.UserData as DliItemInfo).UrlType != 7601))
                {
                    DliItemInfo info = item.UserData as DliItemInfo;

                    if (!item.IsMultiItem)
                        dontShow = (CollectItemFile(item, fileNames)) ? true : dontShow;
                    else
                    {
                        foreach (DliItem subItem in info.CheckedSubItems)
                        {
                            dontShow = (CollectItemFile(subItem, fileNames)) ? true : dontShow;
                        }
                    }
                }
            }
            return dontShow;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool CollectItemFile(DliItem item, IList<string> fileNames)
        {
            bool dontShow = false;

            DliItemInfo info = (DliItemInfo)item.UserData;

            // The converted file is preferred when it exists; otherwise the downloaded file's path
            // is used.
            string FN = File.Exists(info.OutputFileNameAfterConversion) ?
                info.OutputFileNameAfterConversion : info.OutputFileNameAfterDownloading;

            // Items that are not simple or not completed add nothing and return false.
            if (item.Kind == DliItem.ItemKind.Simple && item.State == DliItem.ItemState.Completed)
            {
                // Only these exs is suppoted by iTunes
                if (String.Compare(Path.GetExtension(FN), ".mp3", true) == 0 ||
                    String.Compare(Path.GetExtension(FN), ".m4a", true) == 0 ||
                    String.Compare(Path.GetExtension(FN), ".m4v", true) == 0)
                    fileNames.Add(FN);
                else
                    dontShow = true;
            }

            return dontShow;
        }
        #endregion

        #region Вывод message после окончания загрузок
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool AllItemsFinished()
        {
            // Starts as true, so an empty list counts as all finished; any item in a state other
            // than the three terminal ones turns the result false.
            bool dontShowMsg = true;
            foreach (DliItem item in downloadView.Items)
            {
                Log.Debug("item.Url: " + item.Url + ", item.State: " + item.State.ToString());
                dontShowMsg &= ((item.State == DliItem.ItemState.Cancelled) ||
                    (item.State == DliItem.ItemState.Completed) ||
                    (item.State == DliItem.ItemState.Failed));
            }
            return dontShowMsg;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        void ShowShutdownWarning()
        {
            // The shutdown preference must be on. The extender must also be absent, a
            // DummyExtender, or return true for ShutDown; a null or non-bool value from Get does
            // not compare equal to true.
            if (GetProvider().getBool(Defs.PN.ShutDown.ToString()) &&
                   ((appExtender == null) ||
                   (appExtender is DummyExtender) ||
                   ((appExtender.Get(Defs.PN.ShutDown) as bool?) == true)))
            {
                ShutDownWarningForm sd = new ShutDownWarningForm(this);
                DialogResult dr = sd.ShowModal();

                // Only OK proceeds; RunShutdown runs first, then Functions.Shutdown, and finally
                // the application exits.
                if (dr == DialogResult.OK)
                {
                    Log.Debug("No AppExtender: OK -> shutdown");
                    RunShutdown();
                    Functions.Shutdown(false, true);
                    Application.Exit();
                }
            }
        }
        #endregion
    }
}
