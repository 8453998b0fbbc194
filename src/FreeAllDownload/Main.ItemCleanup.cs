/*
 * Stops and cleans up download items, resets their progress, and supplies small helpers for
 * parsing version strings, moving files and fetching update information. ApplyItemState ends an
 * item: it calls CleanUpItem without a progress reset, marks unfinished parts Cancelled, derives
 * the parent's final state, then stamps, re-queues and redraws it. CleanUpItem drops the item's
 * download and conversion tasks, deletes output files, and only when asked resets progress through
 * ResetItemProgress with id 0, which means the whole item. The remaining helpers report failure
 * through null or numeric codes rather than exceptions.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using VideoDownloader;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
    public partial class Main : DvsMain
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplyItemState(DliItem item, bool force)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.Get(17624));
            }

            DliItemInfo info;
            // Items without attached info are left untouched, so nothing is cleaned up or
            // re-queued for them.
            if (!DownloadHelpers.TryGetItemInfo(item, out info))
            {
                return;
            }

            // Passing false keeps progress and the files of finished parts, so the states assigned
            // below are not overwritten by a reset.
            this.CleanUpItem(item, false);
            // A multi-item with a null or empty part list falls through to the plain Cancelled
            // branch.
            if (item.IsMultiItem && info.SubItems != null && info.SubItems.Count > 0)
            {
                bool anyCompleted = false;
                // Completed and Failed parts keep their state; every other part becomes Cancelled
                // and is stamped.
                foreach (var subItem in info.SubItems)
                {
                    if (subItem.State == DliItem.ItemState.Completed)
                    {
                        anyCompleted = true;
                        continue;
                    }

                    if (subItem.State == DliItem.ItemState.Failed)
                        continue;

                    subItem.State = DliItem.ItemState.Cancelled;
                    this.StampDownloadDate(subItem);
                }

                // One finished part is enough for the parent to count as Completed. For example,
                // parts Completed, Downloading and Failed give a Completed parent, while Failed
                // and Paused give a Failed one.
                item.State = anyCompleted ? DliItem.ItemState.Completed : DliItem.ItemState.Failed;
            }
            else
            {
                item.State = DliItem.ItemState.Cancelled;
            }

            this.StampDownloadDate(item);
            // The item is put back into the queue after its state and date are set, and the view
            // is refreshed last so it shows the final values.
            this.InsertQueuedItem(item);
            this.downloadView.Refresh(true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CleanUpItem(DliItem item, bool resetProgress = true)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.Get(17660));
            }

            // Single items lose both downloaded and converted files; multi-part items lose only
            // files of Completed parts, and only when progress is reset.
            this.GetDownloadHelper().RemoveTask(item, false);
            if (!item.IsMultiItem)
            {
                this.GetConverter().removeTask(item.UserData);

                try
                {
                    File.Delete((item.UserData as DliItemInfo).OutputFileNameAfterDownloading);
                }
                catch
                {
                }

                try
                {
                    File.Delete((item.UserData as DliItemInfo).OutputFileNameAfterConversion);
                }
                catch
                {
                }
            }
            else
            {
                // Only checked parts are visited. A converting part loses its converter task even
                // when its files are kept.
                foreach (var subItem in (item.UserData as DliItemInfo).CheckedSubItems)
                {
                    if (subItem.State == DliItem.ItemState.Converting)
                    {
                        this.GetConverter().removeTask(subItem.UserData);
                    }

                    if (subItem.State != DliItem.ItemState.Completed || !resetProgress)
                        continue;

                    try
                    {
                        File.Delete((subItem.UserData as DliItemInfo).OutputFileNameAfterDownloading);
                    }
                    catch
                    {
                    }

                    try
                    {
                        File.Delete((subItem.UserData as DliItemInfo).OutputFileNameAfterConversion);
                    }
                    catch
                    {
                    }
                }

                DownloadHelpers.CountPatternMatchesInDirectory((item.UserData as DliItemInfo).OutputFolder, false);
            }

            if (resetProgress)
            {
                // Zero selects the whole item in ResetItemProgress rather than a single part.
                this.ResetItemProgress(item, 0);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ResetItemProgress(DliItem item, ulong subItemId)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(StringTable.Get(17710));
            }

            DliItemInfo info;
            if (!DownloadHelpers.TryGetItemInfo(item, out info))
            {
                return;
            }

            if (!item.IsMultiItem)
            {
                // A single item returns to Ready only when its info reports items ready to
                // download; otherwise it is Paused.
                item.State = info.ItemsReadyToDownload ? DliItem.ItemState.Ready : DliItem.ItemState.Paused;
                item.Progress = 0;
                return;
            }

            // A nonzero id resets just that part and leaves the parent's state and progress alone.
            // An id that is not found changes nothing.
            if (subItemId > 0)
            {
                DliItem subItem;
                if (DownloadHelpers.TryFindItemById(subItemId, info.SubItems, out subItem))
                {
                    subItem.State = DliItem.ItemState.Ready;
                    subItem.Progress = 0;
                }

                return;
            }

            // The parent goes back to Ready when it has at least one video and to Paused when it
            // has none.
            item.State = item.VideoCount > 0 ? DliItem.ItemState.Ready : DliItem.ItemState.Paused;
            item.Progress = 0;

            foreach (var subItem in info.CheckedSubItems)
            {
                // A checked part is reset to Ready when it is Completed or of Video kind; any
                // other part keeps its state.
                if (subItem.State != DliItem.ItemState.Completed && subItem.Kind != DliItem.ItemKind.Video)
                {
                    continue;
                }

                subItem.State = DliItem.ItemState.Ready;
                subItem.Progress = 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Version ParseVersion(string text)
        {
            Version version = null;
            // Null and empty text give null without any logging.
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }

            try
            {
                version = new Version(text);
            }
            catch
            {
                try
                {
                    // The second attempt accepts comma-separated text, so "1,2,3" parses as 1.2.3.
                    // If it also fails, the error is logged and null is returned.
                    version = new Version(text.Replace(',', '.'));
                }
                catch (Exception ex)
                {
                    Log.Error(StringTable.Get(17762) + ex + StringTable.Get(17804) + text + StringTable.Get(17812));
                }
            }

            return version;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int MoveFileSafely(string source, string destination, bool showMessage = true)
        {
            Log.Debug(StringTable.Get(17818));
            if (!File.Exists(source))
            {
                return 1;
            }

            try
            {
                // An existing destination is deleted first, because File.Move throws when the
                // target already exists.
                if (File.Exists(destination))
                {
                    File.Delete(destination);
                }

                File.Move(source, destination);
            }
            catch (UnauthorizedAccessException accessException)
            {
                if (showMessage)
                {
                    // Invoke runs the message on the form's UI thread, so the move itself can be
                    // called from another thread.
                    this.Invoke(new MethodInvoker(this.ShowStartupMessage));
                }

                Log.Error(StringTable.Get(17856) + accessException);
                return 2;
            }
            catch (Exception exception)
            {
                Log.Error(StringTable.Get(17898) + exception);
                return 3;
            }

            return 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string DownloadUpdateInfo()
        {
            string result = null;
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    WebProxy webProxy = this.GetWebProxy();
                    // The client keeps its default proxy unless GetWebProxy returns one.
                    if (webProxy != null)
                    {
                        webClient.Proxy = webProxy;
                    }

                    result = webClient.DownloadString(DvsUrls.UpdateDirectoryUrl + StringTable.Get(17938));
                }
            }
            catch (Exception ex)
            {
                if (Log != null)
                {
                    Log.Error(StringTable.Get(17958) + ex);
                }

                // Any download failure yields null, so callers must treat null as "no update
                // information".
                result = null;
            }

            return result;
        }
    }
}
