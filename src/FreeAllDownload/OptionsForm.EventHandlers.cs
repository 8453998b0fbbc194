/*
 * Gives the options dialog its behaviour: it builds a sample file name from the naming controls,
 * picks and focuses a tab on load, checks the proxy port, starts helper programs or URLs, and
 * closes the dialog on OK or Cancel. MakeName reads separatorCombo, the prefix and suffix boxes,
 * the checked items of itemsListView and DateFormatCombo, so its result follows the current UI
 * state. OnOkClick sets DialogResult.OK only after the output folder check returns the typed
 * folder. Saving and applying are passed to SaveHandler and ApplyHandler when these are set.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;

using AlnoZa.AppFx;

using PN = AlnoZa.AppFxApi.Defs.PN;

namespace FreeAllDownload
{
	public partial class OptionsForm : OptionsFormBase
	{
		#region Methods
		/// <summary>
		/// Joins the prefix, one part per checked list item in list order, and the suffix with the
		/// selected separator's Name. Example: prefix "vid", separator "_", Title and Numbering
		/// checked, title "abc": "vid", then "vid_abc", then "vid_abc_%NUM%", returned as
		/// "vid_abc_%(NUM)".
		/// </summary>
		public string MakeName(string title, bool addExtension)
		{
			string separator = null;
			string fileName = null;

			// With no separator selected, the whole result is an empty string.
			if (separatorCombo.SelectedIndex >= 0 && separatorCombo.SelectedIndex <= separatorCombo.Items.Count)
			{
				NamedStr selectedItem = (NamedStr)separatorCombo.SelectedItem;

				separator = selectedItem.Name;
			}
			else
			{
				return string.Empty;
			}

			fileName = prefixTextBox.Text;

			foreach(ListViewItem item in itemsListView.Items)
			{
				if (item == null || !item.Checked)
				{
					continue;
				}
				// A separator goes in only after existing text, so an empty prefix gives no
				// leading separator.
				if (!String.IsNullOrEmpty(fileName))
				{
					fileName += separator;
				}
				switch((NamePart)item.Tag)
				{
					case NamePart.DownloadDate:
						try
						{
							// A format string that DateTime rejects throws here, and the catch
							// formats with Main.DEFAULT_DATE_FORMAT instead.
							fileName += DateTime.Now.ToString((string)DateFormatCombo.SelectedItem);
						}
						catch(Exception)
						{
							fileName += DateTime.Now.ToString(Main.DEFAULT_DATE_FORMAT);
						}
						break;
					case NamePart.Title:
						// An empty title adds no text, but the separator appended above stays in
						// the name.
						if (String.IsNullOrEmpty(title))
						{
							continue;
						}
						fileName += title;
						break;
					case NamePart.Numbering:
						fileName += "%NUM%";
						break;
					case NamePart.UploadDate:
						try
					    {
							// Formats the fixed date 1 January 2000, so this part shows the chosen
							// layout rather than a real upload date.
							fileName += new DateTime(2000, 1, 1).ToString((string)DateFormatCombo.SelectedItem);
					    }
						catch (Exception)
						{
							fileName += new DateTime(2000, 1, 1).ToString(Main.DEFAULT_DATE_FORMAT);
						}
						break;
					case NamePart.Author:
						fileName += "%AUTHOR%";
						break;
					case NamePart.ResolutionStandard:
						fileName += "%STANDARD%";
						break;
				}
			}

			if (!String.IsNullOrEmpty(suffixTextBox.Text))
			{
				if (!String.IsNullOrEmpty(fileName))
				{
					fileName += separator;
				}
				fileName += suffixTextBox.Text;
			}

			// If no part added any text, the title is used as the name.
			if (String.IsNullOrEmpty(fileName))
			{
				fileName = title;
			}

			// Only the numbering token is rewritten; the author and standard tokens are returned
			// as they are.
			fileName = fileName.Replace("%NUM%", "%(NUM)");
            
			return fileName;
		}
		#endregion

		#region Event handling methods
		private void OnCultureChanged(object sender, EventArgs e)
		{
			SetCulture(kSingleton.settingsProvider.SafeGet(PN.AppCurLang));
		}

		/// <summary>
		/// Clears the key box and shows the tab from GetNecessaryTabPage, focusing the folder box
		/// or the login box on those tabs; any other tab gets no field focus.
		/// </summary>
		private void OnFormLoad(object sender, EventArgs e)
		{
			activationKeyTextBox.Text = "";
			appTitleLabel.Text = provider.getString(PN.AppTitleWithVersion.ToString());

			mainTabControl.SelectedTab = GetNecessaryTabPage();

			if (mainTabControl.SelectedTab.Equals(folderTab))
			{
				folderTextBox.Focus();
			}
			else if (!mainTabControl.SelectedTab.Equals(proxyPage))
			{
				if (mainTabControl.SelectedTab.Equals(accountsPage))
				{
					accountLoginTextBox.Focus();
				}
			}

			mainTabControl.Focus();
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
		}

		private void OnOpenLogsClick(object sender, EventArgs e)
		{
				string path = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, Programs.LogsSubDirName);
				FileUtils.OpenDirectory(path);
		}

		private void OnRunCommonBinClick(object sender, EventArgs e)
		{
			string path = FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin, "Discord.exe");
			// If the program file is missing, the click does nothing.
			if (File.Exists(path))
			{
				ProcessStartInfo pi = new ProcessStartInfo(path);
				Process.Start(pi);
			}
		}
		#endregion

		#region UI handler methods
		private void OnOkClick(object sender, EventArgs e)
		{
			// Runs the activation check first, so a key typed before pressing OK is applied.
			if (!provider.get<bool>(PN.IsActivated.ToString(), false) && !String.IsNullOrEmpty(activationKeyTextBox.Text))
			{
				CheckActivation(activateButton, new EventArgs());
			}

			string selectedDir = FileUtils.VerifyOutputFolder(folderTextBox.Text, provider.getString(PN.OutputFolder.ToString()));

			// The comparison ignores case and backslashes at both ends, so "C:\Out\" matches
			// "c:\out". A different folder is written into the box, and the folder tab is shown
			// with the dialog left open.
			if (String.Compare(selectedDir.Trim(new char[] { '\\' }), folderTextBox.Text.Trim(new char[] { '\\' }), true) != 0)
			{
				folderTextBox.Text = selectedDir;

				mainTabControl.SelectedTab = folderTab;
				folderTextBox.Focus();
				return;
			}

			this.DialogResult = DialogResult.OK;
		}
		#endregion

		private void OnLoggingToggled(object sender, EventArgs ev)
		{
			logLevelLabel.Enabled = enableLoggingCheckBox.Checked;
			logLevelComboBox.Enabled = enableLoggingCheckBox.Checked;

			// When logging is turned on and no level is selected, the index for savedLogLevel is
			// selected again.
			if (logLevelComboBox.Enabled && logLevelComboBox.Items.Count > 0 && logLevelComboBox.SelectedIndex == -1)
			{
				logLevelComboBox.SelectedIndex = GetComboIndexByLogLevel(savedLogLevel);
			}
		}

		private void OnReportClick(object sender, EventArgs e)
		{
			Functions.RunLogReport();
		}

		private void OnSaveSettings(object sender, EventArgs e)
		{
			if (SaveHandler != null)
			{
				SaveHandler();
			}

			// Reloads the controls after the save handler has run.
			SetControlValues();
		}

		private void OnValidating(object sender, CancelEventArgs e)
		{
			int value;
			// An empty port passes; text that does not parse as an int, such as "80a", cancels
			// validation and keeps focus in the box.
			if (!String.IsNullOrEmpty(proxyPortTextBox.Text) && !int.TryParse(proxyPortTextBox.Text, out value))
			{
				e.Cancel = true;
			}
		}

		private void OnNameOptionChanged(object sender, EventArgs e)
		{
			UpdateOriginalNameLabel();
		}

		private void SetFolderText(string text)
		{
			folderTextBox.Text = text;
		}

		private void OnNoOpClick(object sender, EventArgs e)
		{
		}

		private void OnFirstLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string urlString = e.Link.LinkData as string;

			// A non-zero return is treated as failure and logged.
			if (NetUtils.OpenUrlInBrowser(urlString) != 0)
			{
				logWriter.Error("Couldn\'t open  '" + urlString + "' in browser(s). Try to open URL manually.");
			}
		}


		private void OnSecondLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			string urlString = e.Link.LinkData as string;

			if (NetUtils.OpenUrlInBrowser(urlString) != 0)
			{
				logWriter.Error("Couldn\'t open  '" + urlString + "' in browser(s). Try to open URL manually.");
			}
		}

		private void OnFocusRunningAppClick(object sender, LinkLabelLinkClickedEventArgs e)
		{
			var path = FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin, "FreeAllDownload.exe");
			// If any process named FreeAllDownload is running, the first one's window is brought
			// to the front; the executable is started only when none is running and the file
			// exists.
			Process[] p1 = Process.GetProcessesByName("FreeAllDownload");
			if(p1.Length > 0)
			{
				IntPtr h = p1[0].MainWindowHandle;
				WinApi.SetForegroundWindow(h);
				return;
			}
			else if (File.Exists(path))
			{
				ProcessStartInfo pi = new ProcessStartInfo(path);
				Process.Start(pi);
			}
		}

		private void OnApplyRequested(object sender, EventArgs e)
		{
			if (ApplyHandler != null)
			{
				ApplyHandler();
			}
		}

		private void OnNewVersionClick(object sender, EventArgs e)
		{
			// AppId falls back to -1 when unset. For the classic id the URL segment is fixed,
			// Unknown logs an error and returns, and any other id puts its enum name between
			// DownloadUrlForApps and FindLink.
			Programs.ID currentProgramId = (Programs.ID)provider.get<int>(PN.AppId.ToString(),-1);
			string upgradeUrlString = null;

			if (currentProgramId != Programs.ID.FreeYTVDownloaderClassic)
			{
				if (currentProgramId == Programs.ID.Unknown)
				{
					logWriter.Error("Непонятный запрос на обновление программы.");
					return;
				}
				else
				{
					upgradeUrlString = currentProgramId.ToString();
				}
			}
			else
			{
				upgradeUrlString = "yoututb";
			}

			WinApi.NavigateUrl(AlnoZa.Utils.DvsUrls.DownloadUrlForApps + upgradeUrlString + AlnoZa.Utils.DvsUrls.FindLink);
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			// Restores the language index stored in initialLanguageIndex when the selection was changed
			// before cancelling.
			if (initialLanguageIndex != LanguageCombo.SelectedIndex)
			{
				LanguageCombo.SelectedIndex = initialLanguageIndex;
			}

			this.DialogResult = DialogResult.Cancel;
		}

		private void OnCheckUpdatesClick2(object sender, EventArgs e)
		{
			OnCheckUpdatesClick();
		}
	}
}
