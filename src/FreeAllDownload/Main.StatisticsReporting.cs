/*
 * Forwards the main window's media events (items added, needing authorization, downloaded, failing
 * to download or convert) and a flush request to statManager. Every method follows one pattern: it
 * returns silently when CanReportStats() is false, makes a single statManager call, and turns any
 * exception into an error log entry, so a reporting failure never reaches the caller.
 * StatMgrException is caught separately so its SystemError and CustomError codes reach the log.
 * Nothing is logged when Log.IsErrorEnabled is false, so a lost report then leaves no trace.
 */
using System;
using System.Runtime.CompilerServices;

using AlnoZa.AppFx;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>
		/// NoInlining stops the JIT from folding this method into its caller, so each reporting
		/// method keeps its own frame in stack traces.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReportMediaItemRequiresAuth()
		{
			// A false result skips the statManager call and the logging alike, so the method
			// simply does nothing.
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// Takes no arguments; only the fact that an item needed authorization is recorded.
				statManager.onMediaItemRequiresAuthAdded();
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				// The check avoids building the concatenated message when error logging is off.
				if (Log.IsErrorEnabled)
				{
					// The "Message" field is filled with ex.ToString(), which holds the exception
					// type, message and stack trace rather than the bare message.
					Log.Error(string.Concat(new string[]
					{
						"onMediaItemRequiresAuthAdded(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				// Any non-statistics exception lands here; this catch must stay after the
				// StatMgrException one, since C# rejects a more specific catch placed below a
				// general one.
				if (Log.IsErrorEnabled)
				{
					Log.Error("onMediaItemRequiresAuthAdded() failed: " + ex2.ToString());
				}
			}
		}
		/// <summary>
		/// Reports a newly added item using only its url_type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReportMediaItemAdded(int url_type)
		{
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// Uses the single-int overload of onMediaItemAdded; the siblings below pick other
				// overloads by argument types.
				statManager.onMediaItemAdded(url_type);
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(string.Concat(new string[]
					{
						"onMediaItemAdded(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("onMediaItemAdded() failed: " + ex2.ToString());
				}
			}
		}
		/// <summary>
		/// Adds the long duration_ms to the added-item report.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReportMediaItemAddedWithSize(int url_type, long duration_ms)
		{
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// The (int, long) overload is chosen, so duration_ms travels with url_type.
				statManager.onMediaItemAdded(url_type, duration_ms);
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(string.Concat(new string[]
					{
						"onMediaItemAdded(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("onMediaItemAdded() failed: " + ex2.ToString());
				}
			}
		}
		/// <summary>
		/// Adds a format_id string to the added-item report.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReportMediaItemAddedWithUrl(int url_type, string format_id)
		{
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// The (int, string) overload is chosen; a null format_id is passed through
				// unchanged.
				statManager.onMediaItemAdded(url_type, format_id);
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(string.Concat(new string[]
					{
						"onMediaItemAdded(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("onMediaItemAdded() failed: " + ex2.ToString());
				}
			}
		}
		/// <summary>
		/// Same guard and error handling as the other added-item reports.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReportMediaItemAddedWithSizeAndUrl(int url_type, long duration_ms, string format_id)
		{
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// Its failures are logged under the onMediaItemAdded() label shared by every
				// added-item report.
				statManager.onMediaItemAdded(url_type, duration_ms);
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(string.Concat(new string[]
					{
						"onMediaItemAdded(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("onMediaItemAdded() failed: " + ex2.ToString());
				}
			}
		}
		/// <summary>
		/// Reports a finished download by url_type alone.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReportMediaItemDownloaded(int url_type)
		{
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// The int overload of onMediaItemDownloaded is called.
				statManager.onMediaItemDownloaded(url_type);
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(string.Concat(new string[]
					{
						"onMediaItemDownloaded(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("onMediaItemDownloaded() failed: " + ex2.ToString());
				}
			}
		}
		/// <summary>
		/// Reports a finished download by a bool flag only, with no url type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReportMediaItemDownloadedWithFlag(bool tracked)
		{
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// The bool overload of onMediaItemDownloaded is called.
				statManager.onMediaItemDownloaded(tracked);
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(string.Concat(new string[]
					{
						"onMediaItemDownloaded(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("onMediaItemDownloaded() failed: " + ex2.ToString());
				}
			}
		}
		/// <summary>
		/// Public, so code outside this class can report a download together with its byte count.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void statistics_onMediaItemDownloaded(int urlType, long downloadedBytes)
		{
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// The (int, long) overload pairs urlType with downloadedBytes.
				statManager.onMediaItemDownloaded(urlType, downloadedBytes);
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(string.Concat(new string[]
					{
						"onMediaItemDownloaded(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("onMediaItemDownloaded() failed: " + ex2.ToString());
				}
			}
		}
		/// <summary>
		/// Reports a finished download with the source file name used in post-processing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReportMediaItemDownloadedWithUrl(int urlType, string postProcSrcFileName)
		{
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// The (int, string) overload is called; the file name is passed as given.
				statManager.onMediaItemDownloaded(urlType, postProcSrcFileName);
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(string.Concat(new string[]
					{
						"onMediaItemDownloaded(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("onMediaItemDownloaded() failed: " + ex2.ToString());
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReportMediaItemDownloadedWithSizeAndUrl(int urlType, long downloadedBytes, string postProcSrcFileName)
		{
			// This method is guarded by CanReportStats like the other reporting methods.
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// Calls the three-argument overload, so urlType, downloadedBytes and
				// postProcSrcFileName arrive in one report.
				statManager.onMediaItemDownloaded(urlType, downloadedBytes, postProcSrcFileName);
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(string.Concat(new string[]
					{
						"onMediaItemDownloaded(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("onMediaItemDownloaded() failed: " + ex2.ToString());
				}
			}
		}
		/// <summary>
		/// Public; url defaults to "", so callers may pass only an error code.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void statistics_onDownloadMediaItemFailed(int errorCode, string url = "")
		{
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// Null and "" both select the one-argument overload:
				// statistics_onDownloadMediaItemFailed(5) calls onDownloadMediaItemFailed(5),
				// while passing a non-empty url calls onDownloadMediaItemFailed(5, url).
				if (!string.IsNullOrEmpty(url))
				{
					statManager.onDownloadMediaItemFailed(errorCode, url);
				}
				else
				{
					statManager.onDownloadMediaItemFailed(errorCode);
				}
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				// Either overload's StatMgrException is logged under the same
				// onDownloadMediaItemFailed() label, so the log does not show whether a url was
				// sent.
				if (Log.IsErrorEnabled)
				{
					Log.Error(string.Concat(new string[]
					{
						"onDownloadMediaItemFailed(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("onDownloadMediaItemFailed() failed: " + ex2.ToString());
				}
			}
		}
		/// <summary>
		/// Public; reports a conversion failure by error code alone.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void statistics_onConvertMediaItemFailed(int errorCode)
		{
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// Only the code is sent; no url or file name goes with it.
				statManager.onConvertMediaItemFailed(errorCode);
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(string.Concat(new string[]
					{
						"onConvertMediaItemFailed(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("onConvertMediaItemFailed() failed: " + ex2.ToString());
				}
			}
		}
		/// <summary>
		/// Guarded like the reports, so when CanReportStats() is false nothing is flushed either.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FlushStatistics()
		{
			if (!CanReportStats())
			{
				return;
			}
			try
			{
				// A failed flush is only logged, so the caller carries on as if it succeeded.
				statManager.flushStatistics();
			}
			catch (AlnoZa.SlibPinv.StatMgrException ex)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error(string.Concat(new string[]
					{
						"flushStatistics(): statistics.SystemError == ",
						ex.SystemError.ToString(),
						", statistics.CustomError == ",
						ex.CustomError.ToString(),
						", statistics.Message == ",
						ex.ToString()
					}));
				}
			}
			catch (Exception ex2)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("flushStatistics() failed: " + ex2.ToString());
				}
			}
		}
	}
}
