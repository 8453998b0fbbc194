/*
 * Runs a queue of download items on one background worker thread, detecting media info for each
 * item and then downloading, post-processing and reporting through delegate callbacks. AddTask and
 * ResumeItem enqueue an item and call Start, which spawns WorkerThread only when no worker is
 * alive. WorkerThread takes items from the front of the list, expands multi-items into their
 * selected sub-items, and hands each one to ProcessItem, which runs DetectItem and then
 * DownloadItem or ResumeDownload. The shared State field carries each step's outcome to the next,
 * while the myStop flag and myPausedEvent let Stop, RemoveTask and PauseItem end the worker
 * between or during steps. myLock guards the item list, and the two text buffers and myExitEvent
 * are static, so every instance shares them.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using System.Text;
using AlnoZa.Utils;
using AlnoZa.Resources;
using AlnoZa.Controls;
using AlnoZa.VideoUtils;
using AlnoZa.AppFxApi;

namespace FreeAllDownload
{
    /// <summary>
    /// Callbacks are raised on the worker thread, or on the short-lived helper threads, never on
    /// the caller's thread, and are skipped once a stop has been requested.
    /// </summary>
    public class PlaylistDownloadHelper
    {
        /// <summary>
        /// Outcome of the latest step for the current item. DetectItem sets the detection values.
        /// WaitForDownload moves DetectionSucceeded to a DownloadVideo value, and any other
        /// starting value to a DownloadAudio value. Later steps branch on this field.
        /// </summary>
        public enum State
        {
            Initialization,
            DetectionFailed,
            DetectionSucceeded,
            DownloadVideoFailed,
            DownloadVideoSuccessful,
            DownloadAudioFailed,
            DownloadAudioSucceeded,
            ConversionFailed,
            ConversionSucceeded
        }
        /// <summary>
        /// Detect and ReDetect end processing after detection (see IsDetection). ReDetect also
        /// re-adds the job and queries again even when the item's streams are already known.
        /// DownloadOnlyFailed additionally processes unchecked playlist sub-items whose state is
        /// Failed.
        /// </summary>
        public enum Mode
        {
            Detect,
            Download,
            DownloadOnlyFailed,
            ReDetect
        }

        /// <summary>
        /// Capacity of the media-info buffer, also passed to the query call as its maximum size.
        /// </summary>
        private const int MAX_SIZE_HTML = 16000;
        /// <summary>
        /// Capacity of the buffer that addJob_raw fills, passed along as its maximum size.
        /// </summary>
        private const int MAX_SIZE_STREAMS = 4000;
        private PropsProvider myProvider;
        private string myExtension;
        private Thread myThread;
        private bool myStop;
        /// <summary>
        /// Position of the current sub-item within the playlist's SubItems, or 0 for a single item;
        /// sent with every per-item callback.
        /// </summary>
        private uint myIndex;
        /// <summary>
        /// Id reported to callbacks: taken from the top-level item, and overwritten by AddJob only
        /// for items that are not part of a playlist.
        /// </summary>
        private ulong myTaskID;
        private DliItem myCurrentTask;
        private ILogWriter myLog;
        /// <summary>
        /// Static, so all instances share it. The watchdog may set it to null, so it is reached
        /// through GetHtmlBuffer.
        /// </summary>
        private static StringBuilder htmlBuffer = new StringBuilder(MAX_SIZE_HTML);
        private static StringBuilder streamsBuffer = new StringBuilder(MAX_SIZE_STREAMS);

        private bool mIsVideoOnly;
        private bool mIsFinished;
        private bool myIsConversionNeeded;
        /// <summary>
        /// Reset by Start and signaled by Stop and by pausing. DetectItem returns at once while it
        /// is signaled.
        /// </summary>
        private ManualResetEvent myPausedEvent;
        /// <summary>
        /// Static and initially signaled. DetectItem resets it while a detection runs and sets it
        /// again on each exit path, so a detection in any instance waits while another holds it
        /// reset.
        /// </summary>
        private static ManualResetEvent myExitEvent = new ManualResetEvent(true);
        private List<DliItem> myItems;
        private object myLock;
        /// <summary>
        /// Created disarmed. DetectItem disarms it before a query and arms it for a single 30 s
        /// shot afterwards, so the HTML buffer is released only after 30 s without a detection.
        /// </summary>
        private System.Threading.Timer myWatchDogTimer;

        public State state;

        public delegate void OnErrorEventHandler(ulong taskID, int error, uint index);

        public OnErrorEventHandler errorEventHandler;

        public delegate void OnProgressEventHandler(ulong taskID, double progress, uint index);

        public OnProgressEventHandler progressEventHandler;

        public delegate void OnCompletedEventHandler(ulong taskID, uint index);

        public OnCompletedEventHandler downloadCompletedEventHandler;

        public delegate void OnDetectCompletedEventHandler(ulong taskID, uint index, object data);

        public OnDetectCompletedEventHandler detectCompletedEventHandler;

        public delegate void OnPlaylistCompletedEventHandler(ulong taskID);

        public OnPlaylistCompletedEventHandler playlistCompletedEventHandler;

        public delegate void OnFullCompleteEventHandler();

        public OnFullCompleteEventHandler fullCompleteEventHandler;

        public Mode mode { get; set; }

        /// <summary>
        /// Starts in Download mode with mIsFinished true, so IsFinished reports true before any
        /// task is added. The watchdog is created with an Infinite due time and period, so it does
        /// not fire yet.
        /// </summary>
        public PlaylistDownloadHelper(PropsProvider provider, string sExtention, ILogWriter log, bool bIsConversionNeeded)
        {
            myProvider = provider;
            myExtension = sExtention;
            myLog = log;
            myIsConversionNeeded = bIsConversionNeeded;

            downloadCompletedEventHandler = null;
            progressEventHandler = null;

            myItems = new List<DliItem>();

            myPausedEvent = new ManualResetEvent(false);

            myStop = false;

            state = State.Initialization;

            mIsFinished = true;

            mode = Mode.Download;

            myLock = new object();

            myWatchDogTimer = new System.Threading.Timer(WatchDogCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// A position of 0 or more inserts at that index (0 puts the item first, as ResumeItem
        /// does), and List.Insert throws for an index past the end. A negative position appends.
        /// Start runs under the lock; if a worker is already alive it returns false, and the
        /// running loop picks up the new item.
        /// </summary>
        public void AddTask(DliItem data, int position = -1)
        {
            lock (myLock)
            {
                if (position >= 0)
                    myItems.Insert(position, data);
                else
                    myItems.Add(data);

                Start();
            }
        }

        /// <summary>
        /// Runs on its own thread so RemoveTask returns without blocking. It polls every 100 ms
        /// until a stopped worker has exited, then restarts if items remain, or marks the queue
        /// finished.
        /// </summary>
        private void ContinueAfterRemove(object e)
        {
            DliItem item = e as DliItem;
            if (item == null)
                return;

            // Waiting is needed only when a stop was requested, which RemoveTask does when the
            // removed item was the current one. Otherwise the old worker keeps running and the
            // Start below returns false.
            if (myStop == true && myThread != null)
            {
                while (myThread.IsAlive)
                    Thread.Sleep(100);
            }

            if (myItems.Count > 0)
                Start();
            else
                mIsFinished = true;
        }

        /// <summary>
        /// When the item is the one being processed, the worker is asked to stop and the item's
        /// dlhpr job is removed by its id. The item's UserData must be a DliItemInfo. An item that
        /// is still queued is simply dropped from the list; the current item was already taken off
        /// it by GetNewPlaylistTask, so the Remove finds nothing for it.
        /// </summary>
        public void RemoveTask(DliItem it)
        {
            lock (myLock)
            {
                if (myCurrentTask == it)
                {
                    Stop();
                    dlhpr.dlhpr_removeJob((it.UserData as DliItemInfo).Id);
                    myCurrentTask = null;
                }

                myItems.Remove(it);
            }

            Thread thread = new Thread(new ParameterizedThreadStart(ContinueAfterRemove));
            thread.Start(it);
        }

        /// <summary>
        /// Requests a stop without waiting for the worker to end. Then, for each queued item,
        /// removes its dlhpr job; an Id of 0 means AddJob has not yet run for that item, so there
        /// is no job to remove.
        /// </summary>
        public void RemoveAllTasks()
        {
            lock (myLock)
            {
                Stop();
                foreach (DliItem task in myItems)
                {
                    DliItemInfo info = task.UserData as DliItemInfo;
                    if (info.Id > 0)
                    {
                        dlhpr.dlhpr_removeJob(info.Id);
                    }

                    myCurrentTask = null;
                }
                myCurrentTask = null;

                myItems.Clear();
            }

            mIsFinished = true;
        }

        public bool IsFinished
        {
            get
            {
                return mIsFinished;
            }
        }

        /// <summary>
        /// Returns false while a worker thread is alive. Otherwise it clears the stop flag and
        /// resets myPausedEvent, which Stop leaves signaled; without the reset, DetectItem would
        /// return at once for every item of the new run.
        /// </summary>
        public bool Start()
        {
            if (myThread != null)
            {
                if (myThread.IsAlive)
                {
                    return false;
                }
            }
            myStop = false;
            myPausedEvent.Reset();
            myThread = new Thread(new ThreadStart(WorkerThread));
            myThread.Start();
            return true;
        }

        /// <summary>
        /// Sets the cooperative stop flag first, then aborts a worker that is still alive.
        /// </summary>
        public bool StopImmediatly()
        {
            Stop();
            if (myThread != null)
            {
                if (myThread.IsAlive)
                {
                    myThread.Abort();
                }
            }
            return true;
        }

        /// <summary>
        /// Stopping is cooperative: the flag is checked at loop and step boundaries, and signaling
        /// myPausedEvent releases DetectItem's wait. The method does not wait for the thread and
        /// always returns true.
        /// </summary>
        public bool Stop()
        {
            myStop = true;
            myPausedEvent.Set();
            myLog.Debug("Stoping job: " + myStop);
            return true;
        }

        /// <summary>
        /// Runs on a helper thread started by PauseItem. It stops the worker, polls until the
        /// worker has exited, and then removes the paused item from the queue and restarts the
        /// worker if other items remain. It relies on myThread having been created by an earlier
        /// Start.
        /// </summary>
        private void WorkerThreadPaused(object e)
        {
            DliItem item = e as DliItem;
            if (item == null)
                return;

            myStop = true;
            myPausedEvent.Set();

            while (myThread.IsAlive)
                Thread.Sleep(100);

            lock (myLock)
            {
                myItems.Remove(item);

                if (myItems.Count > 0)
                    this.Start();
            }
        }

        /// <summary>
        /// Pauses the stage that is running: the audio id is non-zero only once the audio stage has
        /// started, so it takes precedence over the video id. An id of 0 yields -1 without a call.
        /// A zero result from pauseDownload stops the worker on a helper thread; any other result
        /// is logged and returned unchanged.
        /// </summary>
        public int PauseItem(DliItem it)
        {
            int errorCode = 0;

            DliItemInfo info = it.UserData as DliItemInfo;

            uint code = info.DownloadAudioId > 0 ? info.DownloadAudioId : info.DownloadVideoId;

            if (code <= 0)
                errorCode = -1;
            else
                errorCode = dlhpr.pauseDownload(code);

            if (errorCode == 0)
            {
                Thread thread = new Thread(new ParameterizedThreadStart(WorkerThreadPaused));
                thread.Start(it);
            }
            else
            {
                myLog.Debug("Force pause from PauseItem (" + code + ") returned " + errorCode);
            }

            return errorCode;
        }

        /// <summary>
        /// Queues the item at the front. Because its Progress is above zero, ProcessItem then calls
        /// ResumeDownload rather than starting over. The returned warning is always 0.
        /// </summary>
        public int ResumeItem(DliItem it)
        {
            int warning = 0;

            AddTask(it, 0);

            return warning;
        }

        /// <summary>
        /// Creates a new buffer when the watchdog has dropped it or when it holds no text.
        /// Otherwise it returns the shared instance, so earlier contents stay until the next native
        /// call overwrites them.
        /// </summary>
        private StringBuilder GetHtmlBuffer()
        {
            if (htmlBuffer == null || htmlBuffer.Length == 0)
                htmlBuffer = new StringBuilder(MAX_SIZE_HTML);

            return htmlBuffer;
        }

        /// <summary>
        /// Runs on a thread-pool thread 30 s after a detection ends. It shrinks and drops the
        /// static buffer and forces a collection. It locks the same instance a running detection
        /// locks, so the buffer cannot be dropped in the middle of a query.
        /// </summary>
        private void WatchDogCallback(object e)
        {
            if (htmlBuffer == null)
                return;

            lock (htmlBuffer)
            {
                htmlBuffer.Length = 0;
                htmlBuffer.Capacity = 1;
                htmlBuffer = null;

                GC.Collect();
            }
        }

        /// <summary>
        /// Dequeues the head of the list under the lock and returns null when the list is empty.
        /// Taking the item off the list here is why RemoveTask's Remove does nothing for the
        /// current item.
        /// </summary>
        private DliItem GetNewPlaylistTask()
        {
            DliItem newTask = null;
            lock (myLock)
            {
                if (myItems.Count > 0)
                {
                    newTask = myItems[0];
                    myItems.Remove(newTask);
                }
            }

            return newTask;
        }

        /// <summary>
        /// Even when addJob_raw reports an error, the url type and job id it left behind are
        /// stored, and the error is only logged. The stream text it writes into streamsBuffer is
        /// not read here.
        /// </summary>
        private int AddJob(DliItem item)
        {
            DliItemInfo info = item.UserData as DliItemInfo;
            int urlType = 0;
            uint streamsLength = 0;

            if (myLog != null)
                myLog.Debug("Adding job for " + item.Url);

            uint jobId = 0;
            streamsBuffer.Length = 0;

            int error = dlhpr.addJob_raw(item.Url, streamsBuffer, (uint)MAX_SIZE_STREAMS, ref urlType, ref streamsLength, ref jobId);
            if (error != 0)
                myLog.Error("Adding job failed with error " + error);

            info.UrlType = urlType;
            info.Id = jobId;

            // Playlist sub-items keep the playlist's id in myTaskID, so their callbacks are
            // grouped under the playlist.
            if (!info.BelongsToPlaylist)
                myTaskID = jobId;

            return (int)jobId;
        }

        /// <summary>
        /// Processes top-level items until the list is empty, a stop is requested, or the dequeue
        /// returns null. Because the count is checked on each pass, items added while the worker
        /// runs are picked up without a new Start.
        /// </summary>
        private void WorkerThread()
        {
            mIsFinished = false;

            while (myItems.Count > 0)
            {
                if (myStop == true)
                {
                    myLog.Debug("Stop requested, leaving the worker thread");
                    break;
                }

                myCurrentTask = GetNewPlaylistTask();
                if (myCurrentTask == null)
                    break;
                // The top-level item's UserData must be a DliItemInfo; its Id is the id reported
                // for all of its sub-items, unless AddJob overwrites it.
                myTaskID = (myCurrentTask.UserData as DliItemInfo).Id;
                myIndex = 0;

                if (myCurrentTask.IsMultiItem == true)
                {
                    DliItemInfo info = myCurrentTask.UserData as DliItemInfo;
                    if (info != null && info.CheckedSubItems != null)
                    {
                        info.StartDownloadTime = DateTime.Now;

                        foreach (DliItem subItem in info.SubItems)
                        {
                            // A stop request during a playlist returns at once, so the completion
                            // callbacks and the bookkeeping after the loop are not reached.
                            if (myStop == true)
                                return;

                            // A sub-item runs when it is checked, or when it failed earlier and
                            // the mode is DownloadOnlyFailed. For example, an unchecked failed
                            // sub-item is skipped in Download mode but retried in
                            // DownloadOnlyFailed mode.
                            if (!subItem.Checked && !(subItem.State == DliItem.ItemState.Failed && mode == Mode.DownloadOnlyFailed))
                                continue;

                            // IndexOf returns the first matching position, which is also the index
                            // sent to the callbacks for this sub-item.
                            myIndex = (uint)info.SubItems.IndexOf(subItem);
                            ProcessItem(subItem);
                        }
                    }

                    // Raised whenever the playlist loop was not stopped, even when no sub-item was
                    // processed.
                    if (!myStop && playlistCompletedEventHandler != null)
                        playlistCompletedEventHandler(myTaskID);
                }
                else
                {
                    ProcessItem(myCurrentTask);
                }
            }

            mIsFinished = true;

            // The final callback is raised only after a run that was not stopped and not in a
            // detection mode.
            if (!myStop && !IsDetection() && fullCompleteEventHandler != null)
                fullCompleteEventHandler();

            myCurrentTask = null;
        }

        private bool IsDetection()
        {
            return mode == Mode.Detect || mode == Mode.ReDetect;
        }

        /// <summary>
        /// Already completed items and stop requests end the method before any work. The decision
        /// after DetectItem relies on the state it left: DetectionSucceeded is also set when
        /// detection was skipped because the streams were already known. If DetectItem returned
        /// early on the paused event, state is not updated.
        /// </summary>
        private void ProcessItem(DliItem e)
        {
            if (e.State == DliItem.ItemState.Completed)
                return;

            if (myStop == true)
                return;

            myLog.Debug("Detecting playlist");
            DetectItem(e);

            if (IsDetection() == false && state == State.DetectionSucceeded)
            {
                // A positive Progress means a download was started before, so its dlhpr download
                // is resumed instead of starting a new one.
                if (e.Progress > 0f)
                    ResumeDownload(e);
                else
                    DownloadItem(e);

                return;
            }

            if (state != State.DetectionSucceeded)
            {
                myLog.Debug("Completion hack for " + e.Url);
            }
        }

        /// <summary>
        /// The callback is skipped after a stop, but DetectionFailed is always stored, which keeps
        /// ProcessItem from downloading. The codes passed in this file are the converted component
        /// error, 100 for exceptions, 101 for an error found in the media info, and 103 for parse
        /// failures or no streams.
        /// </summary>
        private void ReportDetectionError(int error)
        {
            if (errorEventHandler != null && !myStop)
                errorEventHandler(myTaskID, error, myIndex);

            state = State.DetectionFailed;
        }

        /// <summary>
        /// Index 0 of the handle array means the paused or stop event is signaled, and then the
        /// method returns without touching state or myExitEvent. Otherwise the exit event is held
        /// reset until one of the set calls below. Media info is queried only in ReDetect mode or
        /// when the item's streams are not yet known, and every failure path sets the exit event
        /// again before it returns.
        /// </summary>
        private void DetectItem(DliItem e)
        {
            WaitHandle[] handles = new WaitHandle[2];
            handles[0] = myPausedEvent;
            handles[1] = myExitEvent;

            if (WaitHandle.WaitAny(handles) == 0)
                return;

            myExitEvent.Reset();
            myLog.Debug("Starting detection");

            DliItemInfo info = e.UserData as DliItemInfo;

            if (mode == Mode.ReDetect || !info.ItemsReadyToDownload)
            {
                // A job is added only when the item has none yet (Id 0) or when ReDetect asks for
                // fresh data.
                if ((info != null && info.Id == 0) || mode == Mode.ReDetect)
                    AddJob(e);

                // The watchdog is disarmed before the buffer is used, so a pending callback from
                // an earlier detection cannot drop it mid-query.
                myWatchDogTimer.Change(Timeout.Infinite, Timeout.Infinite);

                lock (GetHtmlBuffer())
                {
                    DliItem _task = new DliItem(e.Url);
                    string errorMarker = "\"error\":";

                    try
                    {
                        myLog.Debug("Requesting media info");
                        Main.WriteExtraDebugLogDBG("Requesting media info", e);

                        int error = dlhpr.getMediaUrlInfo_raw(info.Id, GetHtmlBuffer(), (uint)MAX_SIZE_HTML);

                        Main.WriteExtraDebugLogDBG("", e);
                        myLog.Debug("Media info request returned");

                        // LastError is stored even on success, through the same conversion used
                        // for failures.
                        info.LastError = VssErrCodes.ComponentErrorToInternalError((uint)error);

                        if (error != 0)
                        {
                            myLog.Error("Getting media info failed with error " + error);

                            // TrimStart removes any leading characters from the marker's character
                            // set, not the marker as a whole. For a buffer holding "error":"Not
                            // found"} the result is Not found"} and then Not found" and, after the
                            // quote trims, Not found.
                            if (GetHtmlBuffer().ToString().Contains(errorMarker))
                            {
                                string message = GetHtmlBuffer().ToString().TrimStart(errorMarker.ToCharArray()).TrimEnd("}".ToCharArray());
                                message = message.TrimStart(new char[] { '"' }).TrimEnd(new char[] { '"' });
                                info.LastErrorMessage = Functions.Utf8ToUnicode(message);
                            }

                            ReportDetectionError((int)info.LastError);
                            myExitEvent.Set();
                            return;
                        }
                    }
                    catch (Exception ex)
                    {
                        myLog.Error("Exception in DetectItem: " + ex.ToString());
                        ReportDetectionError(100);
                        myExitEvent.Set();
                        return;
                    }

                    // The subtitle URLs arrive as newline-separated text in a buffer of up to 4096
                    // characters; empty lines are dropped by the split.
                    uint ccUrlsSize = 4096;
                    StringBuilder ccUrls = new StringBuilder((int)ccUrlsSize);
                    if (myProvider.GetBool(Main.PN.DownloadSubtitles.ToString()))
                    {
                        if (dlhpr.getCcUrls(info.Id, ccUrls, ccUrlsSize) == 0)
                            info.CcUrls = ccUrls.ToString().Split("\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    }

                    // The detection job is removed once its info has been read. A failure to
                    // remove it is only logged, so detection continues.
                    try
                    {
                        Main.WriteExtraDebugLogDBG("Removing detection job", e);
                        dlhpr.dlhpr_removeJob(info.Id);
                        Main.WriteExtraDebugLogDBG("", e);
                    }
                    catch (Exception ex)
                    {
                        myLog.Error("Exception while removing the detection job: " + ex.ToString());
                    }

                    // The query can succeed and still return an error object; it is extracted the
                    // same way but kept without the UTF-8 conversion, and reported as 101.
                    if (GetHtmlBuffer().ToString().Contains(errorMarker))
                    {
                        string message = GetHtmlBuffer().ToString().TrimStart(errorMarker.ToCharArray()).TrimEnd("}".ToCharArray());
                        message = message.TrimStart(new char[] { '"' }).TrimEnd(new char[] { '"' });
                        info.LastErrorMessage = message;
                        ReportDetectionError(101);
                        myExitEvent.Set();
                        return;
                    }

                    string mediaInfo = GetHtmlBuffer().ToString();
                    // A fresh PropsProvider receives the parsed fields. Each key is read only when
                    // present, so missing fields keep the empty or zero defaults.
                    PropsProvider props = new PropsProvider((IPropsReader)null);
                    VideoInfoDeserializer deserializer = new VideoInfoDeserializer(props);
                    uint parseError = deserializer.parse(mediaInfo);
                    if (parseError != 0)
                    {
                        myLog.Error("Parsing media info failed with error " + parseError.ToString() + ": " + deserializer.getLastError());
                        ReportDetectionError(103);
                        myExitEvent.Set();
                        return;
                    }

                    int duration = 0;
                    string thumbnail = "";
                    string title = "";
                    string owner = "";
                    string cookies = "";
                    string uploadDate = "";

                    if (props.ContainsKey("duration"))
                        duration = props.Get<int>("duration", 0);
                    if (props.ContainsKey("thumbnail"))
                        thumbnail = props.Get<string>("thumbnail", "");
                    if (props.ContainsKey("title"))
                        title = props.Get<string>("title", "");
                    if (props.ContainsKey("cookies"))
                        cookies = props.Get<string>("cookies", "");
                    if (props.ContainsKey("owner"))
                        owner = props.Get<string>("owner", "");
                    if (props.ContainsKey("upload_date"))
                        uploadDate = props.Get<string>("upload_date", "");

                    DateTime parsedDate;
                    // An upload date that cannot be parsed is kept as text, with quotes stripped
                    // and slashes and dots turned into hyphens.
                    if (DownloadUtils.TryParseUploadDate(uploadDate, out parsedDate))
                    {
                        info.UploadDate = parsedDate;
                    }
                    else
                    {
                        uploadDate = uploadDate.Replace("\"", "");
                        uploadDate = uploadDate.Replace("'", "");
                        uploadDate = uploadDate.Replace("/", "-");
                        uploadDate = uploadDate.Replace(".", "-");
                        info.UploadDateStr = uploadDate;
                    }

                    info.Cookies = cookies;
                    info.StreamDefs = deserializer.m_vStreams;

                    if (deserializer.m_vStreams.Count == 0)
                    {
                        myLog.Error("No streams were found");
                        ReportDetectionError(103);
                        myExitEvent.Set();
                        return;
                    }

                    info.FullDownloadMode = true;

                    // Streams are numbered 1, 2, 3… in list order, overwriting any id the parser
                    // set. The download steps later look up info.SelectedItemFileId among these
                    // ids through GetStreamDefById.
                    uint streamId = 1;
                    foreach (VssHelpers.StreamDef streamDef in info.StreamDefs)
                    {
                        streamDef.Id = (ulong)streamId++;
                    }

                    // The detected metadata goes onto a new item that shares the same info object
                    // and is passed as the callback's data. The queued item e does not receive the
                    // title or duration here.
                    _task.Title = title;
                    _task.Duration = duration;
                    _task.User = owner;
                    _task.ThumbnailUrl = thumbnail;
                    _task.UserData = info;
                    info.ItemsReadyToDownload = true;

                    // A thumbnail is fetched only when the queued item has none yet.
                    if (myStop == false && e.Thumbnail == null)
                    {
                        DownloadUtils.LoadThumbnailAsync(_task);
                    }

                    if (detectCompletedEventHandler != null && myStop == false)
                        detectCompletedEventHandler(myTaskID, myIndex, _task);
                }

                // Arms the watchdog for one shot 30 000 ms from now (the period is Infinite).
                myWatchDogTimer.Change(30000, Timeout.Infinite);
            }

            // Also reached when the query was skipped because the streams were already known.
            state = State.DetectionSucceeded;
            myExitEvent.Set();
            myLog.Debug("Detection finished");
        }

        /// <summary>
        /// Resumes the stage that was running: the audio id is non-zero only once the audio stage
        /// had started.
        /// </summary>
        private void ResumeDownload(DliItem e)
        {
            DliItemInfo info = e.UserData as DliItemInfo;
            int error = 0;
            // The loop repeats while the result is positive and retries remain. 7 gives at most 8
            // calls: the first one plus 7 retries. Zero and negative results end the loop at once.
            int retries = 7;
            uint downloadId;

            do
            {
                downloadId = info.DownloadAudioId > 0 ? info.DownloadAudioId : info.DownloadVideoId;
                error = dlhpr.resumeDownload(downloadId);
            }
            while (error > 0 && retries-- > 0);

            if (error != 0)
            {
                myLog.Debug("Resuming download (" + downloadId + ") returned " + error);
                if (!myStop && errorEventHandler != null)
                    errorEventHandler(myTaskID, error, myIndex);
                return;
            }

            info.StartDownloadTime = DateTime.Now;
            myLog.Debug("Download resumed");
            // With the audio id set, state is moved to DownloadVideoSuccessful, so WaitForDownload
            // tracks the audio id and records a DownloadAudio result.
            if (info.DownloadAudioId > 0)
                state = State.DownloadVideoSuccessful;
            WaitForDownload(e);

            // The audio id is 0 unless the audio stage had started. In that case the video part
            // had already finished, so post-processing runs only when only the video part was resumed.
            if (info.DownloadAudioId <= 0)
            {
                VssHelpers.StreamDef streamDef = VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId);

                if (!myIsConversionNeeded && state == State.DownloadVideoSuccessful && streamDef.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
                    error = ConvertToAudio(e);

                if (myStop)
                    return;

                if (state == State.DownloadVideoSuccessful && mIsVideoOnly)
                    error = DownloadAudioAndMerge(e);
            }

            // Completion is reported only without a stop, a failed state or a non-zero error from
            // the post-processing.
            if (!myStop && !IsFailedState(state) && downloadCompletedEventHandler != null && error == 0)
                downloadCompletedEventHandler(myTaskID, myIndex);
        }

        /// <summary>
        /// Starts the selected stream's download into OutputFileNameAfterDownloading with the
        /// detected cookies. The id is stored so that PauseItem and WaitForDownload can use it.
        /// state is DetectionSucceeded on entry, so the wait records a DownloadVideo result.
        /// </summary>
        private void DownloadVideo(DliItem e)
        {
            myLog.Debug("Starting the video download");

            DliItemInfo info = e.UserData as DliItemInfo;
            VssHelpers.StreamDef streamDef = VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId);
            string streamUrl = streamDef.StreamUrl;

            info.DownloadVideoId = dlhpr.download(streamUrl, Functions.UnicodeToByteArray(info.OutputFileNameAfterDownloading), info.Cookies);
            info.StartDownloadTime = DateTime.Now;

            myLog.Debug("Waiting for the video download");
            WaitForDownload(e);

            myLog.Debug("Video download finished");
        }

        /// <summary>
        /// Returns 0 without doing anything when no audio stream is known, which leaves only the
        /// video file. Otherwise it takes the first audio stream and, with the worker state at
        /// DownloadVideoSuccessful, waits on the audio id. Only a DownloadAudioSucceeded result
        /// leads to the merge.
        /// </summary>
        private int DownloadAudioAndMerge(DliItem e)
        {
            myLog.Debug("Downloading the audio stream");

            int error = 0;
            DliItemInfo info = e.UserData as DliItemInfo;
            string audioFileName = "";

            try
            {
                audioFileName = Path.ChangeExtension(FileUtils.GetTempFileName(e.Title, info.OutputFolder, ""), ".m4a");
            }
            catch (Exception ex)
            {
                myLog.Debug("Could not get a temporary audio file name: " + ex.ToString());
            }

            List<VssHelpers.StreamDef> audioStreams = info.GetAudioStreams();
            if (audioStreams.Count <= 0)
                return error;

            VssHelpers.StreamDef audioStream = audioStreams[0];
            string audioUrl = audioStream.StreamUrl;

            // The connection count is set to 2 for the audio stream, replacing the
            // NumberOfConnections value that DownloadItem set.
            dlmgr.dlmgr_setDownloadThreadCount(2u);
            info.DownloadAudioId = dlhpr.download(audioUrl, Functions.UnicodeToByteArray(audioFileName), info.Cookies);

            myLog.Debug("Waiting for the audio download");
            WaitForDownload(e);

            if (state != State.DownloadAudioSucceeded)
                return error;

            // The downloaded video is moved to a temporary .mp4 file, because uniteStreams writes
            // its result under the original output name.
            string videoFileName = Path.ChangeExtension(FileUtils.GetTempFileName(e.Title, info.OutputFolder, ""), ".mp4");
            uint moveTries = 0;

            while (true)
            {
                try
                {
                    if (File.Exists(videoFileName))
                        File.Delete(videoFileName);

                    File.Move(info.OutputFileNameAfterDownloading, videoFileName);
                    break;
                }
                catch (IOException ex)
                {
                    if (myLog != null)
                        myLog.Warning("Could not move " + info.OutputFileNameAfterDownloading + ": " + ex.Message);

                    // A move that keeps failing is retried every 300 ms until 800 failures, about
                    // 240 seconds, and then abandoned.
                    if (++moveTries > 800)
                    {
                        if (myLog != null)
                            myLog.Error("Giving up moving " + info.OutputFileNameAfterDownloading + ": " + ex.Message);
                        break;
                    }

                    Thread.Sleep(300);
                }
            }

            // A non-zero result is reported through errorEventHandler and returned, which keeps
            // the caller from raising the completion callback. The temporary files are removed in
            // either case.
            error = mmconv.uniteStreams(videoFileName, audioFileName, info.OutputFileNameAfterDownloading);
            myLog.Debug("Streams united");

            if (error != 0 && !myStop && errorEventHandler != null)
                errorEventHandler(myTaskID, error, myIndex);

            try
            {
                if (File.Exists(videoFileName))
                    File.Delete(videoFileName);

                if (File.Exists(audioFileName))
                    File.Delete(audioFileName);
            }
            catch (IOException ex)
            {
                if (myLog != null)
                    myLog.Error("Could not delete temporary files: " + ex.Message);
            }

            return error;
        }

        /// <summary>
        /// Moves the downloaded file to a temporary .tmp name and converts it back into the
        /// original output name, so the final file keeps the name the user sees. A move failure is
        /// only logged, and the conversion is still attempted.
        /// </summary>
        private int ConvertToAudio(DliItem e)
        {
            myLog.Debug("Converting to audio");

            int error = 0;
            DliItemInfo info = e.UserData as DliItemInfo;
            string tempFileName = "";

            try
            {
                tempFileName = Path.ChangeExtension(FileUtils.GetTempFileName(e.Title, info.OutputFolder, ""), ".tmp");
            }
            catch (Exception ex)
            {
                myLog.Debug("Could not get a temporary file name: " + ex.ToString());
            }

            try
            {
                if (File.Exists(tempFileName))
                    File.Delete(tempFileName);

                File.Move(info.OutputFileNameAfterDownloading, tempFileName);

                // Clears any file left under the output name, so the converter writes into a free
                // path.
                if (File.Exists(info.OutputFileNameAfterDownloading))
                    File.Delete(info.OutputFileNameAfterDownloading);
            }
            catch (IOException ex)
            {
                if (myLog != null)
                    myLog.Error("Could not prepare the conversion: " + ex.Message);
            }

            error = mmconv.audioConvRaw(tempFileName, info.OutputFileNameAfterDownloading);
            myLog.Debug("Conversion finished");

            if (error != 0)
            {
                if (myLog != null)
                    myLog.Error("Audio conversion failed with error " + error);

                if (!myStop && errorEventHandler != null)
                    errorEventHandler(myTaskID, error, myIndex);
            }

            try
            {
                if (File.Exists(tempFileName))
                    File.Delete(tempFileName);
            }
            catch (IOException ex)
            {
                if (myLog != null)
                    myLog.Error("Could not delete the temporary file: " + ex.Message);
            }

            return error;
        }

        /// <summary>
        /// Returns 0 once OutputFileNameAfterDownloading is set, or -1 when the download is skipped
        /// because a converted file already exists. In that case the completion callback has
        /// already been raised.
        /// </summary>
        private int PrepareOutputFileName(DliItem e)
        {
            string downloadFileName = "";
            DliItemInfo info = e.UserData as DliItemInfo;
            // Only playlist sub-items get a number in their file name, taken from the top-level
            // item; -1 is passed for all others.
            int index = info.BelongsToPlaylist ? (myCurrentTask.UserData as DliItemInfo).IndexToAddToFileName : -1;

            downloadFileName = DownloadUtils.MakeOutputFileName(myProvider, e, myExtension, index, false);

            if (string.IsNullOrEmpty(info.OutputFolder))
                info.OutputFolder = myProvider.GetString(Defs.PN.OutputFolder.ToString());

            if (!Directory.Exists(info.OutputFolder))
            {
                try
                {
                    Directory.CreateDirectory(info.OutputFolder);
                }
                catch (Exception ex)
                {
                    myLog.Debug("Could not create the folder " + info.OutputFolder + ": " + ex.ToString());
                    // If the chosen folder cannot be created, the item falls back to the
                    // configured default output folder.
                    info.OutputFolder = myProvider.GetString(Defs.PN.OutputFolder.ToString());
                }
            }

            downloadFileName = Path.Combine(info.OutputFolder, downloadFileName);

            // Built with the last argument true, unlike the download name above; it is the name
            // checked by the SkipDownloading option.
            string convertedFileName = DownloadUtils.MakeOutputFileName(myProvider, e, myExtension, index, true);
            convertedFileName = Path.Combine(info.OutputFolder, convertedFileName);

            if (myProvider.GetBool(Main.PN.SkipDownloading.ToString()) && File.Exists(convertedFileName))
            {
                info.OutputFileNameAfterDownloading = convertedFileName;
                info.OutputFileNameAfterConversion = convertedFileName;

                if (!myStop && downloadCompletedEventHandler != null)
                    downloadCompletedEventHandler(myTaskID, myIndex);

                return -1;
            }

            // Unless overwriting is enabled, an existing file causes an index to be appended to
            // the name. The path length is adjusted after that step, so the final name can differ
            // from the checked one.
            if (!myProvider.GetBool(Main.PN.OverrideExistingFiles.ToString()) && File.Exists(downloadFileName))
                downloadFileName = FileUtils.AppendIndexToFileName(downloadFileName);

            downloadFileName = FileUtils.MakeCorrectPathLenght(downloadFileName);
            info.OutputFileNameAfterDownloading = downloadFileName;

            return 0;
        }

        /// <summary>
        /// Does nothing when detection produced no stream definitions. Any exception is logged and
        /// swallowed, so the worker moves on to the next item.
        /// </summary>
        private void DownloadItem(DliItem e)
        {
            myLog.Debug("Starting the download");

            try
            {
                int connections = myProvider.GetInt(Main.PN.NumberOfConnections.ToString());
                dlmgr.dlmgr_setDownloadThreadCount((uint)connections);

                DliItemInfo info = e.UserData as DliItemInfo;

                if (info.StreamDefs != null && info.StreamDefs.Count > 0)
                {
                    VssHelpers.StreamDef streamDef = VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId);
                    // Kept in a field so that a later ResumeDownload can see whether the item
                    // still needs its audio stage.
                    mIsVideoOnly = streamDef.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY;

                    int error = PrepareOutputFileName(e);
                    if (error != 0)
                        return;

                    DownloadVideo(e);

                    if (myStop)
                        return;

                    // When no conversion is requested and the selected stream has the audio
                    // format, the downloaded file is converted to audio in place. A video-only
                    // stream instead gets its audio downloaded and merged. Both steps run only
                    // after a DownloadVideoSuccessful result.
                    if (!myIsConversionNeeded && state == State.DownloadVideoSuccessful && streamDef.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
                        error = ConvertToAudio(e);

                    if (state == State.DownloadVideoSuccessful && mIsVideoOnly)
                        error = DownloadAudioAndMerge(e);

                    if (!myStop && !IsFailedState(state) && downloadCompletedEventHandler != null && error == 0)
                        downloadCompletedEventHandler(myTaskID, myIndex);
                }
            }
            catch (Exception ex)
            {
                if (myLog != null)
                    myLog.Error("Exception in task thread: " + ex.ToString());
            }

            myLog.Debug("Download finished, stopped: " + myStop);
        }

        private bool IsFailedState(State value)
        {
            return value == State.DetectionFailed
                || value == State.DownloadVideoFailed
                || value == State.DownloadAudioFailed
                || value == State.ConversionFailed;
        }

        /// <summary>
        /// Polls the download selected by state until it finishes, fails or is stopped, and
        /// translates the byte counts into percentage progress. When it is entered with
        /// DownloadVideoSuccessful it tracks the audio id; otherwise it tracks the video id.
        /// </summary>
        private void WaitForDownload(object e)
        {
            DliItem item = e as DliItem;
            DliItemInfo info = item.UserData as DliItemInfo;

            bool isAudioDownload = state == State.DownloadVideoSuccessful;
            bool isVideoOnly = VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId).VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY;

            List<VssHelpers.StreamDef> audioStreams = info.GetAudioStreams();
            long audioSize = 0;
            if (audioStreams != null && audioStreams.Count > 0)
                audioSize = (long)audioStreams[0].Size;

            long videoSize = (long)VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId).Size;

            // For video-only items the bar is split between the two stages, with 0.4 shifted from
            // the video share to the audio share. For example, video 60 and audio 40 give a video
            // share of 0.2 and an audio share of 0.8, so the video stage covers 0–20 % and the
            // audio stage 20–100 %.
            double audioShare = (double)audioSize / (double)(audioSize + videoSize) + 0.4;
            double videoShare = (double)videoSize / (double)(audioSize + videoSize) - 0.4;

            uint downloadId = state == State.DownloadVideoSuccessful ? info.DownloadAudioId : info.DownloadVideoId;

            while (true)
            {
                if (myStop)
                {
                    myLog.Debug("Stopped waiting for download " + downloadId);
                    myLog.Debug("Download stopped");
                    return;
                }

                // While the item is marked Paused, the loop sleeps 100 ms and checks again without
                // polling progress.
                if (item.State == DliItem.ItemState.Paused)
                {
                    Thread.Sleep(100);
                    continue;
                }

                long downloaded = 0;
                int error = 0;
                bool finished = false;

                dlhpr.getProgress(downloadId, ref downloaded, ref error, ref finished);

                if (error != 0)
                {
                    if (!myStop && errorEventHandler != null)
                        errorEventHandler(myTaskID, error, myIndex);

                    // DetectionSucceeded on entry means this was the video stage; any other value
                    // marks the audio stage as failed.
                    state = state == State.DetectionSucceeded ? State.DownloadVideoFailed : State.DownloadAudioFailed;
                    return;
                }

                // Progress is sent only while the downloaded size is below the expected size.
                // Items that are not video-only scale the whole bar by the video size alone.
                if (downloaded < (isAudioDownload ? audioSize : videoSize))
                {
                    double progress;
                    if (!isVideoOnly)
                        progress = (double)downloaded / (double)videoSize * 100d;
                    else if (!isAudioDownload)
                        progress = (double)downloaded / (double)videoSize * 100d * videoShare;
                    else
                        progress = (double)downloaded / (double)audioSize * 100d * audioShare + videoShare * 100d;

                    if (!myStop && progressEventHandler != null)
                        progressEventHandler(myTaskID, progress, myIndex);
                }

                if (finished)
                {
                    // No 100 % is sent when the video stage of a video-only item ends, because the
                    // audio stage continues the same bar.
                    if (!myStop && (isAudioDownload || !isVideoOnly) && progressEventHandler != null)
                        progressEventHandler(myTaskID, 100d, myIndex);

                    state = state == State.DetectionSucceeded ? State.DownloadVideoSuccessful : State.DownloadAudioSucceeded;
                    return;
                }

                // Progress is polled every 300 ms.
                Thread.Sleep(300);
            }
        }
    }
}
