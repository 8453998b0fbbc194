/*
 * Downloads queued media items on a single worker thread: each item, or each chosen child of a
 * playlist item, is first detected through the native helper to get its metadata and stream list,
 * then downloaded, with an optional audio conversion or a separate audio stream merged into a
 * video-only file. AddTask, RemoveTask, PauseItem and ResumeItem change the queue under tasksLock
 * and restart the worker, and Stop ends it by setting stopRequested and signalling stopEvent. The
 * worker records its phase in state and reports through the public delegate fields, keyed by
 * taskId and childId. Static events let one detection run at a time across instances and hold
 * streaming downloads until their callbacks fire.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using System.Net;
using AlnoZa.Utils;
using static AlnoZa.Utils.NetUtils;
using AlnoZa.VideoUtils;
using RtmpDownloadDotNet;

namespace FreeAllDownload
{
	public partial class VideoDownloadHelper
	{
		/// <summary>
		/// Selects what a queued task does. Detect and ReDetect only gather media info (see
		/// IsDetectMode). Download detects and then downloads. ReDownloadOnlyFailed also takes
		/// unchecked playlist children whose state is Failed. Resume continues an existing native
		/// job when the item already has a video job id.
		/// </summary>
		public enum Mode
		{
			Detect = 0,
			Download = 1,
			ReDownloadOnlyFailed = 2,
			ReDetect = 3,
			Resume = 4
		}

		/// <summary>
		/// Phase of the item being processed, written by Detect, TrackProgress and the streaming
		/// callbacks and read to choose the next step. TrackProgress moves DetectionSucceeded to
		/// DownloadVideoSuccessful and any later phase to DownloadAudioSucceeded. IsFailedState
		/// treats the four failure values as one group.
		/// </summary>
		public enum State
		{
			Initialization = 0,
			DetectionFailed = 1,
			DetectionSucceeded = 2,
			DownloadVideoFailed = 3,
			DownloadVideoSuccessful = 4,
			DownloadAudioFailed = 5,
			DownloadAudioSucceeded = 6,
			ConversionFailed = 7,
			ConversionSucceeded = 8
		}

		/// <summary>
		/// dSpeed is computed by CalcSpeedLoop: the share of the selected format's Size done since
		/// the last sample, divided by 1024 and scaled to one second.
		/// </summary>
		public delegate void OnCalcDownloadSpeedEventHandler(ulong taskID, ulong childID, double dSpeed);

		public delegate void OnCompletedEventHandler(ulong taskID, ulong childID);

		/// <summary>
		/// data is the DliItem that Detect builds, holding the title, duration, user, thumbnail URL
		/// and the item's own info object.
		/// </summary>
		public delegate void OnDetectCompletedEventHandler(ulong taskID, ulong childID, object data);

		/// <summary>
		/// error is either a native or converted code or one of the fixed values used here: -1, 1,
		/// 100, 101, 103, 4001 and 4002.
		/// </summary>
		public delegate void OnErrorEventHandler(ulong taskID, ulong childID, int error);

		public delegate void OnFullCompleteEventHandler();

		/// <summary>
		/// Receives the playlist's task id; the same signature serves both download completion and
		/// detection completion.
		/// </summary>
		public delegate void OnPlaylistCompletedEventHandler(ulong taskID);

		/// <summary>
		/// progressData is a DownloadProgressData from the streaming callback or a boxed double
		/// percent from TrackProgress, so handlers must check its type.
		/// </summary>
		public delegate void OnProgressEventHandler(ulong taskID, ulong childID, object progressData);

		private partial class QueuedTask
		{
			/// <summary>
			/// Holds the queued DliItem; it is typed object, so readers cast it back before use.
			/// </summary>
			public object Item;

			/// <summary>
			/// Read through currentTask while the task runs, by IsDetectMode, ProcessItem and
			/// Detect.
			/// </summary>
			public Mode TaskMode;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public QueuedTask(DliItem e, Mode m)
			{
				InitializeInstance(this);
				TaskMode = m;
				Item = e;
			}
		}

		/// <summary>
		/// Capacity of the shared media-info buffer; Detect passes the same 16000 to the native
		/// call as the buffer's maximum length.
		/// </summary>
		private const int InfoBufferSize = 16000;

		/// <summary>
		/// Capacity of the job buffer; AddJob passes the matching 4000 as its maximum length.
		/// </summary>
		private const int JobBufferSize = 4000;

		/// <summary>
		/// Preferences read for detection level, connection count, speed limit, output folder and
		/// file naming.
		/// </summary>
		private PropsProvider propsProvider;

		/// <summary>
		/// Passed to BuildOutputFileName as the extension for output names.
		/// </summary>
		private string extension;

		/// <summary>
		/// At most one worker runs per instance: Start creates a new thread only when this one is
		/// null or no longer alive.
		/// </summary>
		private Thread workerThread;

		/// <summary>
		/// Set by Stop and PauseWorker and cleared only by Start. Loops poll it to leave early, and
		/// every event call here is skipped while it is set.
		/// </summary>
		private bool stopRequested;

		/// <summary>
		/// Job id of the item or playlist child now being processed; WorkerLoop sets it per item
		/// and AddJob updates it for playlist children.
		/// </summary>
		private ulong childId;

		/// <summary>
		/// Job id reported as the task: the parent playlist's id for a child, otherwise the item's
		/// own id.
		/// </summary>
		private ulong taskId;

		/// <summary>
		/// The running task, or null between runs; Stop and RemoveTask use it to find the job to
		/// stop.
		/// </summary>
		private QueuedTask currentTask;

		/// <summary>
		/// The playlist child being processed, or null while a standalone item runs; Stop and
		/// OnRtmpOptionsChanged prefer it over currentTask.Item.
		/// </summary>
		private DliItem currentSubItem;

		private ILogWriter logWriter;

		/// <summary>
		/// Static, so all instances share one media-info buffer. Detect locks it, and the release
		/// timer frees it 30 seconds after a detection.
		/// </summary>
		private static StringBuilder infoBuffer;

		/// <summary>
		/// Static buffer that AddJob empties and passes to the native call for each new job.
		/// </summary>
		private static StringBuilder jobBuffer;

		/// <summary>
		/// True when the selected stream has no audio, so a separate audio stream is downloaded and
		/// merged after the video.
		/// </summary>
		private bool isVideoOnly;

		/// <summary>
		/// True while idle. Cleared when WorkerLoop starts and set again when it ends, on an empty
		/// queue, or by RemoveAllTasks.
		/// </summary>
		private bool isFinished;

		/// <summary>
		/// Per-instance stop signal. Start resets it, and Stop and PauseWorker set it, which ends a
		/// Detect waiting at the gate.
		/// </summary>
		private ManualResetEvent stopEvent;

		/// <summary>
		/// Static gate that starts signalled, so one detection runs at a time across all instances.
		/// Detect resets it on entry and sets it again on every way out.
		/// </summary>
		private static ManualResetEvent detectEvent;

		/// <summary>
		/// Static event that a streaming download waits on; completion, failure and Stop set it.
		/// </summary>
		private static ManualResetEvent rtmpEvent;

		/// <summary>
		/// FIFO of pending tasks; AddTask may insert at a position, and DequeueTask takes index 0.
		/// </summary>
		private List<QueuedTask> tasks;

		/// <summary>
		/// Guards tasks. Monitor locks are reentrant, so FindTask can take it again inside
		/// RemoveTask and PauseWorker.
		/// </summary>
		private object tasksLock;

		/// <summary>
		/// Held around native helper calls that create, query or remove jobs, so those calls from
		/// different threads do not interleave.
		/// </summary>
		private object dlhprLock;

		/// <summary>
		/// One-shot timer for ReleaseInfoBuffer, created disabled; Detect disables it while using
		/// the buffer and arms it for 30 seconds afterwards.
		/// </summary>
		private System.Threading.Timer bufferReleaseTimer;

		/// <summary>
		/// Created lazily by GetRtmpManager and released by Close; null until the first streaming
		/// source or plugin check.
		/// </summary>
		private RtmpDownloadMgr rtmpManager;

		public State state;

		/// <summary>
		/// Guards the check-and-create of workerThread in Start; callers such as AddTask hold
		/// tasksLock first and then take this lock.
		/// </summary>
		private object threadLock;

		/// <summary>
		/// Progress percent at the previous speed sample; reset to 0 each time CalcSpeedLoop
		/// starts.
		/// </summary>
		private float lastProgress;

		/// <summary>
		/// Milliseconds between speed samples; also the divisor that scales the sampled amount to
		/// one second.
		/// </summary>
		private int speedInterval;

		/// <summary>
		/// Each handler field is called directly, with no marshalling, from the worker, the
		/// speed-sampling thread or a streaming callback, and only when it is not null.
		/// </summary>
		public OnErrorEventHandler errorEventHandler;

		public OnProgressEventHandler progressEventHandler;

		public OnCalcDownloadSpeedEventHandler calcDownloadSpeedEventHandler;

		public OnCompletedEventHandler downloadCompletedEventHandler;

		public OnDetectCompletedEventHandler detectCompletedEventHandler;

		public OnPlaylistCompletedEventHandler playlistDownloadCompletedEventHandler;

		/// <summary>
		/// Fired instead of the download-completed playlist event when the playlist task ran in
		/// Detect or ReDetect mode.
		/// </summary>
		public OnPlaylistCompletedEventHandler playlistDetectCompletedEventHandler;

		public OnFullCompleteEventHandler fullCompleteEventHandler;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public VideoDownloadHelper(PropsProvider provider, string sExtention, ILogWriter log)
		{
			state = State.Initialization;
			stopEvent = new ManualResetEvent(false);
			tasks = new List<QueuedTask>();
			isFinished = true;
			propsProvider = provider;
			InitializeInstance(this);
			speedInterval = 1000;
			dlhprLock = new object();
			extension = sExtention;
			threadLock = new object();
			tasksLock = new object();
			stopRequested = false;
			logWriter = log;
			// Due time and period of -1 (Timeout.Infinite) keep the timer from firing until Detect
			// arms it.
			bufferReleaseTimer = new System.Threading.Timer(new TimerCallback(ReleaseInfoBuffer), null, -1, -1);
		}

        /// <summary>
        /// A position of 0 puts the task at the head, which ResumeItem uses; a negative position
        /// appends. Start runs while tasksLock is held and does nothing when a worker is already
        /// alive, so the task then waits in the queue.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddTask(DliItem data, Mode mode, int position = -1)
		{
			object e;
			EnterLock(e = tasksLock);
			try
			{
				if (position >= 0)
				{
					tasks.Insert(position, new QueuedTask(data, mode));
				}
				else
				{
					tasks.Add(new QueuedTask(data, mode));
				}
				Start();
			}
			finally
			{
				ExitLock(e);
			}
		}

        /// <summary>
        /// Runs on its own thread after RemoveTask. When a stop was requested it polls every 100 ms
        /// until the worker has exited, then restarts the worker if tasks remain or marks the
        /// helper finished. An argument that is not a DliItem only produces the log lines.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ContinueQueue(object e)
		{
			logWriter.Debug(StringTable.StringTable.Get(65124));
			DliItem item = e as DliItem;
			if (item != null)
			{
				// Start would refuse to run while the stopping worker is still alive, so this
				// waits for it to exit first.
				if (stopRequested && workerThread != null)
				{
					while (IsThreadAlive(workerThread))
					{
						SleepMs(100);
					}
				}
				if (GetQueueCount(tasks) > 0)
				{
					Start();
				}
				else
				{
					isFinished = true;
				}
			}
			logWriter.Debug(StringTable.StringTable.Get(65244));
		}

        /// <summary>
        /// Matches by reference on Item and returns the first match, or null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private QueuedTask FindTask(DliItem e)
		{
			object x;
			EnterLock(x = tasksLock);
			try
			{
				foreach (QueuedTask task in tasks)
				{
					if (task.Item == e)
					{
						return task;
					}
				}
				return null;
			}
			finally
			{
				ExitLock(x);
			}
		}

        /// <summary>
        /// Applies only to playlist items with a SubItems list. Each child is removed with
        /// bRemoveChildItem true, so no extra ContinueQueue thread starts for each child.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RemoveSubTasks(DliItem e)
		{
			if (!e.IsMultiItem)
			{
				return;
			}
			DliItemInfo info = e.UserData as DliItemInfo;
			if (info.SubItems == null)
			{
				return;
			}
			using (List<DliItem>.Enumerator y = info.SubItems.GetEnumerator())
			{
				while (y.MoveNext())
				{
					RemoveTask(y.Current, true);
				}
			}
		}

        /// <summary>
        /// When the item is running, its transfer is stopped and its native job removed before it
        /// is taken off the queue. A queued entry is removed directly; a playlist with no entry of
        /// its own has its children removed instead. Unless this call is for a child, a
        /// ContinueQueue thread then restarts the worker, because Stop has ended it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveTask(DliItem it, bool bRemoveChildItem = false)
		{
			object o;
			EnterLock(o = tasksLock);
			try
			{
				// Only the top-level running task is compared; a running playlist child is matched
				// when its playlist is passed.
				if (currentTask != null && currentTask.Item == it)
				{
					Stop();
					object x;
					EnterLock(x = dlhprLock);
					try
					{
						AlnoZa.Utils.dlhpr.dlhpr_removeJob((it.UserData as DliItemInfo).Id);
					}
					finally
					{
						ExitLock(x);
					}
				}
				// FindTask takes tasksLock again, which the reentrant Monitor allows.
				QueuedTask e = FindTask(it);
				if (e != null && tasks.Contains(e))
				{
					tasks.Remove(e);
				}
				else if (it.IsMultiItem)
				{
					RemoveSubTasks(it);
				}
			}
			finally
			{
				ExitLock(o);
			}
			// Child removals return here, so the parent's single removal starts the only
			// ContinueQueue thread.
			if (bRemoveChildItem)
			{
				return;
			}
			Thread m = new Thread(new ParameterizedThreadStart(ContinueQueue));
			StartThread(m, it);
		}

        /// <summary>
        /// Stops the current transfer and every streaming download, removes the native job of each
        /// queued item that has one, then empties the queue. isFinished is set at the end without
        /// waiting for the worker to exit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveAllTasks()
		{
			object x;
			EnterLock(x = tasksLock);
			try
			{
				Stop();
				if (rtmpManager != null)
				{
					rtmpManager.stopDownloadAll();
				}
				using (List<QueuedTask>.Enumerator enumerator = tasks.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						QueuedTask current = enumerator.Current;
						DliItem dliItem = (DliItem)current.Item;
						DliItemInfo dliItemInfo = dliItem.UserData as DliItemInfo;
						// An Id of 0 means no native job was created for that item, so there is
						// nothing to remove.
						if (dliItemInfo.Id > 0)
						{
							object obj;
							EnterLock(obj = dlhprLock);
							try
							{
								AlnoZa.Utils.dlhpr.dlhpr_removeJob(dliItemInfo.Id);
							}
							finally
							{
								ExitLock(obj);
							}
						}
					}
				}
				currentTask = null;
				ClearQueue(tasks);
			}
			finally
			{
				ExitLock(x);
			}
			isFinished = true;
		}

		public bool IsFinished
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
			{
				return isFinished;
			}
		}

        /// <summary>
        /// Returns false when a worker is already alive. Otherwise it clears stopRequested and
        /// resets stopEvent before starting the new thread, because the loop and Detect check both
        /// and would exit at once if they were still set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Start()
		{
			bool e;
			object m;
			EnterLock(m = threadLock);
			try
			{
				if (workerThread != null && IsThreadAlive(workerThread))
				{
					e = false;
				}
				else
				{
					stopRequested = false;
					ResetEvent(stopEvent);
					workerThread = new Thread(new ThreadStart(WorkerLoop));
					StartWorker(workerThread);
					e = true;
				}
			}
			finally
			{
				ExitLock(m);
			}
			return e;
		}

        /// <summary>
        /// Stops the current transfer, releases the streaming manager and aborts a worker that is
        /// still alive; it always returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Close()
		{
			Stop();
			if (rtmpManager != null)
			{
				rtmpManager.uninitialize();
				rtmpManager = null;
				logWriter.Debug(StringTable.StringTable.Get(65366));
			}
			if (workerThread != null && IsThreadAlive(workerThread))
			{
				AbortThread(workerThread);
			}
			return true;
		}

        /// <summary>
        /// Uses the running playlist child when there is one, otherwise the top-level item, and
        /// stops its native video and audio jobs when their ids are above 0. Exceptions from the
        /// streaming manager are swallowed. Setting the flag and both events wakes a Detect waiting
        /// at the gate and a streaming wait; rtmpEvent is static, so a waiting streaming download
        /// in another instance is released as well.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Stop()
		{
			if (currentTask != null)
			{
				object e;
				// During a playlist the running job belongs to the child, not to the playlist
				// item.
				if (currentSubItem == null)
				{
					e = currentTask.Item;
				}
				else
				{
					e = currentSubItem;
				}
				DliItem dliItem = (DliItem)e;
				object m;
				EnterLock(m = dlhprLock);
				try
				{
					if ((dliItem.UserData as DliItemInfo).DownloadVideoId > 0)
					{
						AlnoZa.Utils.dlhpr.stop((dliItem.UserData as DliItemInfo).DownloadVideoId);
					}
					if ((dliItem.UserData as DliItemInfo).DownloadAudioId > 0)
					{
						AlnoZa.Utils.dlhpr.stop((dliItem.UserData as DliItemInfo).DownloadAudioId);
					}
					try
					{
						// The streaming manager is asked about the video id because DownloadVideo
						// stores the streaming download id in DownloadVideoId.
						if (rtmpManager != null && rtmpManager.existsDownload((ulong)(dliItem.UserData as DliItemInfo).DownloadVideoId))
						{
							rtmpManager.stopDownload((ulong)(dliItem.UserData as DliItemInfo).DownloadVideoId);
						}
					}
					catch
					{
					}
				}
				finally
				{
					ExitLock(m);
				}
			}
			// Set after the native stop calls, so the worker sees the flag once its transfer has
			// been asked to end.
			stopRequested = true;
			SignalEvent(stopEvent);
			SignalEvent(rtmpEvent);
			logWriter.Debug((string)ConcatObjects(StringTable.StringTable.Get(65416), stopRequested));
			return true;
		}

        /// <summary>
        /// Runs on its own thread after a successful pause. It ends the worker, waits in 100 ms
        /// steps until the thread is gone, then drops the paused item's queued entry and restarts
        /// the worker for the tasks that remain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PauseWorker(object e)
		{
			logWriter.Debug(StringTable.StringTable.Get(65496));
			DliItem m = e as DliItem;
			if (m != null)
			{
				// The same steps as Stop, minus the native stop calls, since the native job is
				// only paused and must stay available for ResumeDownload.
				stopRequested = true;
				SignalEvent(stopEvent);
				while (IsThreadAlive(workerThread))
				{
					SleepMs(100);
				}
				object x;
				EnterLock(x = tasksLock);
				try
				{
					// The running item was already dequeued, so usually there is nothing to
					// remove; a copy still queued is dropped so it does not restart.
					QueuedTask o = FindTask(m);
					if (o != null && tasks.Contains(o))
					{
						tasks.Remove(o);
					}
					if (GetQueueCount(tasks) > 0)
					{
						Start();
					}
				}
				finally
				{
					ExitLock(x);
				}
			}
			logWriter.Debug(StringTable.StringTable.Get(65606));
		}

        /// <summary>
        /// Returns the native pause result, or -1 when the item has no job yet. Only a result of 0
        /// starts PauseWorker; any other result is just logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int PauseItem(DliItem it)
		{
			int e;
			uint m;
			DliItem video = currentSubItem;
			// A playlist has no job of its own: its video being downloaded is paused.
			if (it.IsMultiItem && (it.UserData as DliItemInfo).SubItems.Contains(video))
			{
				return PauseItem(video);
			}
			// The audio id is checked first because it is set only after the video finished, so a
			// non-zero audio id means the audio job is the active one. Example: audio 0 and video
			// 7 pauses job 7.
			if ((it.UserData as DliItemInfo).DownloadAudioId > 0)
			{
				m = (it.UserData as DliItemInfo).DownloadAudioId;
			}
			else if ((it.UserData as DliItemInfo).DownloadVideoId > 0)
			{
				m = (it.UserData as DliItemInfo).DownloadVideoId;
			}
			else
			{
				m = 0u;
			}
			// The id is unsigned, so this test is true only for 0.
			if (m <= 0)
			{
				e = -1;
			}
			else
			{
				e = AlnoZa.Utils.dlhpr.pauseDownload(m);
			}
			if (e == 0)
			{
				Thread o = new Thread(new ParameterizedThreadStart(PauseWorker));
				StartThread(o, it);
			}
			else
			{
				logWriter.Debug((string)ConcatArray(new object[]
				{
					StringTable.StringTable.Get(65718),
					m,
					StringTable.StringTable.Get(65776),
					e
				}));
			}
			return e;
		}

        /// <summary>
        /// Always returns 0. Position 0 makes the item the next task, and ProcessItem treats it as
        /// a resume only when it already has a video job id.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int ResumeItem(DliItem it)
		{
			int e = 0;
			AddTask(it, Mode.Resume, 0);
			return e;
		}

        /// <summary>
        /// Makes a new builder with InfoBufferSize capacity whenever the shared one was released
        /// (null) or holds no text, otherwise returns the existing one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private StringBuilder GetInfoBuffer()
		{
			if (infoBuffer == null || GetBufferLength(infoBuffer) == 0)
			{
				infoBuffer = new StringBuilder(InfoBufferSize);
			}
			return infoBuffer;
		}

        /// <summary>
        /// Timer callback. Under the buffer's own lock it empties the buffer, shrinks its capacity
        /// to 1, drops the reference and forces a collection, so the next GetInfoBuffer call
        /// allocates again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReleaseInfoBuffer(object e)
		{
			StringBuilder m;
			if (infoBuffer == null)
			{
				return;
			}
			EnterLock(m = infoBuffer);
			try
			{
				SetBufferLength(infoBuffer, 0);
				SetBufferCapacity(infoBuffer, 1);
				infoBuffer = null;
				CollectGarbage();
			}
			finally
			{
				ExitLock(m);
			}
		}

        /// <summary>
        /// On first use it creates the manager, wires its five callbacks and initializes it with a
        /// folder under the install directory named after the application id. If initialization
        /// throws, the error is logged and the manager is still returned, so DownloadVideo checks
        /// isInitialized before using it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private RtmpDownloadMgr GetRtmpManager()
		{
			string e;
			if (rtmpManager == null)
			{
				rtmpManager = new RtmpDownloadMgr();
				logWriter.Debug(StringTable.StringTable.Get(65800));
				rtmpManager.DownloadStartedEvent = OnRtmpStarted;
				rtmpManager.DownloadProgressEvent = OnRtmpProgress;
				rtmpManager.DownloadCompleteEvent = OnRtmpCompleted;
				rtmpManager.DownloadFailedEvent = OnRtmpFailed;
				rtmpManager.DownloadOptionsChangedEvent = OnRtmpOptionsChanged;
				// The folder name comes from Programs.GetHumanName for the AppId preference.
				e = (string)CombinePath(AlnoZa.Utils.FileUtils.InstallDir, AlnoZa.Utils.Programs.GetHumanName((AlnoZa.Utils.Programs.ID)propsProvider.getInt(AlnoZa.AppFxApi.Defs.PN.AppId.ToString())));
				try
				{
					rtmpManager.initialize(e);
					logWriter.Debug((string)ConcatStrings(StringTable.StringTable.Get(65850), e));
				}
				catch (Exception obj)
				{
					logWriter.Error((string)ConcatStrings(StringTable.StringTable.Get(65898), obj.ToString()));
				}
			}
			return rtmpManager;
		}

        /// <summary>
        /// Forwards the last three values as DownloadProgressData under the current taskId and
        /// childId; the download id and the long value are not used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnRtmpProgress(ulong e, long m, float o, float x, float y)
		{
			if (!stopRequested)
			{
				if (progressEventHandler != null)
				{
					progressEventHandler(taskId, childId, new DownloadProgressData(o, x, y));
				}
			}
		}

        /// <summary>
        /// Start notifications need no action; progress and the end of the download arrive through
        /// the other callbacks.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnRtmpStarted(ulong e)
		{
		}

        /// <summary>
        /// Records success and releases the wait in DownloadVideo.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnRtmpCompleted(ulong e)
		{
			state = State.DownloadVideoSuccessful;
			SignalEvent(rtmpEvent);
		}

        /// <summary>
        /// A second failure call while state is already DownloadVideoFailed returns at once, so the
        /// error is reported only once. The third argument is the code passed to errorEventHandler;
        /// the state is set before the event so the woken worker reads the failure.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnRtmpFailed(ulong e, int m, int o)
		{
			if (state == State.DownloadVideoFailed)
			{
				return;
			}
			logWriter.Debug((string)ConcatArray(new object[]
			{
				StringTable.StringTable.Get(65946),
				m,
				StringTable.StringTable.Get(65994),
				o
			}));
			if (!stopRequested && errorEventHandler != null)
			{
				errorEventHandler(taskId, childId, o);
			}
			state = State.DownloadVideoFailed;
			SignalEvent(rtmpEvent);
		}

        /// <summary>
        /// A second argument of 0 means no change. Otherwise the manager's output path for this
        /// download replaces the item's OutputFileNameAfterDownloading, so later steps use the file
        /// actually written; an empty path leaves the name unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnRtmpOptionsChanged(ulong e, int m)
		{
			if (m == 0)
			{
				return;
			}
			object obj;
			// For a playlist the active download belongs to currentSubItem.
			if (((DliItem)currentTask.Item).IsMultiItem)
			{
				obj = currentSubItem;
			}
			else
			{
				obj = currentTask.Item;
			}
			DliItem dliItem = (DliItem)obj;
			string downloadOutput = GetRtmpManager().getDownloadOutput(e);
			if (IsNullOrEmptyString(downloadOutput))
			{
				return;
			}
			(dliItem.UserData as DliItemInfo).OutputFileNameAfterDownloading = downloadOutput;
		}

        /// <summary>
        /// Removes and returns the head of the queue under tasksLock, or null when the queue is
        /// empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private QueuedTask DequeueTask()
		{
			QueuedTask e = null;
			object m;
			EnterLock(m = tasksLock);
			try
			{
				if (GetQueueCount(tasks) > 0)
				{
					e = tasks[0];
					tasks.Remove(e);
				}
			}
			finally
			{
				ExitLock(m);
			}
			return e;
		}

        /// <summary>
        /// Registers the item's URL with the native helper. On success it stores the URL type and
        /// the new job id on the info and makes that id the childId for a playlist child or the
        /// taskId otherwise. A non-zero code is logged and returned with the info unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int AddJob(DliItem e)
		{
			DliItemInfo m = e.UserData as DliItemInfo;
			int o = 0;
			uint x = 0u;
			if (logWriter != null)
			{
				logWriter.Debug((string)ConcatStrings(StringTable.StringTable.Get(66000), e.Url));
			}
			uint y = 0u;
			// jobBuffer is static and shared, so its old text is cleared before the native call
			// writes into it.
			SetBufferLength(jobBuffer, 0);
			object obj;
			int z;
			EnterLock(obj = dlhprLock);
			try
			{
				z = AlnoZa.Utils.dlhpr.addJob_raw(e.Url, jobBuffer, 4000u, ref o, ref x, ref y);
			}
			finally
			{
				ExitLock(obj);
			}
			if (z != 0)
			{
				logWriter.Error((string)ConcatObjects(StringTable.StringTable.Get(66026), z));
				return z;
			}
			m.UrlType = o;
			m.Id = y;
			// A playlist child's job is reported under its parent's task id, so only childId
			// changes.
			if (m.BelongsToPlaylist)
			{
				childId = y;
			}
			else
			{
				taskId = y;
			}
			return z;
		}

        /// <summary>
        /// Takes tasks one by one until the queue is empty, a stop is requested or the dequeue
        /// finds nothing. For a playlist it processes the chosen children in order and fires the
        /// playlist event; otherwise it processes the single item. The full-complete event fires
        /// only when the run ended without a stop and the last task was not a detection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WorkerLoop()
		{
			DliItemInfo dliItemInfo = null;
			logWriter.Debug(StringTable.StringTable.Get(66132));
			isFinished = false;
			while (GetQueueCount(tasks) > 0)
			{
				if (stopRequested)
				{
					logWriter.Debug(StringTable.StringTable.Get(66216));
					break;
				}
				currentTask = DequeueTask();
				// The queue count is read without the lock, so another thread may empty the queue
				// before the dequeue; a null task ends the run.
				if (currentTask == null)
				{
					break;
				}
				DliItem currentItem = (DliItem)currentTask.Item;
				DliItemInfo currentInfo = currentItem.UserData as DliItemInfo;
				// Example: a child with ParentId 12 and Id 40 reports taskId 12 and childId 40; a
				// standalone item with Id 40 reports 40 for both.
				taskId = (currentInfo.ParentId > 0) ? currentInfo.ParentId : currentInfo.Id;
				childId = currentInfo.Id;
				currentSubItem = null;
				dliItemInfo = currentInfo;
				// The children are iterated over a copy, so changes to SubItems during the loop do
				// not break the enumeration.
				if (currentItem.IsMultiItem)
				{
					if (dliItemInfo != null && dliItemInfo.CheckedSubItems != null)
					{
						if (!IsDetectMode())
						{
							dliItemInfo.StartDownloadTime = GetNow();
						}
						List<DliItem> list = new List<DliItem>();
						list.AddRange(dliItemInfo.SubItems);
						foreach (DliItem subItem in list)
						{
							if (stopRequested)
							{
								logWriter.Debug(StringTable.StringTable.Get(66276));
								// Returns straight out of WorkerLoop, skipping the end-of-run
								// steps below, so isFinished stays false and currentTask keeps
								// this task.
								return;
							}
							// Checked children always run; unchecked ones run only when they
							// failed earlier and the task is ReDownloadOnlyFailed.
							if (subItem.Checked || (subItem.State == DliItem.ItemState.Failed && currentTask.TaskMode == Mode.ReDownloadOnlyFailed))
							{
								// A child without a job keeps the previous childId until AddJob,
								// called from Detect, assigns its own.
								if ((subItem.UserData as DliItemInfo).Id > 0)
								{
									childId = (subItem.UserData as DliItemInfo).Id;
								}
								currentSubItem = subItem;
								ProcessItem(subItem);
							}
						}
					}
					// Fires even if some children failed; only a stop or detection mode suppresses
					// it.
					if (!stopRequested && !IsDetectMode() && playlistDownloadCompletedEventHandler != null)
					{
						playlistDownloadCompletedEventHandler(taskId);
					}
					if (!stopRequested && IsDetectMode() && playlistDetectCompletedEventHandler != null)
					{
						playlistDetectCompletedEventHandler(taskId);
					}
				}
				else
				{
					ProcessItem(currentItem);
					// A single item that belongs to a parent, such as one child resumed alone,
					// also reports completion for its parent playlist.
					if (currentInfo.ParentId > 0 && !stopRequested && !IsDetectMode() && playlistDownloadCompletedEventHandler != null)
					{
						playlistDownloadCompletedEventHandler(taskId);
					}
				}
				// After each download task the output folder is scanned with
				// CountPatternMatchesInFiles; the result only decides whether an extra debug line
				// is written.
				if (!IsDetectMode())
				{
					logWriter.Debug((string)ConcatStrings(StringTable.StringTable.Get(66364), dliItemInfo.OutputFolder));
					int matches = VideoDownloader.DownloadHelpers.CountPatternMatchesInFiles(dliItemInfo.OutputFolder, true);
					if (matches != 0)
					{
						logWriter.Debug(StringTable.StringTable.Get(66440));
					}
				}
			}
			// Marks the helper idle before the final event, so a handler that calls IsFinished
			// already sees true.
			isFinished = true;
			if (!stopRequested && !IsDetectMode() && fullCompleteEventHandler != null)
			{
				fullCompleteEventHandler();
			}
			currentTask = null;
			logWriter.Debug(StringTable.StringTable.Get(66500));
		}

        /// <summary>
        /// False when no task is running.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsDetectMode()
		{
			return currentTask != null && (currentTask.TaskMode == Mode.Detect || currentTask.TaskMode == Mode.ReDetect);
		}

        /// <summary>
        /// Skips completed items and does nothing once a stop is requested. A resumable item
        /// continues its existing job; any other item is detected, then downloaded when detection
        /// succeeded and the task is not detection-only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ProcessItem(DliItem e)
		{
			if (e.State == DliItem.ItemState.Completed)
			{
				return;
			}
			if (stopRequested)
			{
				return;
			}
			logWriter.Debug(StringTable.StringTable.Get(66586));
			// A resumed playlist's videos that had no job yet are downloaded as usual.
			if (currentTask.TaskMode == Mode.Resume && (e.UserData as DliItemInfo).DownloadVideoId > 0)
			{
				ResumeDownload(e);
				return;
			}
			// Detect sets state, which decides whether Download runs.
			Detect(e);
			if (!IsDetectMode() && state == State.DetectionSucceeded)
			{
				Download(e);
				return;
			}
			// A failed detection was already reported through ReportDetectionError, so only a
			// debug line is added here.
			if (state != State.DetectionSucceeded)
			{
				logWriter.Debug((string)ConcatStrings(StringTable.StringTable.Get(66620), e.Url));
			}
		}

        /// <summary>
        /// Reports the code unless stopping, and always records DetectionFailed so ProcessItem does
        /// not download.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReportDetectionError(int e)
		{
			if (!stopRequested)
			{
				if (errorEventHandler != null)
				{
					errorEventHandler(taskId, childId, e);
				}
			}
			state = State.DetectionFailed;
		}

        /// <summary>
        /// Passes the gate, runs the native media-info query when the item needs it, parses the
        /// result into stream definitions and metadata, and hands a filled DliItem to
        /// detectCompletedEventHandler. Every error path reports a code, sets DetectionFailed and
        /// reopens the gate; the success path and the skipped-detection path end in
        /// DetectionSucceeded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Detect(DliItem e)
		{
			// WaitAny returns the lowest index among signalled handles, so a signalled stopEvent
			// wins even when the gate is open, and the worker leaves without taking the gate.
			WaitHandle[] array = new WaitHandle[2]
			{
				stopEvent,
				detectEvent
			};
			int signaled = WaitAnyHandle(array);
			if (signaled == 0)
			{
				return;
			}
			// Closes the gate so detections in other instances wait until this one sets it again.
			ResetEvent(detectEvent);
			logWriter.Debug(StringTable.StringTable.Get(66714));
			DliItemInfo dliItemInfo = e.UserData as DliItemInfo;
			// A playlist child may have got its job from the other helper while this one waited at
			// the gate; its reports then carry that id.
			if (dliItemInfo.BelongsToPlaylist && dliItemInfo.Id != 0)
			{
				childId = dliItemInfo.Id;
			}
			StringBuilder stringBuilder;
			EnterLock(stringBuilder = GetInfoBuffer());
			try
			{
				// Detection runs for ReDetect, for a playlist child with no job yet, or for a
				// standalone item that has a job but no stream list. Any other item, such as a
				// standalone item with Id 0, skips straight to DetectionSucceeded.
				if (currentTask.TaskMode == Mode.ReDetect || (dliItemInfo.Id == 0 && dliItemInfo.BelongsToPlaylist) || (dliItemInfo.Id != 0 && !dliItemInfo.BelongsToPlaylist && !dliItemInfo.ItemsReadyToDownload))
				{
					// ReDetect always uses level -10 under its string-table property name.
					if (currentTask.TaskMode == Mode.ReDetect)
					{
						int level = -10;
						AlnoZa.Utils.dlhpr.setProperty(StringTable.StringTable.Get(66744), level.ToString());
					}
					else
					{
						// -10 when FullDetection is on; otherwise -2 when
						// AudioOnlyOptimizedDetection is on, else -3.
						int num = propsProvider.getBool(Main.PreferenceKeys.FullDetection.ToString()) ? -10 : (propsProvider.getBool(Main.PreferenceKeys.AudioOnlyOptimizedDetection.ToString()) ? -2 : -3);
						AlnoZa.Utils.dlhpr.setProperty(StringTable.StringTable.Get(66792), num.ToString());
					}
					int num3;
					// A job is created when none exists or when ReDetect asks for fresh info;
					// AddJob also updates the reported ids.
					if ((dliItemInfo != null && dliItemInfo.Id == 0) || currentTask.TaskMode == Mode.ReDetect)
					{
						num3 = AddJob(e);
						if (num3 != 0)
						{
							logWriter.Error((string)ConcatObjects(StringTable.StringTable.Get(66840), num3));
							dliItemInfo.LastError = VssErrCodes.ComponentErrorToInternalError((uint)num3);
							ReportDetectionError((int)dliItemInfo.LastError);
							SignalEvent(detectEvent);
							return;
						}
					}
					// The release timer is disabled so the shared buffer is not freed while the
					// native call and the parsing use it.
					ChangeTimer(bufferReleaseTimer, -1, -1);
					// A separate DliItem for the same URL carries the detected metadata to the
					// event handler, sharing the original item's info object.
					DliItem mediaInfo = new DliItem(e.Url);
					// The presence of this string-table marker in the info text means the native
					// side returned an error message instead of media info.
					string errorMarker = StringTable.StringTable.Get(66882);
					try
					{
						Main.WriteExtraDebugLogDBG(StringTable.StringTable.Get(66908), e);
						object obj2;
						EnterLock(obj2 = dlhprLock);
						try
						{
							logWriter.Debug((string)ConcatArray(new object[]
							{
								StringTable.StringTable.Get(66966),
								dliItemInfo.Id,
								StringTable.StringTable.Get(67004),
								currentTask.TaskMode
							}));
							// The native helper writes up to 16000 characters of media info into
							// the shared buffer.
							num3 = AlnoZa.Utils.dlhpr.getMediaUrlInfo_raw(dliItemInfo.Id, GetInfoBuffer(), 16000u);
						}
						finally
						{
							ExitLock(obj2);
						}
						Main.WriteExtraDebugLogDBG("", e);
						// Set even on success, from a code of 0, so a stale error from an earlier
						// attempt is replaced.
						dliItemInfo.LastError = VssErrCodes.ComponentErrorToInternalError((uint)num3);
						if (num3 != 0)
						{
							logWriter.Error((string)ConcatObjects(StringTable.StringTable.Get(67030), num3));
							// TrimStart and TrimEnd remove any leading or trailing characters
							// found in the given sets, not an exact prefix, and the quotes are
							// stripped after them.
							if (StringContains(GetInfoBuffer().ToString(), errorMarker))
							{
								string text = (string)TrimEndChars(TrimStartChars(GetInfoBuffer().ToString(), ConvertToCharArray(errorMarker)), ConvertToCharArray(StringTable.StringTable.Get(67098)));
								object obj3 = TrimStartChars(text, new char[] { '"' });
								text = (string)TrimEndChars(obj3, new char[] { '"' });
								// This message is converted from UTF-8; the one at the later
								// marker check is stored unconverted.
								dliItemInfo.LastErrorMessage = Functions.Utf8ToUnicode(text);
							}
							ReportDetectionError((int)dliItemInfo.LastError);
							SignalEvent(detectEvent);
							return;
						}
					}
					catch (Exception ex)
					{
						logWriter.Error((string)ConcatStrings(StringTable.StringTable.Get(67106), ex.ToString()));
						// An exception from the native call or the logging is reported as code
						// 100.
						ReportDetectionError(100);
						SignalEvent(detectEvent);
						return;
					}
					// Subtitle URLs are fetched into a 20480-character buffer only when the
					// DownloadSubtitles preference is on; a non-zero result leaves CcUrls
					// unchanged.
					uint num4 = 20480u;
					StringBuilder stringBuilder2 = new StringBuilder((int)num4);
					if (propsProvider.getBool(Main.PreferenceKeys.DownloadSubtitles.ToString()))
					{
						int ccUrls = AlnoZa.Utils.dlhpr.getCcUrls(dliItemInfo.Id, stringBuilder2, num4);
						if (ccUrls == 0)
						{
							// The list is split on a string-table separator, and empty entries are
							// dropped.
							dliItemInfo.CcUrls = stringBuilder2.ToString().Split(new[] { StringTable.StringTable.Get(67164) }, StringSplitOptions.RemoveEmptyEntries);
						}
					}
					// The marker can appear even when the native call returned 0; that case is
					// reported as code 101.
					if (StringContains(GetInfoBuffer().ToString(), errorMarker))
					{
						string text2 = (string)TrimEndChars(TrimStartChars(GetInfoBuffer().ToString(), ConvertToCharArray(errorMarker)), ConvertToCharArray(StringTable.StringTable.Get(67170)));
						object obj4 = TrimStartChars(text2, new char[] { '"' });
						text2 = (string)TrimEndChars(obj4, new char[] { '"' });
						dliItemInfo.LastErrorMessage = text2;
						ReportDetectionError(101);
						SignalEvent(detectEvent);
						return;
					}
					string mediaInfoText = GetInfoBuffer().ToString();
					PropsProvider mediaProps = new PropsProvider((IPropsReader)null);
					VideoInfoDeserializer deserializer = new VideoInfoDeserializer(mediaProps);
					// The info text is parsed into mediaProps and the deserializer's stream list;
					// a non-zero result is reported as code 103 along with the parser's last
					// error.
					uint num5 = deserializer.parse(mediaInfoText);
					if (num5 != 0)
					{
						logWriter.Error((string)ConcatFour(StringTable.StringTable.Get(67178), num5.ToString(), StringTable.StringTable.Get(67234), deserializer.getLastError()));
						ReportDetectionError(103);
						SignalEvent(detectEvent);
						return;
					}
					int num6 = 0;
					string text3 = "";
					string text4 = "";
					string text5 = "";
					string text6 = "";
					string text7 = "";
					// Each field is read only when its key is present; otherwise it keeps the 0,
					// empty or false default set here.
					bool flag = false;
					if (mediaProps.containsKey(StringTable.StringTable.Get(67242)))
					{
						num6 = mediaProps.@get<int>(StringTable.StringTable.Get(67262), 0);
					}
					if (mediaProps.containsKey(StringTable.StringTable.Get(67282)))
					{
						text3 = mediaProps.@get<string>(StringTable.StringTable.Get(67296), "");
					}
					if (mediaProps.containsKey(StringTable.StringTable.Get(67310)))
					{
						text4 = mediaProps.@get<string>(StringTable.StringTable.Get(67324), "");
					}
					if (mediaProps.containsKey(StringTable.StringTable.Get(67338)))
					{
						text6 = mediaProps.@get<string>(StringTable.StringTable.Get(67356), "");
					}
					if (mediaProps.containsKey(StringTable.StringTable.Get(67374)))
					{
						text5 = mediaProps.@get<string>(StringTable.StringTable.Get(67386), "");
					}
					if (mediaProps.containsKey(StringTable.StringTable.Get(67398)))
					{
						text7 = mediaProps.@get<string>(StringTable.StringTable.Get(67430), "");
					}
					if (mediaProps.containsKey(StringTable.StringTable.Get(67462)))
					{
						// The flag is set only when the stored value is exactly 1.
						flag = (mediaProps.@get<int>(StringTable.StringTable.Get(67478), 0) == 1);
					}
					// A flagged source needs the streaming plugin and an activated product.
					// Activation is checked first, so an inactive product reports 4001 even
					// without the plugin, and an active one without the plugin reports 4002; an
					// exception from the plugin check reports 1.
					if (flag)
					{
						bool flag2 = false;
						try
						{
							flag2 = GetRtmpManager().is3rdPluginInstalled();
						}
						catch (Exception ex2)
						{
							logWriter.Error((string)ConcatStrings(StringTable.StringTable.Get(67494), ex2.ToString()));
							ReportDetectionError(1);
							SignalEvent(detectEvent);
							return;
						}
						bool flag3 = propsProvider.getBool(AlnoZa.AppFxApi.Defs.PN.IsActivated.ToString());
						if (!flag3 || !flag2)
						{
							string text8 = (!flag3) ? StringTable.StringTable.Get(67600) : StringTable.StringTable.Get(67556);
							logWriter.Error(text8);
							ReportDetectionError(!flag3 ? 4001 : 4002);
							SignalEvent(detectEvent);
							return;
						}
					}
					DateTime UploadDateTime;
					// A date that parses is stored as UploadDate; otherwise the raw text, after
					// four string-table replacements, is kept in UploadDateStr.
					if (VideoDownloader.DownloadHelpers.TryParseUploadDate(text7, out UploadDateTime))
					{
						dliItemInfo.UploadDate = UploadDateTime;
					}
					else
					{
						text7 = (string)ReplaceString(text7, StringTable.StringTable.Get(67716), "");
						text7 = (string)ReplaceString(text7, StringTable.StringTable.Get(67722), "");
						text7 = (string)ReplaceString(text7, StringTable.StringTable.Get(67728), StringTable.StringTable.Get(67734));
						text7 = (string)ReplaceString(text7, StringTable.StringTable.Get(67740), StringTable.StringTable.Get(67746));
						dliItemInfo.UploadDateStr = text7;
					}
					dliItemInfo.Cookies = text6;
					dliItemInfo.StreamDefs = deserializer.m_vStreams;
					// Media info with no streams leaves nothing to download, so it fails with code
					// 103.
					if (GetStreamCount(deserializer.m_vStreams) == 0)
					{
						logWriter.Error(StringTable.StringTable.Get(67752));
						ReportDetectionError(103);
						SignalEvent(detectEvent);
						return;
					}
					// Streams get ids 1, 2, 3 in list order, so SelectedItemFileId and
					// GetStreamDefById refer to these numbers. Example: three streams receive ids
					// 1, 2 and 3.
					dliItemInfo.FullDownloadMode = true;
					uint num7 = 1u;
					using (List<VssHelpers.StreamDef>.Enumerator enumerator2 = dliItemInfo.StreamDefs.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							VssHelpers.StreamDef current = enumerator2.Current;
							current.Id = (ulong)num7++;
						}
					}
					mediaInfo.Title = text4;
					mediaInfo.Duration = num6;
					mediaInfo.User = text5;
					mediaInfo.ThumbnailUrl = text3;
					mediaInfo.UserData = dliItemInfo;
					dliItemInfo.ItemsReadyToDownload = true;
					// UrlType 70 sends DownloadVideo down the streaming path instead of the native
					// download.
					if (flag)
					{
						dliItemInfo.UrlType = 70;
					}
					try
					{
						Main.WriteExtraDebugLogDBG(StringTable.StringTable.Get(67812), e);
						logWriter.Debug((string)ConcatArray(new object[]
						{
							StringTable.StringTable.Get(67862),
							dliItemInfo.Id,
							StringTable.StringTable.Get(67890),
							currentTask.TaskMode
						}));
						// The native detection job is removed once its info has been read; the Id
						// stays on the info. A failure here is only logged.
						AlnoZa.Utils.dlhpr.dlhpr_removeJob(dliItemInfo.Id);
						Main.WriteExtraDebugLogDBG("", e);
					}
					catch (Exception obj6)
					{
						logWriter.Error((string)ConcatStrings(StringTable.StringTable.Get(67918), obj6.ToString()));
					}
					// A thumbnail is fetched for the new item only when the original item has
					// none.
					if (!stopRequested && e.Thumbnail == null)
					{
						ProcessThumbnail(mediaInfo);
					}
					// The output name is prepared during detection; with SkipDownloading set and
					// the file present, this fires downloadCompletedEventHandler already.
					PrepareOutputFileName(mediaInfo);
					if (detectCompletedEventHandler != null && !stopRequested)
					{
						detectCompletedEventHandler(taskId, childId, mediaInfo);
					}
				}
				// Arms the one-shot release for 30000 ms after this detection.
				ChangeTimer(bufferReleaseTimer, 30000, -1);
			}
			finally
			{
				ExitLock(stringBuilder);
				// A throw, or the abort of Close during a detection, reopens the gate too.
				SignalEvent(detectEvent);
			}
			// Reached both after a full detection and when detection was skipped for an item that
			// already has its info.
			state = State.DetectionSucceeded;
			SignalEvent(detectEvent);
			logWriter.Debug(StringTable.StringTable.Get(67976));
		}

        /// <summary>
        /// Runs on its own thread, started by TrackProgress. Every speedInterval ms it turns the
        /// change in the item's Progress into a speed and reports it. It stops on a stop request,
        /// at 100 percent, when the item is no longer Enqueued or Downloading, or when the change
        /// is zero or negative.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CalcSpeedLoop(object e)
		{
			logWriter.Debug(StringTable.StringTable.Get(68006));
			DliItem m = e as DliItem;
			float o;
			double x;
			double y;
			if (m != null)
			{
				// Example: a Size of 10485760 and a progress step from 10 to 12 give 209715.2,
				// divided by 1024 and scaled from 1000 ms to one second gives 204.8.
				lastProgress = 0f;
				while (true)
				{
					if (stopRequested)
					{
						logWriter.Debug(StringTable.StringTable.Get(68128));
						return;
					}
					if (m.Progress >= 100f)
					{
						break;
					}
					// While the item is queued or has not started, it polls every 300 ms without
					// reporting.
					if (m.State == DliItem.ItemState.Enqueued || m.Progress == 0f)
					{
						SleepMs(300);
						continue;
					}
					// Any state other than Downloading, such as Paused or Failed, ends sampling.
					if (m.State != DliItem.ItemState.Downloading)
					{
						break;
					}
					o = m.Progress;
					// Progress is a percent, so the difference divided by 100 is the share of the
					// selected format's Size done since the last sample.
					x = (float)(m.UserData as DliItemInfo).GetSelectedFormat().Size * (o - lastProgress) / 100f;
					if (x <= 0.0)
					{
						return;
					}
					// Dividing by speedInterval and multiplying by 1000 scales the amount from one
					// sampling interval to one second.
					y = x / 1024.0 / speedInterval * 1000.0;
					lastProgress = o;
					if (!stopRequested && calcDownloadSpeedEventHandler != null)
					{
						calcDownloadSpeedEventHandler(taskId, childId, y);
					}
					SleepMs(speedInterval);
				}
			}
			logWriter.Debug(StringTable.StringTable.Get(68254));
		}

        /// <summary>
        /// Resumes the item's active native job, the audio job when one exists, otherwise the video
        /// job. After TrackProgress it runs the same follow-up steps as Download: audio conversion,
        /// or an audio download and merge for video-only streams. A failed resume reports the
        /// native code and returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ResumeDownload(DliItem e)
		{
			DliItemInfo info = e.UserData as DliItemInfo;
			int num = 0;
			// An audio job exists only after the video finished, so it is the one left to resume.
			uint downloadId = (info.DownloadAudioId > 0) ? info.DownloadAudioId : info.DownloadVideoId;
			num = AlnoZa.Utils.dlhpr.resumeDownload(downloadId);
			if (num != 0)
			{
				logWriter.Debug((string)ConcatArray(new object[]
				{
					StringTable.StringTable.Get(68378),
					downloadId,
					StringTable.StringTable.Get(68444),
					num
				}));
				if (!stopRequested && errorEventHandler != null)
				{
					errorEventHandler(taskId, childId, num);
				}
				return;
			}
			// Setting the state before TrackProgress makes it poll the same job chosen above:
			// DownloadVideoSuccessful selects the audio id.
			info.StartDownloadTime = GetNow();
			// The phase and stream kind are this item's own, not those left by the previous item.
			state = (info.DownloadAudioId > 0) ? State.DownloadVideoSuccessful : State.DetectionSucceeded;
			isVideoOnly = VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId).VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY;
			logWriter.Debug(StringTable.StringTable.Get(68468));
			TrackProgress(e);
			// With an audio job present, both files were already downloaded, so only the
			// completion check below remains.
			if (info.DownloadAudioId <= 0)
			{
				VssHelpers.StreamDef streamDefById = VssHelpers.GetStreamDefById(info.StreamDefs, info.SelectedItemFileId);
				bool conversionNeeded = propsProvider.@get<bool>(Main.PreferenceKeys.ConversionNeeded.ToString());
				// Conversion runs only when the ConversionNeeded preference is off, the video
				// download succeeded and the stream is an audio format.
				if (!conversionNeeded && state == State.DownloadVideoSuccessful && streamDefById.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
				{
					num = ConvertAudio(e);
				}
				if (stopRequested)
				{
					return;
				}
				if (state == State.DownloadVideoSuccessful && isVideoOnly)
				{
					num = DownloadAudioAndMerge(e);
				}
			}
			// Completion is reported only without a stop, without a failed state and with a 0
			// result from the last step.
			if (stopRequested || IsFailedState(state))
			{
				return;
			}
			if (downloadCompletedEventHandler != null && num == 0)
			{
				downloadCompletedEventHandler(taskId, childId);
			}
		}

        /// <summary>
        /// Downloads the thumbnail next to the output unless the selected format is itself a JPEG
        /// or there is no thumbnail URL. Errors during the download are logged only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DownloadArtwork(DliItem e)
		{
			VssHelpers.StreamDef streamDef = (e.UserData as DliItemInfo).GetSelectedFormat();
			if (streamDef != null && streamDef.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_JPEG)
			{
				return;
			}
			if (IsNullOrEmptyString(e.ThumbnailUrl))
			{
				return;
			}
			Uri address = new Uri(e.ThumbnailUrl);
			WebClient client = new WebClient();
			string text = (e.UserData as DliItemInfo).OutputFolder;
			// With no output folder set, the system temporary folder is used.
			if (IsNullOrEmptyString(text))
			{
				text = (string)GetTempPath();
			}
			// A failed folder creation is swallowed; the download below then throws inside its try
			// and is logged.
			if (!DirectoryExists(text))
			{
				try
				{
					CreateDirectory(text);
				}
				catch (Exception ex)
				{
					GetExceptionMessage(ex);
				}
			}
			// The file name comes from FileUtils.GetTempFileName in the chosen folder, with a
			// string-table suffix appended.
			string text2 = (string)ConcatStrings(FileUtils.GetTempFileName(e.Title, text, (string)ConcatStrings(StringTable.StringTable.Get(68536), e.Title)), StringTable.StringTable.Get(68560));
			try
			{
				// The path is stored before the download, so it stays set even when the download
				// throws, and DownloadVideo does not try again for this item.
				e.YTArtworkPath = text2;
				DownloadFile2(client, address, e.YTArtworkPath);
			}
			catch (Exception ex2)
			{
				logWriter.Debug((string)ConcatStrings(StringTable.StringTable.Get(68572), ex2.ToString()));
			}
		}

        /// <summary>
        /// Downloads the selected stream into OutputFileNameAfterDownloading. Native downloads are
        /// tracked by TrackProgress, which sets the video success or failure state. Streaming
        /// downloads block on rtmpEvent, whose callbacks set that state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DownloadVideo(DliItem e)
		{
			logWriter.Debug(StringTable.StringTable.Get(68624));
			if (IsNullOrEmptyString(e.YTArtworkPath))
			{
				DownloadArtwork(e);
			}
			DliItemInfo dliItemInfo = e.UserData as DliItemInfo;
			VssHelpers.StreamDef streamDefById = VssHelpers.GetStreamDefById(dliItemInfo.StreamDefs, dliItemInfo.SelectedItemFileId);
			string streamUrl = streamDefById.StreamUrl;
			// Every UrlType other than 70 uses the native download with the item's cookies.
			if (dliItemInfo.UrlType != 70)
			{
				dliItemInfo.DownloadVideoId = AlnoZa.Utils.dlhpr.download(streamUrl, Functions.UnicodeToByteArray(dliItemInfo.OutputFileNameAfterDownloading), dliItemInfo.Cookies);
				dliItemInfo.StartDownloadTime = GetNow();
				logWriter.Debug(StringTable.StringTable.Get(68746));
				TrackProgress(e);
			}
			else if (!GetRtmpManager().isInitialized())
			{
				logWriter.Error(StringTable.StringTable.Get(68678));
				state = State.DownloadVideoFailed;
				if (!stopRequested && errorEventHandler != null)
				{
					errorEventHandler(taskId, childId, -1);
				}
			}
			else
			{
				ResetEvent(rtmpEvent);
				dliItemInfo.DownloadVideoId = (uint)GetRtmpManager().startDownload(StringTable.StringTable.Get(68662), e.Url, e.Title, dliItemInfo.OutputFileNameAfterDownloading, streamDefById.FormatId);
				dliItemInfo.StartDownloadTime = GetNow();
				// Blocks until the manager's completed or failed callback, or Stop, signals
				// rtmpEvent. The event is reset before and after, so a Stop that came while no
				// streaming download waited does not end this wait at once.
				WaitForEvent(rtmpEvent);
				ResetEvent(rtmpEvent);
			}
			logWriter.Debug(StringTable.StringTable.Get(68814));
		}

        /// <summary>
        /// Downloads the first audio stream to a temporary file, moves the downloaded video to a
        /// second temporary name and merges both into the original output path, then deletes the
        /// temporary files. It returns 0 without merging when there is no audio stream or the audio
        /// did not finish; only a merge returns the converter's code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int DownloadAudioAndMerge(DliItem e)
		{
			logWriter.Debug(StringTable.StringTable.Get(68852));
			int num = 0;
			DliItemInfo dliItemInfo = e.UserData as DliItemInfo;
			string text = "";
			try
			{
				// If building the temporary name throws, the path stays empty and the audio
				// download gets an empty name.
				text = (string)ChangeFileExtension(FileUtils.GetTempFileName(e.Title, dliItemInfo.OutputFolder, ""), StringTable.StringTable.Get(68890));
				logWriter.Debug((string)ConcatStrings(StringTable.StringTable.Get(68902), text));
			}
			catch (Exception ex)
			{
				logWriter.Debug((string)ConcatStrings(StringTable.StringTable.Get(68928), ex.ToString()));
			}
			List<VssHelpers.StreamDef> audioStreams = dliItemInfo.GetAudioStreams();
			// With no audio stream the state stays DownloadVideoSuccessful and 0 is returned, so
			// Download still reports completion for the video-only file.
			if (GetStreamCount(audioStreams) <= 0)
			{
				return num;
			}
			VssHelpers.StreamDef audioStream = audioStreams[0];
			string audioUrl = audioStream.StreamUrl;
			dliItemInfo.DownloadAudioId = AlnoZa.Utils.dlhpr.download(audioUrl, Functions.UnicodeToByteArray(text), dliItemInfo.Cookies);
			logWriter.Debug(StringTable.StringTable.Get(68980));
			TrackProgress(e);
			// TrackProgress sets DownloadAudioSucceeded when the audio finishes; a failure or stop
			// leaves another state, and IsFailedState then blocks completion in the caller.
			if (state != State.DownloadAudioSucceeded)
			{
				return num;
			}
			string text2 = (string)ChangeFileExtension(FileUtils.GetTempFileName(e.Title, dliItemInfo.OutputFolder, ""), StringTable.StringTable.Get(69032));
			uint num2 = 0u;
			// File.Move fails when the target exists or the file is still held open, so the target
			// is deleted first and the move is retried every 300 ms. The 801st failure gives up
			// after about 240 seconds of waiting, and the merge still runs.
			while (true)
			{
				try
				{
					if (FileExists(text2))
					{
						DeleteFile(text2);
					}
					MoveFile(dliItemInfo.OutputFileNameAfterDownloading, text2);
					break;
				}
				catch (IOException ex2)
				{
					if (logWriter != null)
					{
						logWriter.Warning((string)ConcatFour(StringTable.StringTable.Get(69042), dliItemInfo.OutputFileNameAfterDownloading, StringTable.StringTable.Get(69134), GetExceptionMessage(ex2)));
					}
					if ((num2 = num2 + 1) > 800)
					{
						if (logWriter != null)
						{
							logWriter.Error((string)ConcatFour(StringTable.StringTable.Get(69152), dliItemInfo.OutputFileNameAfterDownloading, StringTable.StringTable.Get(69244), GetExceptionMessage(ex2)));
						}
						break;
					}
					SleepMs(300);
				}
			}
			// The video at the temporary name and the audio file are united into the original
			// output path.
			num = mmconv.uniteStreams(text2, text, dliItemInfo.OutputFileNameAfterDownloading);
			logWriter.Debug(StringTable.StringTable.Get(69262));
			if (num != 0 && !stopRequested && errorEventHandler != null)
			{
				errorEventHandler(taskId, childId, num);
			}
			// Temporary files are removed whether or not the merge succeeded; a failed delete is
			// only logged.
			try
			{
				if (FileExists(text2))
				{
					DeleteFile(text2);
				}
				if (FileExists(text))
				{
					DeleteFile(text);
				}
			}
			catch (IOException ex3)
			{
				if (logWriter != null)
				{
					logWriter.Error((string)ConcatStrings(StringTable.StringTable.Get(69316), GetExceptionMessage(ex3)));
				}
			}
			return num;
		}

        /// <summary>
        /// Moves the downloaded audio file to a temporary name and converts it back into the output
        /// path, then deletes the temporary file. It returns the converter's code, which is also
        /// reported as an error when non-zero.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int ConvertAudio(DliItem e)
		{
			logWriter.Debug(StringTable.StringTable.Get(69370));
			int num = 0;
			DliItemInfo dliItemInfo = e.UserData as DliItemInfo;
			string text = "";
			try
			{
				text = (string)ChangeFileExtension(FileUtils.GetTempFileName(e.Title, dliItemInfo.OutputFolder, ""), StringTable.StringTable.Get(69418));
			}
			catch (Exception ex)
			{
				logWriter.Debug((string)ConcatStrings(StringTable.StringTable.Get(69428), ex.ToString()));
			}
			try
			{
				if (FileExists(text))
				{
					DeleteFile(text);
				}
				// After a successful move the source no longer exists, so this delete matters only
				// when the move left a file at the output path.
				MoveFile(dliItemInfo.OutputFileNameAfterDownloading, text);
				if (FileExists(dliItemInfo.OutputFileNameAfterDownloading))
				{
					DeleteFile(dliItemInfo.OutputFileNameAfterDownloading);
				}
			}
			catch (IOException ex2)
			{
				if (logWriter != null)
				{
					logWriter.Error((string)ConcatStrings(StringTable.StringTable.Get(69480), GetExceptionMessage(ex2)));
				}
			}
			// The conversion runs even when the move failed, so it may read a missing temporary
			// file and return a non-zero code.
			num = mmconv.audioConvRaw(text, dliItemInfo.OutputFileNameAfterDownloading);
			logWriter.Debug(StringTable.StringTable.Get(69556));
			if (num != 0)
			{
				if (logWriter != null)
				{
					logWriter.Error((string)ConcatObjects(StringTable.StringTable.Get(69610), num));
				}
				if (!stopRequested && errorEventHandler != null)
				{
					errorEventHandler(taskId, childId, num);
				}
			}
			try
			{
				if (FileExists(text))
				{
					DeleteFile(text);
				}
			}
			catch (IOException ex3)
			{
				if (logWriter != null)
				{
					logWriter.Error((string)ConcatStrings(StringTable.StringTable.Get(69664), GetExceptionMessage(ex3)));
				}
			}
			return num;
		}

        /// <summary>
        /// Builds the output path for the item, creating the output folder when needed. With
        /// SkipDownloading set and the finished file present, it reports the item as completed and
        /// returns -1, which makes Download stop; otherwise it stores a path that is unique unless
        /// overwriting is allowed, and returns 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int PrepareOutputFileName(DliItem e)
		{
			string text = "";
			DliItemInfo info = e.UserData as DliItemInfo;
			int num = -1;
			// A playlist child's file name takes the parent's IndexToAddToFileName; other items
			// pass -1.
			if (info.BelongsToPlaylist && currentTask != null)
			{
				num = (((DliItem)currentTask.Item).UserData as DliItemInfo).IndexToAddToFileName;
			}
			// This first name, built with the last argument false, is the one the download writes
			// to.
			text = VideoDownloader.DownloadHelpers.BuildOutputFileName(propsProvider, e, extension, num, false);
			if (IsNullOrEmptyString(info.OutputFolder))
			{
				info.OutputFolder = propsProvider.getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString());
			}
			if (!DirectoryExists(info.OutputFolder))
			{
				try
				{
					CreateDirectory(info.OutputFolder);
				}
				catch (Exception ex)
				{
					logWriter.Debug((string)ConcatFour(StringTable.StringTable.Get(69718), info.OutputFolder, StringTable.StringTable.Get(69786), ex.ToString()));
					// On failure the folder falls back to the OutputFolder preference, which is
					// not created again here.
					info.OutputFolder = propsProvider.getString(AlnoZa.AppFxApi.Defs.PN.OutputFolder.ToString());
				}
			}
			text = (string)CombinePath(info.OutputFolder, text);
			// The second name, built with the last argument true, is the one checked by
			// SkipDownloading and used as both output names when skipping.
			string text2 = VideoDownloader.DownloadHelpers.BuildOutputFileName(propsProvider, e, extension, num, true);
			text2 = (string)CombinePath(info.OutputFolder, text2);
			if (propsProvider.getBool(Main.PreferenceKeys.SkipDownloading.ToString()) && FileExists(text2))
			{
				info.OutputFileNameAfterDownloading = text2;
				info.OutputFileNameAfterConversion = text2;
				if (!stopRequested && downloadCompletedEventHandler != null)
				{
					downloadCompletedEventHandler(taskId, childId);
				}
				return -1;
			}
			// Without OverrideExistingFiles, an existing file gets an index appended to its name
			// so the download does not replace it.
			if (!propsProvider.getBool(Main.PreferenceKeys.OverrideExistingFiles.ToString()) && FileExists(text))
			{
				text = FileUtils.AppendIndexToFileName(text);
			}
			// FileUtils.MakeCorrectPathLenght adjusts the final path length before it is stored.
			text = FileUtils.MakeCorrectPathLenght(text);
			info.OutputFileNameAfterDownloading = text;
			return 0;
		}

        /// <summary>
        /// A proxy counts as used only when the UseProxy setting is non-zero and a proxy address is
        /// set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsProxyUsed()
		{
			ProxyConfiguration num = (ProxyConfiguration)propsProvider.getInt(AlnoZa.AppFxApi.Defs.CommonPN.UseProxy.ToString());
			return num != 0 && !IsNullOrEmptyString(propsProvider.getString(AlnoZa.AppFxApi.Defs.PN.ProxyAddress.ToString()));
		}

        /// <summary>
        /// With a proxy, the proxy-specific preference is used. Otherwise a preference above 0 and
        /// below DEFAULT_NR_OF_CONNECTIONS is used as it is; an inactive product gets
        /// DEFAULT_NR_OF_CONNECTIONS, and an activated one reads the preference with the
        /// acceleration default.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int GetConnectionCount()
		{
			if (IsProxyUsed())
			{
				return propsProvider.@get<int>(Main.PreferenceKeys.NumberOfConnectionsThroughProxy.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY);
			}
			int num = propsProvider.@get<int>(Main.PreferenceKeys.NumberOfConnections.ToString(), 0);
			if (num < Main.DEFAULT_NR_OF_CONNECTIONS && num > 0)
			{
				return num;
			}
			if (!propsProvider.getBool(AlnoZa.AppFxApi.Defs.PN.IsActivated.ToString()))
			{
				return Main.DEFAULT_NR_OF_CONNECTIONS;
			}
			return propsProvider.@get<int>(Main.PreferenceKeys.NumberOfConnections.ToString(), Main.DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION);
		}

        /// <summary>
        /// Applies the connection and speed preferences to the native helper, then prepares the
        /// output path, downloads the video and runs the audio conversion or audio merge it needs.
        /// Completion is reported only when nothing failed; any exception is reported as code -1.
        /// An item without streams does nothing and fires no event.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Download(DliItem e)
		{
			logWriter.Debug(StringTable.StringTable.Get(69792));
			try
			{
				// The thread count is set only for a preference above 0; otherwise the native
				// helper's current setting stays.
				int num = propsProvider.getInt(Main.PreferenceKeys.NumberOfConnections.ToString());
				if (num > 0)
				{
					AlnoZa.Utils.dlhpr.setProperty(AlnoZa.Utils.dlhpr.s_pszConfig_downloadThreadCount, num.ToString());
				}
				// The speed limit is always sent; an absent preference sends 0.
				ulong num5 = (ulong)propsProvider.@get<int>(Main.PreferenceKeys.DownloadMaxSpeed.ToString(), 0);
				AlnoZa.Utils.dlhpr.setProperty(AlnoZa.Utils.dlhpr.s_pszConfig_maxDownloadSpeed, num5.ToString());
				DliItemInfo dliItemInfo = e.UserData as DliItemInfo;
				if (dliItemInfo.StreamDefs != null && GetStreamCount(dliItemInfo.StreamDefs) > 0)
				{
					VssHelpers.StreamDef streamDefById = VssHelpers.GetStreamDefById(dliItemInfo.StreamDefs, dliItemInfo.SelectedItemFileId);
					isVideoOnly = (streamDefById.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY);
					// A non-zero result means the existing file was reused and completion was
					// already reported.
					int num2 = PrepareOutputFileName(e);
					if (num2 != 0)
					{
						return;
					}
					DownloadVideo(e);
					if (stopRequested)
					{
						return;
					}
					bool conversionNeeded = propsProvider.@get<bool>(Main.PreferenceKeys.ConversionNeeded.ToString());
					// Example: an audio-format stream with ConversionNeeded off is converted in
					// place after a successful download.
					if (!conversionNeeded && state == State.DownloadVideoSuccessful && streamDefById.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_AUDIO)
					{
						num2 = ConvertAudio(e);
					}
					// A video-only stream gets its audio downloaded and merged; the merge result
					// replaces the conversion result.
					if (state == State.DownloadVideoSuccessful && isVideoOnly)
					{
						num2 = DownloadAudioAndMerge(e);
					}
					// The caller learns of success only here, so a failed phase or a non-zero step
					// result leaves the item without a completion event.
					if (!stopRequested && !IsFailedState(state) && downloadCompletedEventHandler != null && num2 == 0)
					{
						downloadCompletedEventHandler(taskId, childId);
					}
				}
			}
			catch (Exception e2)
			{
				if (logWriter != null)
				{
					logWriter.Error((string)ConcatStrings(StringTable.StringTable.Get(69828), e2.ToString()));
				}
				if (!stopRequested && errorEventHandler != null)
				{
					errorEventHandler(taskId, childId, -1);
				}
			}
			logWriter.Debug((string)ConcatObjects(StringTable.StringTable.Get(69866), stopRequested));
		}

        /// <summary>
        /// True for the four failure values; Initialization and every success value are false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsFailedState(State e)
		{
			return e == State.DetectionFailed || e == State.DownloadVideoFailed || e == State.DownloadAudioFailed || e == State.ConversionFailed;
		}

        /// <summary>
        /// Polls the native job every 300 ms until it finishes, fails or a stop is requested,
        /// turning bytes into a percent. For a video-only stream the bar is split between video and
        /// audio, so the two phases together run from 0 to 100. It also starts the speed-sampling
        /// thread, except during the audio phase of a merge.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TrackProgress(object e)
		{
			DliItem dliItem = e as DliItem;
			DliItemInfo dliItemInfo = dliItem.UserData as DliItemInfo;
			// Computed once at entry: false means this call tracks the video job, true means it
			// tracks the audio job after the video.
			bool videoDone = state == State.DownloadVideoSuccessful;
			bool videoOnly = VssHelpers.GetStreamDefById(dliItemInfo.StreamDefs, dliItemInfo.SelectedItemFileId).VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_VIDEO_ONLY;
			List<VssHelpers.StreamDef> audioStreams = dliItemInfo.GetAudioStreams();
			long audioSize = 0L;
			if (audioStreams != null && GetStreamCount(audioStreams) > 0)
			{
				audioSize = (long)audioStreams[0].Size;
			}
			long videoSize = (long)VssHelpers.GetStreamDefById(dliItemInfo.StreamDefs, dliItemInfo.SelectedItemFileId).Size;
			// Each weight is the stream's share of the combined size, shifted by 0.4 toward audio.
			// Example: 90 MB of video and 10 MB of audio give 0.5 and 0.5, so the video phase
			// fills 0 to 50 and the audio phase 50 to 100.
			double audioWeight = (double)audioSize / (double)(audioSize + videoSize) + 0.4;
			double videoWeight = (double)videoSize / (double)(audioSize + videoSize) - 0.4;
			// After the video succeeded, the audio job is polled; otherwise the video job.
			uint downloadId = (state == State.DownloadVideoSuccessful) ? dliItemInfo.DownloadAudioId : dliItemInfo.DownloadVideoId;
			// During the audio phase of a video-only item no speed thread starts, so speed is
			// sampled for one phase only.
			if (!videoOnly || !videoDone)
			{
				Thread thread = new Thread(new ParameterizedThreadStart(CalcSpeedLoop));
				StartThread(thread, dliItem);
			}
			while (dliItem != null)
			{
				if (stopRequested)
				{
					return;
				}
				// A paused item is polled every 100 ms without querying the native job, until its
				// state changes or a stop arrives.
				if (dliItem.State == DliItem.ItemState.Paused)
				{
					SleepMs(100);
					continue;
				}
				int result = 0;
				long downloaded = 0L;
				bool finished = false;
				AlnoZa.Utils.dlhpr.getProgress(downloadId, ref downloaded, ref result, ref finished);
				if (result != 0)
				{
					if (!stopRequested && errorEventHandler != null)
					{
						errorEventHandler(taskId, childId, result);
					}
					// A failure while still in DetectionSucceeded means the video failed; in any
					// later state it counts as an audio failure.
					state = (state == State.DetectionSucceeded) ? State.DownloadVideoFailed : State.DownloadAudioFailed;
					return;
				}
				if (IsInfinite(downloaded))
				{
					downloaded = videoDone ? audioSize : videoSize;
				}
				// Progress is reported only while below the current phase's size; a count at or
				// above it waits for the finished flag.
				if (downloaded < (videoDone ? audioSize : videoSize))
				{
					double percent;
					// A stream that has audio uses the plain percent of the video size, with no
					// weighting.
					if (!videoOnly)
					{
						percent = (double)downloaded / (double)videoSize * 100.0;
					}
					else if (!videoDone)
					{
						percent = (double)downloaded / (double)videoSize * 100.0 * videoWeight;
					}
					else
					{
						percent = (double)downloaded / (double)audioSize * 100.0 * audioWeight + videoWeight * 100.0;
					}
					if (!stopRequested && progressEventHandler != null)
					{
						progressEventHandler(taskId, childId, percent);
					}
				}
				if (finished)
				{
					logWriter.Debug(StringTable.StringTable.Get(69942));
					// The first phase of a video-only item does not report 100, so the bar does
					// not jump to full before the audio is downloaded.
					if (!stopRequested && (videoDone || !videoOnly) && progressEventHandler != null)
					{
						progressEventHandler(taskId, childId, 100.0);
					}
					// Advances one phase: DetectionSucceeded becomes DownloadVideoSuccessful, any
					// later phase DownloadAudioSucceeded.
					state = (state == State.DetectionSucceeded) ? State.DownloadVideoSuccessful : State.DownloadAudioSucceeded;
					return;
				}
				SleepMs(300);
			}
		}

        /// <summary>
        /// Allocates the shared buffers and creates the gate open, so the first detection passes,
        /// and the streaming event closed, so a streaming wait blocks until a callback.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static VideoDownloadHelper()
		{
			infoBuffer = new StringBuilder(InfoBufferSize);
			jobBuffer = new StringBuilder(JobBufferSize);
			detectEvent = new ManualResetEvent(true);
			rtmpEvent = new ManualResetEvent(false);
		}

		/// <summary>
		/// Monitor.Enter is reentrant for the owning thread, and each enter must be matched by
		/// ExitLock on the same object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void EnterLock(object e)
		{
			Monitor.Enter(e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ExitLock(object e)
		{
			Monitor.Exit(e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SleepMs(int e)
		{
			Thread.Sleep(e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsThreadAlive(object e)
		{
			return ((Thread)e).IsAlive;
		}

		/// <summary>
		/// Reads the count without taking tasksLock; callers such as WorkerLoop use it outside the
		/// lock.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetQueueCount(object e)
		{
			return ((List<QueuedTask>)e).Count;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void StartThread(object e, object m)
		{
			((Thread)e).Start(m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ClearQueue(object e)
		{
			((List<QueuedTask>)e).Clear();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ResetEvent(object e)
		{
			return ((EventWaitHandle)e).Reset();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void StartWorker(object e)
		{
			((Thread)e).Start();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AbortThread(object e)
		{
			((Thread)e).Abort();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool SignalEvent(object e)
		{
			return ((EventWaitHandle)e).Set();
		}

		/// <summary>
		/// string.Concat treats a null argument as empty and calls ToString on the others, so
		/// numbers and booleans can be logged directly.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatObjects(object e, object m)
		{
			return string.Concat(e, m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatArray(object e)
		{
			return string.Concat((object[])e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetBufferLength(object e)
		{
			return ((StringBuilder)e).Length;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetBufferLength(object e, int m)
		{
			((StringBuilder)e).Length = m;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetBufferCapacity(object e, int m)
		{
			((StringBuilder)e).Capacity = m;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CollectGarbage()
		{
			GC.Collect();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CombinePath(object e, object m)
		{
			return Path.Combine((string)e, (string)m);
		}

		/// <summary>
		/// Both arguments are cast to string, so only strings or nulls may be passed.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatStrings(object e, object m)
		{
			return (string)e + (string)m;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsNullOrEmptyString(object e)
		{
			return string.IsNullOrEmpty((string)e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static DateTime GetNow()
		{
			return DateTime.Now;
		}

		/// <summary>
		/// Blocks without a timeout and returns the index of the lowest signalled handle in the
		/// array.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int WaitAnyHandle(object e)
		{
			return WaitHandle.WaitAny((WaitHandle[])e);
		}

		/// <summary>
		/// A value of -1 means Timeout.Infinite: -1 as due time disables the timer, and -1 as
		/// period makes it fire once.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ChangeTimer(object e, int m, int o)
		{
			return ((System.Threading.Timer)e).Change(m, o);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringContains(object e, object m)
		{
			return ((string)e).Contains((string)m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConvertToCharArray(object e)
		{
			return ((string)e).ToCharArray();
		}

		/// <summary>
		/// TrimStart removes every leading character found in the set, in any order, not one exact
		/// prefix.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object TrimStartChars(object e, object m)
		{
			return ((string)e).TrimStart((char[])m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object TrimEndChars(object e, object m)
		{
			return ((string)e).TrimEnd((char[])m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SplitString(object e, object m, StringSplitOptions o)
		{
			return ((string)e).Split((char[])m, o);
		}

		/// <summary>
		/// Each argument is cast to string, so callers convert numbers with ToString first.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatFour(object e, object m, object o, object x)
		{
			return (string)e + (string)m + (string)o + (string)x;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReplaceString(object e, object m, object o)
		{
			return ((string)e).Replace((string)m, (string)o);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetStreamCount(object e)
		{
			return ((List<VssHelpers.StreamDef>)e).Count;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ProcessThumbnail(object e)
		{
			VideoDownloader.DownloadHelpers.DownloadThumbnail(e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetTempPath()
		{
			return Path.GetTempPath();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool DirectoryExists(object e)
		{
			return Directory.Exists((string)e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateDirectory(object e)
		{
			return Directory.CreateDirectory((string)e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetExceptionMessage(object e)
		{
			return ((Exception)e).Message;
		}

		/// <summary>
		/// WebClient.DownloadFile blocks until the file is written or throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DownloadFile2(object e, object m, object o)
		{
			((WebClient)e).DownloadFile((Uri)m, (string)o);
		}

		/// <summary>
		/// Waits without a timeout, so only a signal on the event ends it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool WaitForEvent(object e)
		{
			return ((WaitHandle)e).WaitOne();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ChangeFileExtension(object e, object m)
		{
			return Path.ChangeExtension((string)e, (string)m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool FileExists(object e)
		{
			return File.Exists((string)e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DeleteFile(object e)
		{
			File.Delete((string)e);
		}

		/// <summary>
		/// File.Move throws IOException when the destination exists, which is why callers delete
		/// the target first.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void MoveFile(object e, object m)
		{
			File.Move((string)e, (string)m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsInfinite(double e)
		{
			return double.IsInfinity(e);
		}
	}
}
