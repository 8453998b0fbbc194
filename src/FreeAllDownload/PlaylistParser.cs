/*
 * Queues playlist-parsing jobs and runs them one at a time, in arrival order, on a background
 * thread. AddTask appends under syncRoot and starts a worker if none is alive. The worker passes
 * each URL with preallocated info and URL buffers to dlhpr.parsePlaylist, removes the job, and
 * reports the results through completedEventHandler. Stop, RemoveTask and RemoveAllTasks cancel
 * the task being parsed by passing its source to dlhpr.stopParsingPlaylist. When the queue
 * empties, the worker frees its buffers and restarts itself if tasks arrived meanwhile.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	public class PlaylistParser
	{
		/// <summary>
		/// Source holds the URL string given to AddTask and is cast back to string for every parser
		/// call.
		/// </summary>
		private class PlaylistTask
		{
			public uint TaskId;

			public object Source;

			public int OriginalUrlType;

			public int SubType;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public PlaylistTask(uint taskId, string source, int originalUrlType, int subType)
			{
				TaskId = taskId;
				Source = source;
				OriginalUrlType = originalUrlType;
				SubType = subType;
			}
		}

		/// <summary>
		/// Raised on the worker thread with the task id, the parser's error code, and the info and
		/// URL text converted from UTF-8.
		/// </summary>
		public delegate void OnCompletedEventHandler(uint taskID, int nErrCode, string sInfo, string sPlaylistUrls);

		private ILogWriter logWriter;

		private Thread workerThread;

		/// <summary>
		/// Set to 84,000,000 by the static constructor; used both as the buffer capacity and as the
		/// size passed to the parser.
		/// </summary>
		private static uint urlsBufferSize;

		private StringBuilder urlsBuffer;

		private static uint infoBufferSize;

		private StringBuilder infoBuffer;

		private List<PlaylistTask> tasks;

		public OnCompletedEventHandler completedEventHandler;

		private object syncRoot;

		/// <summary>
		/// Read by Stop and RemoveTask to cancel the running parse by its source URL.
		/// </summary>
		private PlaylistTask currentTask;

		private bool stopRequested;

		[MethodImpl(MethodImplOptions.NoInlining)]
		private PlaylistTask FindTask(uint taskId)
		{
			if (tasks == null || tasks.Count <= 0)
			{
				return null;
			}
			foreach (PlaylistTask task in tasks)
			{
				if (task.TaskId == taskId)
				{
					return task;
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddTask(uint taskId, string sUrl, int nOriginalUrlType, int nSubType)
		{
			object lockObject;
			Monitor.Enter(lockObject = syncRoot);
			try
			{
				// If the worker is alive, Start returns false and the running loop picks up the
				// new task.
				tasks.Add(new PlaylistTask(taskId, sUrl, nOriginalUrlType, nSubType));
				Start();
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveTask(uint taskId)
		{
			object lockObject;
			Monitor.Enter(lockObject = syncRoot);
			try
			{
				// Cancels only the task being parsed; the worker still holds it locally, so it
				// still removes the job and raises completion once parsePlaylist returns.
				if (currentTask != null && currentTask.TaskId == taskId)
				{
					dlhpr.stopParsingPlaylist((string)currentTask.Source);
					currentTask = null;
				}
				tasks.Remove(FindTask(taskId));
				if (tasks.Count > 0)
				{
					Start();
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveAllTasks()
		{
			object lockObject;
			Monitor.Enter(lockObject = syncRoot);
			try
			{
				Stop();
				currentTask = null;
				tasks.Clear();
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private PlaylistTask DequeueTask()
		{
			PlaylistTask result = null;
			object lockObject;
			Monitor.Enter(lockObject = syncRoot);
			try
			{
				if (tasks.Count > 0)
				{
					result = tasks[0];
					tasks.Remove(result);
				}
			}
			finally
			{
				Monitor.Exit(lockObject);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PlaylistParser(ILogWriter log = null)
		{
			urlsBuffer = new StringBuilder((int)urlsBufferSize);
			infoBuffer = new StringBuilder((int)infoBufferSize);
			tasks = new List<PlaylistTask>();
			syncRoot = new object();
			if (log != null)
			{
				SetLogger(log);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLogger(ILogWriter log)
		{
			logWriter = log;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Start()
		{
			if (workerThread != null && workerThread.IsAlive)
			{
				return false;
			}
			// Buffers are recreated here because the worker sets them to null on exit.
			urlsBuffer = new StringBuilder((int)urlsBufferSize);
			infoBuffer = new StringBuilder((int)infoBufferSize);
			workerThread = new Thread(ParseThreadProc);
			workerThread.Start();
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool StopImmediatly()
		{
			Stop();
			if (workerThread != null && workerThread.IsAlive)
			{
				workerThread.Abort();
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Stop()
		{
			stopRequested = true;
			if (currentTask != null)
			{
				dlhpr.stopParsingPlaylist((string)currentTask.Source);
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ParseThreadProc()
		{
			if (logWriter != null)
			{
				logWriter.Debug(StringTable.StringTable.Get(70002));
			}
			// Reset on each thread start, so a Stop call affects only the worker already running.
			stopRequested = false;
			while (tasks.Count > 0)
			{
				PlaylistTask task = DequeueTask();
				currentTask = task;
				if (stopRequested || task == null)
				{
					break;
				}
				// Setting Length to 0 clears content but keeps capacity, so the buffers are reused
				// across tasks.
				urlsBuffer.Length = 0;
				infoBuffer.Length = 0;
				int errCode = dlhpr.parsePlaylist((string)task.Source, task.OriginalUrlType, task.SubType, infoBuffer, infoBufferSize, urlsBuffer, urlsBufferSize);
				dlhpr.dlhpr_removeJob(task.TaskId);
				if (completedEventHandler != null)
				{
					completedEventHandler(task.TaskId, errCode, Functions.Utf8ToUnicode(infoBuffer.ToString()).ToString(), Functions.Utf8ToUnicode(urlsBuffer.ToString()));
				}
			}
			urlsBuffer.Length = 0;
			infoBuffer.Length = 0;
			// Shrinking capacity and dropping the references releases the large URL buffer between
			// runs.
			urlsBuffer.Capacity = 1;
			infoBuffer.Capacity = 1;
			urlsBuffer = null;
			infoBuffer = null;
			GC.Collect();
			if (logWriter != null)
			{
				logWriter.Debug(StringTable.StringTable.Get(70078));
			}
			object endLock;
			Monitor.Enter(endLock = syncRoot);
			try
			{
				// Clearing workerThread under the lock AddTask uses means a task added during
				// shutdown is either seen by this check or starts its own thread.
				workerThread = null;
				if (tasks.Count > 0)
				{
					Start();
				}
			}
			finally
			{
				Monitor.Exit(endLock);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static PlaylistParser()
		{
			urlsBufferSize = 84000000u;
			infoBufferSize = 5000u;
		}
	}
}
