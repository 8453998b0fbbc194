/*
 * Runs DVD-video creation through CDvdCreatorWrapper on a background worker and reports the
 * outcome in a progress window. The constructor creates the wrapper and registers the progress and
 * status callbacks. Start2 stores the files and preset, then starts the worker, whose DoWork calls
 * CreateDvd to configure and run the wrapper. The fields success, resultMessage and cancelled are
 * shared by CreateDvd, the callbacks and Cancel, and OnComplete reads them on completion. The
 * completion step may show the result, play a sound and launch a player.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.TaldeBex;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;

namespace DvdCreator
{
	internal partial class DvdCreationWorker : WorkerBase
	{
		/// <summary>
		/// Each entry is added to the wrapper as one movie in CreateDvd.
		/// </summary>
		private IList<string> files;

		private Preset preset;

		/// <summary>
		/// Set true only at the end of CreateDvd, when the run was not cancelled and no error
		/// message was recorded; DoWork, OnCreationFinished and LaunchPlayer all read it.
		/// </summary>
		private bool success;

		/// <summary>
		/// Cleared just before wr_start, so a non-null value afterwards can only come from
		/// ReportError.
		/// </summary>
		private string resultMessage;

		/// <summary>
		/// Both callback delegates are kept in fields, so they stay reachable for as long as this
		/// worker after being handed to the wrapper.
		/// </summary>
		private OnStatusCallback statusCallback;

		private OnProgressCallback progressCallback;

		/// <summary>
		/// Captured on the calling thread in Start2 and applied in DoWork, so text built on the
		/// worker thread uses the caller's UI culture.
		/// </summary>
		private CultureInfo uiCulture;

		private string caption;

		/// <summary>
		/// At 2 a successful run only hides the progress window; at 1 the player enqueues the disc;
		/// below 2 a player may be launched.
		/// </summary>
		private int stage;

		private bool isActive;

		private bool isCompleting;

		/// <summary>
		/// The wrapper object is created before the callbacks are registered with it.
		/// </summary>
		public DvdCreationWorker(ILogWriter log)
		{
			InitializeWorker(this);
			if (log == null)
			{
				throw new ArgumentNullException("log");
			}
			Log = log;
			this.bgw.WorkerSupportsCancellation = true;
			base.Complete += this.OnComplete;
			CDvdCreatorWrapper.wr_create();
			this.statusCallback = new OnStatusCallback(this.OnStatus);
			this.progressCallback = new OnProgressCallback(this.OnProgress);
			CDvdCreatorWrapper.wr_setProgressDelegate(this.progressCallback);
			CDvdCreatorWrapper.wr_setStatusDelegate(this.statusCallback);
		}

		private void OnComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			this.OnCreationFinished(this.success, this.resultMessage);
		}

		public string Caption
		{
			get
			{
				return this.caption;
			}
			set
			{
				this.caption = value;
			}
		}

		public int Stage
		{
			get
			{
				return this.stage;
			}
			set
			{
				this.stage = value;
			}
		}

		public bool IsActive
		{
			get
			{
				return this.isActive;
			}
			set
			{
				this.isActive = value;
			}
		}

		public bool IsCompleting
		{
			get
			{
				return this.isCompleting;
			}
			set
			{
				this.isCompleting = value;
			}
		}

		/// <summary>
		/// Returns 0 at once, because the work runs asynchronously; the preset must be non-null,
		/// since CreateDvd reads it.
		/// </summary>
		public int Start2(IList<string> filesToCreateDVD, Preset preset)
		{
			this.preset = preset;
			this.files = filesToCreateDVD;
			this.uiCulture = Thread.CurrentThread.CurrentUICulture;
			this.bgw.RunWorkerAsync();
			return 0;
		}

		protected override void bgw_DoWork(object sender, DoWorkEventArgs e)
		{
			Thread.CurrentThread.CurrentUICulture = this.uiCulture;
			DvdCreationWorker worker = sender as DvdCreationWorker;
			// Waits at most 100 × 20 ms, about two seconds, for the progress display to become
			// Ready; it stops early if none is attached.
			for (int i = 0; i < 100; i++)
			{
				Thread.Sleep(20);
				if (worker.iprogress == null || worker.iprogress.Ready)
				{
					break;
				}
			}
			if (worker.iprogress != null)
			{
				worker.iprogress.SetProgress(1);
				worker.iprogress.SetTotalProgress(1);
			}
			this.CreateDvd();
			// A cancelled or failed creation ends as cancelled, so the caller keeps the source files.
			e.Cancel = !this.success;
		}

		private void CreateDvd()
		{
			// ReportError removes exactly these two lines if creation fails.
			this.iprogress.AddProcessString(new ProcessingString(this.Caption, this.iprogress.GetColor(ProgressColorKind.pckWarningString)), false);
			this.iprogress.AddProcessString(new ProcessingString(CommonData.DVDVideoCreation, this.iprogress.GetColor(ProgressColorKind.pckWarningString), true), false);
			// Caption doubles as the output folder, so temporary files go in a "temp" subfolder of
			// it.
			string tempDirectory = Path.Combine(this.Caption, "temp");
			TDVSAudioStreamOptions tdvsaudioStreamOptions = default(TDVSAudioStreamOptions);
			tdvsaudioStreamOptions.nFormatType = this.preset.AudioFormat;
			tdvsaudioStreamOptions.nBitRate = this.preset.AudioBitrate;
			tdvsaudioStreamOptions.nSampleRate = this.preset.AudioSampleRate;
			tdvsaudioStreamOptions.nChannels = this.preset.AudioChannels;
			TDVSVideoStreamOptions tdvsvideoStreamOptions = default(TDVSVideoStreamOptions);
			tdvsvideoStreamOptions.nContainerType = 8;
			tdvsvideoStreamOptions.nVideoCodecType = 70;
			tdvsvideoStreamOptions.nHeight = this.preset.VideoHeight;
			tdvsvideoStreamOptions.dFrameRate = this.preset.VideoFrameRate;
			tdvsvideoStreamOptions.nBitRate = this.preset.VideoBitrate;
			tdvsvideoStreamOptions.nWidth = this.preset.VideoWidth;
			// Only an exact 25.0 frame rate selects PAL; any other value, such as 29.97, clears
			// it.
			if (tdvsvideoStreamOptions.dFrameRate == 25.0)
			{
				CDvdCreatorWrapper.wr_setPal(true);
			}
			else
			{
				CDvdCreatorWrapper.wr_setPal(false);
			}
			foreach (string file in this.files)
			{
				// wr_movieAdd fills nId; the stream ids of -1 are passed unchanged for every file.
				int nId = 0;
				int videoStreamId = -1;
				int audioStreamId = -1;
				CDvdCreatorWrapper.wr_movieAdd(file, ref nId);
				CDvdCreatorWrapper.wr_addOutputVideoFormat(nId, videoStreamId, tdvsvideoStreamOptions);
				CDvdCreatorWrapper.wr_addOutputAudioFormat(nId, audioStreamId, tdvsaudioStreamOptions);
			}
			try
			{
				Directory.CreateDirectory(tempDirectory);
				CDvdCreatorWrapper.wr_setTmpDirectory(tempDirectory);
			}
			catch (Exception)
			{
				// If the temp folder cannot be created, the output folder itself is used as the
				// temporary folder.
				tempDirectory = this.Caption;
				CDvdCreatorWrapper.wr_setTmpDirectory(tempDirectory);
			}
			CDvdCreatorWrapper.wr_setOutputDirectory(this.Caption);
			// The finally block deletes the temporary folder whether wr_start returns or throws,
			// and it ignores any deletion failure.
			try
			{
				try
				{
					this.resultMessage = null;
					CDvdCreatorWrapper.wr_start();
				}
				catch (Exception ex)
				{
					this.ReportError(ex);
					return;
				}
			}
			finally
			{
				try
				{
					Directory.Delete(tempDirectory, true);
				}
				catch (Exception)
				{
				}
			}
			// After a cancel, success stays false and no result message is set. After a reported
			// error, the error result is kept.
			if (this.cancelled || this.resultMessage != null)
			{
				return;
			}
			this.success = true;
			this.resultMessage = CommonData.ConversionCompleteSuccessful;
		}

		/// <summary>
		/// Replaces the two lines added by CreateDvd with the caption, and records a failed result.
		/// </summary>
		private void ReportError(Exception ex)
		{
			this.iprogress.RemoveLastProcessString();
			this.iprogress.RemoveLastProcessString();
			this.iprogress.AddProcessString(this.Caption);
			this.success = false;
			this.resultMessage = CommonData.ConversionError;
			if (Log.IsErrorEnabled)
			{
				Log.Error("Conversion error. ERROR: " + ex.Message);
			}
		}

		/// <summary>
		/// The cancelled flag is set first, so OnProgress stops updating the display and
		/// OnCreationFinished returns without showing a result.
		/// </summary>
		public override void Cancel()
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug("Cancel DVD creation");
			}
			this.cancelled = true;
			CDvdCreatorWrapper.wr_cancel();
			this.bgw.CancelAsync();
			this.iprogress.HideAndClear();
		}

		/// <summary>
		/// A successful run in an active stage-2 job only hides progress. Otherwise a cancelled run
		/// ends silently; a sound plays only when IsCompleting; a check or cross icon with a
		/// matching colour is shown; then LaunchPlayer runs.
		/// </summary>
		private void OnCreationFinished(bool success, string message)
		{
			if (success && this.IsActive && this.Stage == 2)
			{
				this.iprogress.HideAndClear();
				return;
			}
			this.IsActive = false;
			if (this.cancelled)
			{
				return;
			}
			if (this.IsCompleting)
			{
				Functions.FinishSound finishSound;
				if (success)
				{
					finishSound = Functions.FinishSound.fsSuccess;
				}
				else
				{
					finishSound = Functions.FinishSound.fsUnsuccess;
				}
				Functions.PlayFinishSound(finishSound);
			}
			FormProgress formProgress = this.iprogress as FormProgress;
			FormProgress.CommonIcons commonIcon;
			if (success)
			{
				commonIcon = FormProgress.CommonIcons.ciGreenCheck;
			}
			else
			{
				commonIcon = FormProgress.CommonIcons.ciRedCross;
			}
			formProgress.AddProcessString(message, commonIcon, this.iprogress.GetColor(success ? ProgressColorKind.pckSuccess : ProgressColorKind.pckError));
			this.iprogress.DisplayMode = ProgressDisplayMode.dmShowProgress;
			this.LaunchPlayer();
		}

		/// <summary>
		/// The player path is read from the registry value named after Programs.ID.pidVLC; a read
		/// failure or a missing file skips the launch.
		/// </summary>
		private void LaunchPlayer()
		{
			if (!this.success || this.Stage >= 2)
			{
				return;
			}
			string fileName = null;
			try
			{
				Regedit regedit = new Regedit(Programs.APP_PATHS_REG_KEY, Regedit.HKEY.HKEY_CURRENT_USER, false);
				fileName = (string)regedit.GetValue(Programs.ID.pidVLC.ToString(), "");
			}
			catch (Exception)
			{
				if (Log.IsErrorEnabled)
				{
					Log.Error("Failed to get application path from registry");
				}
				return;
			}
			if (!File.Exists(fileName))
			{
				return;
			}
			// Leading and trailing backslashes are trimmed, so "D:\Out\" becomes "D:\Out" and the
			// open path is "D:\Out\VIDEO_TS\VIDEO_TS.IFO".
			string dvdPath = this.Caption.Trim(new char[]
			{
				'\\'
			});
			string text = string.Format("--one-instance \"--open={0}\\VIDEO_TS\\VIDEO_TS.IFO\" --dvdsimple-menu \"--open=dvd://{1}\\VIDEO_TS\"", dvdPath, "");
			// Stage 1 builds the arguments as an enqueue command instead.
			if (this.Stage == 1)
			{
				text = string.Format("--playlist-enqueue \"--open={0}\\VIDEO_TS\\VIDEO_TS.IFO\" --dvdmenu \"--open=dvd://{1}\\VIDEO_TS\"", dvdPath, "");
			}
			Process process = new Process();
			process.StartInfo.FileName = fileName;
			process.StartInfo.Arguments = text;
			process.Start();
			this.iprogress.HideAndClear();
		}

		/// <summary>
		/// The wrapper reports a fraction, scaled here to a percentage, so 0.37 becomes 37.
		/// DoEvents keeps the UI message loop running while this callback is executing.
		/// </summary>
		private int OnProgress(double progress)
		{
			progress *= 100.0;
			if (!this.cancelled)
			{
				this.iprogress.SetProgress(progress);
			}
			Application.DoEvents();
			return 0;
		}

		/// <summary>
		/// Only status 6 is handled: nError goes into a "Code=..." message, and ReportError marks
		/// the run as failed.
		/// </summary>
		private int OnStatus(int status, int nError)
		{
			if (status == 6)
			{
				Exception ex = new Exception("Code=" + nError);
				this.ReportError(ex);
			}
			return 0;
		}
	}
}
