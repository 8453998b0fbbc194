/*
 * Finds entries in the download list and supplies the checks and estimates used before downloads
 * start. Every lookup walks downloadView.Items in order and reads each entry's DliItemInfo from
 * UserData. Matches are made on Id or ConversionId, and a multi-item's sub-items are searched when
 * needed. The size and duration helpers add up item durations, and the size estimate also uses the
 * selected preset's bitrates. The proxy login prompt moves itself onto the UI thread before it
 * shows its dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.YouTubeResources;
using VideoDownloader;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Called off the UI thread, the method calls itself again through Invoke, so the dialog
        /// always opens on the thread that owns the form.
        /// </summary>
        protected override bool AskAboutProxyLogin(ref bool bRememberPasswd, ref string userName, ref string passwd, string proxyServer)
        {
            Log.Debug(DVDYoutubeDownloader.Localization.Strings_en_GB.AsyncRequestProcess_1);

            bool res;
            if (InvokeRequired)
            {
                // Invoke writes the final ref values back into this array, so they are copied out
                // of it after the call; proxyServer is input only and is not read back.
                var m_oArgs = new object[] { bRememberPasswd, userName, passwd, proxyServer };

                res = (bool)Invoke(new AskAboutProxyLoginDelegate(AskAboutProxyLogin), m_oArgs);
                bRememberPasswd = (bool)m_oArgs[0];
                userName = (string)m_oArgs[1];
                passwd = (string)m_oArgs[2];
            }
            else
            {
                var dlg = new AuthenticationForm(this);
                // Any dialog result other than Cancel counts as the user accepting the
                // credentials.
                bool cancel = (dlg.ShowAuthenticationForm(ref userName, ref passwd, proxyServer, ref bRememberPasswd) == DialogResult.Cancel);
                res = !cancel;
            }

            Log.Debug(DVDYoutubeDownloader.Localization.Strings_en_GB.AsyncRequestProcess_2);

            return res;
        }

        /// <summary>
        /// Returns the first entry whose Id equals id; each entry's UserData must be a DliItemInfo,
        /// because the cast result is used without a check.
        /// </summary>
        private bool TryGetItemById(ulong id, out DliItem foundItem)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(DVDYoutubeDownloader.Localization.Strings_en_GB.FindDliById_1);
            
            foreach (DliItem item in downloadView.Items)
            {
                DliItemInfo iteminfo = item.UserData as DliItemInfo;
                if (iteminfo.Id == id)
                {
                    foundItem = item;
                    return true;
                }
            }
            foundItem = null;
            return false;
        }
        /// <summary>
        /// For a multi-item, a match sets both mainItem and foundItem to the parent and the
        /// sub-item; for a plain item, only mainItem is set and foundItem stays null. Entries
        /// without info are skipped, and the result depends only on mainItem.
        /// </summary>
        private bool TryFindItemByConversionId(ulong id, out DliItem mainItem, out DliItem foundItem)
        {
            foundItem = null;
            mainItem = null;
            
            foreach (DliItem item in downloadView.Items)
            {
                var iteminfo = item.UserData as DliItemInfo;

                if (iteminfo == null)
                    continue;

                if (item.IsMultiItem &&
                    iteminfo.SubItems != null)
                {
                    foreach (var subitem in iteminfo.SubItems)
                    {
                        DliItemInfo subitemInfo = subitem.UserData as DliItemInfo;
                        if (subitemInfo.ConversionId == id)
                        {
                            foundItem = subitem;
                            mainItem = item;
                            // This break leaves only the sub-item loop, so the outer loop goes on
                            // to the next entry.
                            break;
                        }
                    }
                }
                else if (iteminfo.ConversionId == id)
                {
                    mainItem = item;
                    break;
                }
            }
            return (mainItem != null);
        }

        /// <summary>
        /// Same first-match search on Id as TryGetItemById, but without the debug logging.
        /// </summary>
        private bool TryFindItemById(ulong id, out DliItem foundItem)
        {
            foreach (DliItem item in downloadView.Items)
            {
                var iteminfo = item.UserData as DliItemInfo;

                if (iteminfo.Id != id)
                    continue;

                foundItem = item;
                return true;
            }
            foundItem = null;
            return false;
        }

        /// <summary>
        /// id selects the top-level entry and ownerId selects a sub-item inside it. For example, id
        /// 7 on a multi-item with ownerId 3 sets foundItem to the sub-item with Id 3, or leaves it
        /// null if there is none. The result is true as soon as the top-level entry is found.
        /// </summary>
        private bool TryFindSubItem(ulong id, ulong ownerId, out DliItem mainItem, out DliItem foundItem)
        {
            foundItem = null;
            mainItem = null;
            foreach (DliItem item in downloadView.Items)
            {
                var iteminfo = item.UserData as DliItemInfo;

                if (iteminfo.Id == id)
                {
                    mainItem = item;

                    // An ownerId of 0 skips the sub-item search, so foundItem stays null.
                    if (mainItem.IsMultiItem && ownerId > 0)
                    {
                        foreach (DliItem subitem in (mainItem.UserData as DliItemInfo).SubItems)
                        {
                            if ((subitem.UserData as DliItemInfo).Id == ownerId)
                            {
                                foundItem = subitem;
                                break;
                            }
                        }
                    }
                    
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Only Failed, Cancelled and Opening entries are left out; entries in every other state
        /// are counted as downloadable.
        /// </summary>
        private IList<DliItem> GetDownloadableItems()
        {
            IList<DliItem> results = new List<DliItem>();
            foreach (DliItem oItem in downloadView.Items)
            {
                if (oItem.State != DliItem.ItemState.Failed &&
                    oItem.State != DliItem.ItemState.Cancelled &&
                    oItem.State != DliItem.ItemState.Opening)
                    results.Add(oItem);
            }
            return results;
        }

       /// <summary>
       /// Adds up the durations of all downloadable entries, not only the selected ones, and
       /// returns 0 when no preset is selected.
       /// </summary>
       private float EstimateSelectedSize()
        {
            double size = 0;
            double commonDuration = 0;
            int audioBitrate, videoBitrate;
             
            if (SelectedPreset() == null)
                    return 0;

            audioBitrate = SelectedPreset().AudioBitrate;
            videoBitrate = SelectedPreset().VideoBitrate;
            
            foreach (DliItem oItem in GetDownloadableItems())
            {
                commonDuration += oItem.Duration;
            }

            size = GetEstimatedSize(commonDuration, audioBitrate, videoBitrate);

            return (float)(size / 1024);
        }

       /// <summary>
       /// Each stream adds bitrate/8 + 1 per unit of duration, and the 8d keeps the division
       /// fractional. For example, 60 with audio 100 and video 1000 gives 60 × (13.5 + 126) = 8370.
       /// </summary>
       public static double GetEstimatedSize(double commonDuration, int audioBitrate, int videoBitrate)
       {
            double size = 0;
 	        size = commonDuration * (audioBitrate / 8d + 1 +  videoBitrate / 8d + 1);
           
            return size;
       }

        private void LogItemMessage(string reason, DliItem addingItem)
       {
           StringBuilder info; 
            if (Log.IsDebugEnabled)
            {
                info = new StringBuilder();
                info.AppendFormat(DVDYoutubeDownloader.Localization.Strings_en_GB.PrintDebugInfo_4, reason);

                // The text shows the item's Id, or a separate no-item message when addingItem is
                // null.
                if (addingItem != null)
                    info.AppendFormat(DVDYoutubeDownloader.Localization.Strings_en_GB.PrintDebugInfo_2, (addingItem.UserData as DliItemInfo).Id);
                else
                    info.AppendFormat(DVDYoutubeDownloader.Localization.Strings_en_GB.PrintDebugInfo_3, new object[0]);

                Log.Debug(info.ToString());

                // Length is cleared before Capacity because a StringBuilder capacity cannot be set
                // below its current length.
                info.Length = 0;
                info.Capacity = 0;
                info = null;
            }
        }

        /// <summary>
        /// Writes nothing unless debug logging is on and a preset is selected.
        /// </summary>
        private void LogPreset()
        {
            if (!Log.IsDebugEnabled)
                return;

            Preset pr = SelectedPreset();
            
            if (pr == null)
                return;

            Log.Debug(string.Format(DVDYoutubeDownloader.Localization.Strings_en_GB.CheckPreset_3, pr.AsString()));
        }
        
        private bool CheckItemForStart(DliItem item, bool showMessages)
        {
            // Only Ready, Paused and PreReady entries can start, and an entry without readable
            // info is also rejected.
            if (item.State != DliItem.ItemState.Ready &&
                item.State != DliItem.ItemState.Paused &&
                item.State != DliItem.ItemState.PreReady)
            {
                return false;
            }
            DliItemInfo info;
            if (!DownloadHelpers.TryGetItemInfo(item, out info))
            {
                return false;
            }

            if (item.IsMultiItem)
            {
                // A multi-item with no checked sub-items has nothing to download, so it is
                // refused, with a message box only when showMessages is true.
                if (info.CheckedSubItems.Count == 0)
                {
                    if (showMessages)
                    {
                        MessageBoxEx.Show(this,
                            string.Format(Strings.RetryItemUnknownFormat,
                            Strings.PresetNotEnoughBitrate, Strings.SourceOutOfValidBitrate), Strings.RetrySingularItemTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    return false;
                }
            }

            return true;
        }

        private double GetSelectedDuration()
        {
            double duration = 0;

            foreach (DliItem item in downloadView.Items)
            {
                // An entry counts if it is selected in the view or is already in queuedItems.
                if (!item.Selected && !queuedItems.Contains(item))
                    continue;

                // A multi-item adds the duration of its selected videos instead of its own total
                // Duration.
                if (item.IsMultiItem)
                    duration += (item.UserData as DliItemInfo).SelectedVideosDuration;
                else
                    duration += item.Duration;
            }

            return duration;
        }
    }
}
