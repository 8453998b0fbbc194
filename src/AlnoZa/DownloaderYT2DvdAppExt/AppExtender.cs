/*
 * Adds DVD creation to the main form that the base AppExtender manages. Init registers a stored
 * media-size setting and looks up existing controls on the form. The first ModifyForm call shrinks
 * the download list and adds a disc size bar and labels in the freed space. DoAction routes string
 * or enum actions to free-space updates, the burner settings dialog, presets, conversion and
 * button text, and passes any other action to the base class. ConvertFiles starts a
 * DvdCreationWorker into a timestamped temp folder with a progress form, and OnConversionComplete
 * later deletes the source files.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.YTConverterAppExt;
using DvdCreator;

namespace AlnoZa.DownloaderYT2DvdAppExt
{
	public class AppExtender : YTConverterAppExt.AppExtender
	{
		/// <summary>
		/// Files handed to the last ConvertFiles call, kept so OnConversionComplete can delete
		/// them.
		/// </summary>
		private IList<string> files;
		/// <summary>
		/// Folder chosen by the last ConvertFiles call; Get returns it for DVDVIDEO_TEMP_FOLDER.
		/// </summary>
		private string tempVideoFolder;
		private List<Control> controls;

		/// <summary>
		/// Found by name in ReadControls; the `as` casts leave these null when a control is missing
		/// or of another type.
		/// </summary>
		private Dl2View mgrDownload;
		private Button btnConvert;

		private Label lInfo1;
		private Label lInfo2;
		private Label lInfo1Occupied;
		private Label lFreeSpace;
		private Label lInfo2Occupied;
		private Label lInfo2Num;
		private DiscSizeBar discSizeBar;

		/// <summary>
		/// Replaced on each ConvertFiles call; OnStopProgress and Get(DVDVIDEO_MODE) use whichever
		/// worker was created last.
		/// </summary>
		private DvdCreationWorker _dlg;
		/// <summary>
		/// Set by ShowBurnerSettings, true only when its dialog was cancelled.
		/// </summary>
		private bool burnerSetupCanceled;

		//------------------------------------------------------------------
		public AppExtender()
		{
			controls = new List<Control>();
		}

		//------------------------------------------------------------------
		public override void Init(ILogWriter log, Form mainForm,
			ILocalizedFormList locMgr, IPropsCache propsCacheAndProvider,
			IPropMan propman, string regKey)
		{
			base.Init(log, mainForm, locMgr, propsCacheAndProvider, propman, regKey);
			// Media size is stored as a dialog index with default 0; ShowBurnerSettings and
			// ConvertFiles both read it.
			provider.addStorableValue(Defs.PN.DVD_MEDIA_SIZE.ToString(), 0);
			// The control references found here are used by ModifyForm, ShiftControlsUp and the
			// label updates.
			ReadControls();
		}

		//------------------------------------------------------------------
		public override object DoAction(string action, Form form,
			object obj1, object obj2, object obj3 = null)
		{
			// The enum overload is called without obj3, so it gets its default null.
			return DoAction(Helper<Defs.ACT>.StringToEnum(action), form, obj1, obj2);
		}
		//------------------------------------------------------------------
		public override object DoAction(Defs.ACT action, Form form,
			object obj1, object obj2, object obj3 = null)
		{
			if (Log.IsInfoEnabled)
				Log.Info("{1}' id=" + action + "({2})");


			object ret = null;
			try
			{
				switch (action)
				{
					case Defs.ACT.DISPLAY_FREE_SPACE:
						// The category combo box follows the enabled state of the preset combo
						// box.
						cmbCategory.Enabled = cmbPreset.Enabled;
						// obj1 must be a boxed float; anything else throws, and the catch below
						// turns that into a log entry.
						UpdateSizeDisplay((float) obj1);
						break;

					case Defs.ACT.INVOKE_VIDEO_CONVERSION:
						ShowBurnerSettings();
						break;

					case Defs.ACT.SET_PRESETS:
						// A non-PresetCollection argument becomes null; ModifyForm builds controls
						// only on its first call.
						presets = obj1 as PresetCollection;
						ModifyForm();
						break;

					case Defs.ACT.CONVERT_FILES:
						IList<string> fileList = obj1 as IList<string>;
						Preset preset = obj2 as Preset;

						// A null list or preset is reported to the user inside ConvertFiles.
						ConvertFiles(fileList, preset);
						break;

					case Defs.ACT.SET_CONVERT_BUTTON_TEXT:
						btnConvert.Text = CommonData.CreateDVD;
						lInfo1Occupied.Text = CommonData.OccupiedSpace;
						// Each call shrinks the list by another 65 px, on top of the shift
						// ModifyForm already made.
						ShiftControlsUp();
						break;

					default:
						ret = base.DoAction(action, form, obj1, obj2, obj3);
						break;
				}
			}
			catch (Exception e)
			{
				// On any exception the error is logged and null is returned.
				Log.Error("exception in DoAction:" + e.Message);
			}

			return ret;
		}

		//------------------------------------------------------------------
		private FormProgress CreateProgressForm()
		{
			// The progress form's stop request goes to OnStopProgress, which cancels the current
			// worker.
			FormProgress frmProgress = new FormProgress(
				new FormProgress.StopProgressHandler(OnStopProgress), parentMainForm, Log);
			frmProgress.ShowProgressInCaption = true;
			frmProgress.Icon = parentMainForm.Icon;
			frmProgress.DisplayMode = ProgressDisplayMode.REMAIN_TIME;

			// _dlg must already exist, so ConvertFiles creates the worker before calling this.
			_dlg.SetIProgress(frmProgress);

			return frmProgress;
		}

		private void OnStopProgress()
		{
			_dlg.Cancel();
		}

		//------------------------------------------------------------------
		protected override void ModifyForm()
		{
			// Later calls do nothing, so the controls are added only once.
			if (firstTimeModifyFormCall)
			{
				base.ModifyForm();
				// Frees 65 px below the list, which the bar and labels below occupy.
				ShiftControlsUp();

				firstTimeModifyFormCall = false;

				//----------- create controls -------
				discSizeBar = new DiscSizeBar(false);

				parentMainForm.Controls.Add(discSizeBar);

				// The bar sits 25 px above the bottom of the room freed below the list, and the
				// labels are positioned relative to the bar.
				discSizeBar.Location = new Point(btnPaste.Left, mgrDownload.Bottom + 65 - 25 -
					discSizeBar.Height);

				// Widening happens after placement, so only the right edge moves.
				discSizeBar.Width = discSizeBar.Width + 10;
				discSizeBar.Anchor = AnchorStyles.Bottom;

				lInfo1Occupied = new Label();
				lInfo1Occupied.Text = CommonData.OccupiedSpace;
				// The label's bottom sits 3 px into the bar: with the bar top at 320 and a label
				// height of 23, its top is 300.
				lInfo1Occupied.Location = new Point(btnPaste.Left -
					3, discSizeBar.Top - lInfo1Occupied.Height + 3);
				lInfo1Occupied.Anchor = AnchorStyles.Bottom;
				lInfo1Occupied.AutoSize = true;
				parentMainForm.Controls.Add(lInfo1Occupied);

				lFreeSpace = new Label();
				// This also places lFreeSpace to the right of lInfo1Occupied, so that label has to
				// be created first.
				UpdateFreeSpaceLabel(0.0f);
				lFreeSpace.Anchor = AnchorStyles.Bottom;
				parentMainForm.Controls.Add(lFreeSpace);

				lInfo2Occupied = new Label();
				lInfo2Occupied.Text = CommonData.Dvd;
				// The DVD and DVD DL captions are spaced 235 px apart along the same row.
				lInfo2Occupied.Location = new Point(lInfo1Occupied.Left + lInfo1Occupied.Width + 235, lInfo1Occupied.Top);
				lInfo2Occupied.Anchor = AnchorStyles.Bottom;
				parentMainForm.Controls.Add(lInfo2Occupied);

				lInfo2Num = new Label();
				lInfo2Num.Text = CommonData.DvdDl;
				lInfo2Num.Location = new Point(lInfo2Occupied.Left + lInfo2Occupied.Width + 235, lInfo1Occupied.Top);
				lInfo2Num.Anchor = AnchorStyles.Bottom;
				parentMainForm.Controls.Add(lInfo2Num);

				UpdateSizeDisplay(0.0f);
			}
		}

		//------------------------------------------------------------------
		private void ReadControls()
		{
			mgrDownload = parentMainForm.Controls[Defs.DOWNLOADER_MANAGER]
				as Dl2View;
			btnConvert = parentMainForm.Controls["btnConvert"]
				as Button;
			// The lInfo2 field is bound to the form control named "lInfo2Num", not to the
			// lInfo2Num label that ModifyForm creates.
			lInfo2 = parentMainForm.Controls["lInfo2Num"]
				as Label;
		}

		//------------------------------------------------------------------
		private void ShiftControlsUp()
		{
			// The list and lInfo2 each move by 65 px per call.
			if (controls != null)
				mgrDownload.Height = mgrDownload.Height - 65;

			lInfo2.Top = lInfo2.Top - 65;
		}

		//------------------------------------------------------------------
		public override object Get(Defs.PN name)
		{
			switch (name)
			{
				case Defs.PN.BURNER_SETUP_CANCELED:
					return burnerSetupCanceled;
				case Defs.PN.DVDVIDEO_TEMP_FOLDER:
					return tempVideoFolder;
				case Defs.PN.DVDVIDEO_MODE:
					return _dlg.IsActive;
			}
			// Any name not listed here yields null.
			return null;
		}

		//------------------------------------------------------------------
		public void UpdateSizeDisplay(float sizeInKb)
		{
			// The bar exists only after the first ModifyForm call.
			if (discSizeBar != null)
				discSizeBar.Value = sizeInKb;

			UpdateFreeSpaceLabel(sizeInKb);
		}

		private void UpdateFreeSpaceLabel(float sizeInKb)
		{
			// The value is divided by 1,048,576; for example, 4,700,000 shows as "4.48".
			lFreeSpace.Text = String.Format("{0:0.00}", sizeInKb / 1024 / 1024);
			lFreeSpace.Location = new Point(lInfo1Occupied.Left + lInfo1Occupied.Width + 5,
				lInfo1Occupied.Top);
		}

		private void ShowBurnerSettings()
		{
			LaunchBurnerForm dlg = new LaunchBurnerForm();

			// The dialog opens with the stored index selected.
			dlg.Index = provider.getInt(Defs.PN.DVD_MEDIA_SIZE.ToString());

			// Any result other than Cancel stores the chosen index.
			if (dlg.ShowDialog() != DialogResult.Cancel)
			{
				burnerSetupCanceled = false;
				provider.set(Defs.PN.DVD_MEDIA_SIZE.ToString(), dlg.Index);
			}
			else
				burnerSetupCanceled = true;
		}

		//------------------------------------------------------------------
		private void ConvertFiles(IList<string> files, Preset n)
		{
			// With an empty or null list, or no preset, a message is shown and no worker is
			// started.
			if (files == null || files.Count == 0)
			{
				MessageBoxEx.Show(parentMainForm, "No validated items for convert.");
				return;
			}

			if (n == null)
			{
				MessageBoxEx.Show(parentMainForm, "There is no selected preset");
				return;
			}

			if (Log.IsDebugEnabled)
				Log.Debug("start to convert vob files to dvd.");

			tempVideoFolder = CreateTempFolder();
			try
			{
				if (!Directory.Exists(tempVideoFolder))
					Directory.CreateDirectory(tempVideoFolder);
			}
			catch (Exception e)
			{
				Log.Debug("Error. Can't create temp folder" + tempVideoFolder + ".");
				Log.Debug(e.Message);
				// On failure the configured folder is used unchanged, without a timestamp.
				tempVideoFolder = provider.getString(Defs.PN.DVDVIDEO_TEMP_FOLDER.ToString());
				Log.Debug("temp folder replaced for:" + tempVideoFolder);
			}

			_dlg = new DvdCreationWorker(Log);
			_dlg.Complete += new System.EventHandler<System.ComponentModel.RunWorkerCompletedEventArgs>(OnConversionComplete);

			// This must follow the worker's creation, because CreateProgressForm attaches itself
			// to _dlg.
			FormProgress progress = CreateProgressForm();

			_dlg.Caption = tempVideoFolder;
			// Stage receives the stored media-size index from the burner dialog.
			_dlg.Stage = provider.getInt(Defs.PN.DVD_MEDIA_SIZE.ToString());
			_dlg.IsActive = provider.getBool(Defs.PN.DVDVIDEO_MODE.ToString());
			_dlg.IsCompleting = provider.getBool(Defs.PN.BURNER_GENERATE_ISO.ToString());

			// The list is kept for OnConversionComplete, which deletes these files after a DVD is made,
			// unless keeping converted video is enabled.
			this.files = files;
			_dlg.Start2(files, n);

			progress.ShowProgressForm(tempVideoFolder, false);
		}

		private void OnConversionComplete(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// Files are deleted only after a run that was neither cancelled nor failed and only
			// while keeping converted video is off; delete errors are swallowed, so one locked
			// file does not stop the rest.
			if (!e.Cancelled && e.Error == null &&
				!provider.getBool(Defs.PN.DVDVIDEO_KEEP_CONVERTED_VIDEO.ToString()))
			{
				foreach (string s in files)
					if (File.Exists(s))
						try
						{
							File.Delete(s);
						}
						catch (Exception)
						{
						}
			}
		}

		//------------------------------------------------------------------
		private string CreateTempFolder()
		{
			// The configured folder may itself be a stamped folder from an earlier run.
			string retVal = (string) provider.getString(Defs.PN.DVDVIDEO_TEMP_FOLDER.ToString());

			//	Remove last backslash, ex it is: dir_nam\
			if (retVal.EndsWith("\\"))
				retVal = retVal.Substring(0, retVal.Length - 1);

			string parent = Path.GetDirectoryName(retVal);
			string stamp = GetTimeStamp();

			//remove date if already exist
			if (!string.IsNullOrEmpty(parent))
			{
				// tmp is the last path segment including its leading separator, compared against
				// the stamp pattern.
				string tmp = retVal.Substring(parent.Length);

				var rx = new Regex(GetTimeStampPattern());
				// A matching segment is dropped, so repeated runs create sibling folders instead
				// of nesting stamps.
				if (rx.IsMatch(tmp))
					retVal = parent;
			}

			if (!retVal.EndsWith("\\"))
				retVal = retVal + "\\";

			// For example, "C:\Temp" becomes "C:\Temp\tmpDVDVideo" followed by the stamp and a
			// trailing backslash.
			string folder = retVal + "tmpDVDVideo" + stamp + "\\";
			if (!Directory.Exists(folder))
				Directory.CreateDirectory(folder);

			return folder;
		}

		//------------------------------------------------------------------
		private string GetTimeStamp()
		{
			DateTime moment = DateTime.Now;
			// Both strings depend on the current culture; each listed separator becomes '_', so
			// "10:05:30" becomes "10_05_30".
			string date = moment.ToShortDateString();
			string time = moment.ToLongTimeString();

			char[] digits = "-_:/. ".ToCharArray();
			for (int i = 0; i < digits.Length; i++)
			{
				char ch = digits[i];
				date = date.Replace(ch, '_');
				time = time.Replace(ch, '_');
			}

			string tempVol = string.Format("_VIDEOTS_{0}_{1}", date, time);

			return tempVol;
		}

		//------------------------------------------------------------------

		private string GetTimeStampPattern()
		{
			string strHMS = GetTimeStamp();
			// Parentheses become '.', which matches any character in a regex.
			strHMS = strHMS.Replace('(', '.');
			strHMS = strHMS.Replace(')', '.');

			string format = @"_\d{4}_\d{2}_\d{2}_\d{2}_\d{2}_\d{2}";

			var rx = new Regex(format);
			// Each run of underscore-separated digit groups shaped like the format is replaced by
			// the format itself, so the current stamp turns into a pattern that matches other
			// stamps.
			return rx.Replace(strHMS, format);
		}
	}

}
