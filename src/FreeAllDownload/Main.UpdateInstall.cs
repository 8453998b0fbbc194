/*
 * Drives the program's self-update, from the result of an update check to running the downloaded
 * installer. OnUpdateCheckerComplete handles the checker's result. For an available update, the
 * user's answer either starts the download at once or shows the header so it can be started later
 * from its link. Both paths go through one lazily built DownloadInstallHelper. The helper reports
 * back through three callbacks that may arrive on another thread, so each one re-invokes itself on
 * the UI thread before touching controls. When the installer is ready, the user's choice decides
 * whether its path is stored, the installer is launched and the program exits, or a web page
 * opens.
 */
#pragma warning disable 1591
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;
using AlnoZa.Controls;
using AlnoZa.VideoUtils;

namespace FreeAllDownload {
	public partial class Main : AlnoZa.AppFx.DvsMain {

		/// <summary>
		/// Only the three listed results are handled; any other result leaves the window as it is.
		/// </summary>
		protected override void OnUpdateCheckerComplete(AlnoZa.Utils.UpdateCheckResult result, string sNewVersion) {
			switch (result) {
				case AlnoZa.Utils.UpdateCheckResult.UpdateIsAvailable:
					// While the installer download runs, a later check shows no dialog, so the
					// user is not offered the same download twice.
					if (GetInstallHelper().IsRunning) {
						return;
					}

					// Stays 0 if the dialog throws, so a failed dialog takes the else branch and
					// shows the header instead of starting the download.
					int nResult = 0;
					try {
						nResult = AlnoZa.Utils.dlforms.showUpdateAvailable(updateChecker.sWhatsNew, AlnoZa.Utils.Programs.GetHumanName(this.legacyBrareniaProgId));
					}
					catch (Exception ex) {
						AlnoZa.AppFx.DvsMain.Log.Error("Error checking for updates: " + ex);
					}

					// An answer of 3 starts the download at once. Any other answer shows the
					// header and status label, and RefreshLayout(false) keeps the progress bar
					// hidden.
					if (nResult == 3) {
						ToggleDownload(this, null);
					}
					else {
						this.RefreshLayout(false);
						headerPanel.Visible = true;
						statusLabel3.Visible = true;
					}

					break;
				case AlnoZa.Utils.UpdateCheckResult.NoUpdates:
					// A hidden window stays quiet when nothing new is found.
					if (isWindowVisible()) {
						MessageBox.Show(tr("No updates available"), getAppTitleWithShortVersion(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					}

					break;
				case AlnoZa.Utils.UpdateCheckResult.NoConnection:
					// The checker's LastErrorCode goes into the message, so a failed check can be
					// told apart from one that found no updates.
					string message = tr("Unfortunately, check for updates failed") + ". " + tr("Error code") + ": " + updateChecker.LastErrorCode + ".";
					MessageBox.Show(this, message, getAppTitleWithShortVersion(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					break;
			}
		}

		/// <summary>
		/// Builds the helper once and wires its three callbacks. Every caller goes through here, so
		/// the callbacks are always set before Start runs.
		/// </summary>
		private AlnoZa.AppFx.DownloadInstallHelper GetInstallHelper() {
			if (downloadHelper2 == null) {
				downloadHelper2 = new AlnoZa.AppFx.DownloadInstallHelper(AlnoZa.AppFx.DvsMain.Log, this.legacyBrareniaProgId);
				downloadHelper2.progressEventHandler = this.OnDownloadProgress;
				downloadHelper2.errorEventHandler = this.OnDownloadError;
				downloadHelper2.completedEventHandler = this.OnInstallCompleted;
			}

			return downloadHelper2;
		}

		private void OnDownloadProgress(double p) {
			// InvokeRequired means the caller is not the form's own thread. The call is re-posted
			// with the same value, and the else branch then runs on the UI thread.
			if (this.InvokeRequired) {
				Invoke(new AlnoZa.AppFxApi.VoidDoubleDelegate(OnDownloadProgress), p);
			}
			else if (progressBar.Visible) {
				// p is truncated, so 42.9 shows as 42. Progress is dropped while the bar is
				// hidden.
				progressBar.Position = (int)p;
				progressBar.Refresh();
			}
		}

		private void OnInstallCompleted() {
			// Returning after Invoke makes the body run once, on the UI thread only.
			if (this.InvokeRequired) {
				Invoke(new AlnoZa.AppFxApi.VoidDelegate(OnInstallCompleted));
				return;
			}

			headerPanel.Visible = false;
			statusLabel3.Visible = false;
			progressBar.Visible = false;

			string debPath = this.GetInstallHelper().OutputFilename;
			string language = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
			string title = getAppTitleWithShortVersion();
			// The window handle is passed as a 32-bit value, and the UI culture name is converted
			// for the dialog. The returned choice picks one branch below; any other value does
			// nothing.
			int nChoice = AlnoZa.Utils.dlforms.showUpdateSelectionForm((uint)this.Handle.ToInt32(), AlnoZa.Utils.LocaleUtils.csharpLangToQtLang(language), title);

			// Choices 1 and 6 store the installer path under UpdateInstallerPath instead of
			// running it now.
			if (nChoice == 1 || nChoice == 6) {
				AlnoZa.Utils.Regedit.WriteValue(false, AlnoZa.Utils.Programs.GetRegKey(AlnoZa.Utils.Programs.ID.FreeStudio), "UpdateInstallerPath", debPath);
			}
			else if (nChoice == 2) {
				// Several attempts in case of error
				int i = 0;
				// Each failed start increments i. After the sixth failure i reaches 6, the loop
				// breaks and the user is offered the download page.
				while (true) {
					try {
						Process p = new Process();
						p.StartInfo.FileName = debPath;
						p.Start();

						try {
							// Removes the REGKEY_LAST_UPDTCHK value from the current user's key.
							// Any failure here is swallowed so it cannot stop the exit that
							// follows.
							AlnoZa.Utils.Regedit regedit = new AlnoZa.Utils.Regedit(AlnoZa.Utils.Regedit.HKEY.HKEY_CURRENT_USER, AlnoZa.Utils.Programs.GetRegKey(AlnoZa.Utils.Programs.ID.FreeStudio), false);
							if (regedit.Open(true)) {
								regedit.DeleteValue(AlnoZa.AppFx.DvsMain.REGKEY_LAST_UPDTCHK, false);
							}
						}
						catch { }

						Application.Exit();
						return;
					}
					catch (Exception ex) {
						ex.ToString();
						AlnoZa.AppFx.DvsMain.Log.Debug("Error trying to start downloaded Installer: " + i.ToString() + ", exception: " + ex.ToString());
						i++;
						if (i > 5) {
							break;
						}
					}
				}

				if (MessageBox.Show(tr("The installer could not be started. Open the download page?"), getAppTitleWithShortVersion(), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
					string programPage = AlnoZa.Utils.Programs.GetProgramPageUrlSubstring(this.legacyBrareniaProgId);
					string languageCode = GetInternalLanguageCode(locMgr.CurrentCulture);
					// With no language code, the program page follows the root URL directly.
					// Otherwise the language code and "download/" come in between.
					string url = string.IsNullOrEmpty(languageCode)
						? AlnoZa.Utils.BrareniaUrls.CompanyRootUrl + programPage
						: AlnoZa.Utils.BrareniaUrls.CompanyRootUrl + languageCode + "/" + "download/" + programPage;
					Process pageProcess = new Process();
					pageProcess.StartInfo.FileName = url;
					pageProcess.Start();
				}
			}
			else if (nChoice == 3) {
				System.Diagnostics.Process.Start(AlnoZa.Utils.BrareniaUrls.CompanyRootUrl);
			}
		}

		private void OnDownloadError(int errNo) {
			if (this.InvokeRequired) {
				Invoke(new AlnoZa.AppFxApi.VoidIntDelegate(OnDownloadError), errNo);
			}
			else {
				// A download error only hides the progress bar; errNo is not shown to the user.
				this.progressBar.Visible = false;
			}
		}

		private void ToggleDownload(object sender, System.EventArgs e) {
			// The running check keeps a second click from starting another download.
			if (!GetInstallHelper().IsRunning) {
				this.RefreshLayout(true);
				GetInstallHelper().Start();
			}
		}

		private void OnActionClick(object sender, EventArgs e) {
			OnAnimationTimerTick(sender, e);
		}

		private void OnDownloadSubtitlesChanged(object sender, EventArgs e) {
			GetProvider().set(PreferenceKeys.DownloadSubtitles.ToString(), downloadSubtitlesMenuItem.Checked);
		}

		private void toolStripMenuItemFullDetection_Click(object sender, EventArgs e) {
			GetProvider().set(PreferenceKeys.FullDetection.ToString(), fullDetectionMenuItem.Checked);
		}

		private void OnPollTimerTick(object sender, EventArgs e) {
			CloseTimer.Stop();
			// The sending timer's Tag must hold a boxed int; a value of 1 asks ShowPremiumOffer to
			// show the offer.
			bool bNeedToShow = (int)(sender as System.Windows.Forms.Timer).Tag == 1;
			this.ShowPremiumOffer(bNeedToShow);
		}

		private void ProcessDownloadList(object sender, EventArgs e) {
			object o;
			// Holding itemsLock keeps the list stable while the first item is removed.
			// CheckForUpdates takes the same lock.
			System.Threading.Monitor.Enter(o = this.itemsLock);

			try {
				if (this.downloadView.Items.Count > 0) {
					this.RemoveItem(this.downloadView.Items[0], false);
					this.updateRecentUrlList();
				}
			}
			finally {
				System.Threading.Monitor.Exit(o);
			}
		}

		private void OnDownloadLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			// Same path as ToggleDownload: the download starts only when none is running.
			if (!GetInstallHelper().IsRunning) {
				this.RefreshLayout(true);
				GetInstallHelper().Start();
			}
		}

		private void OnPremiumLinkClicked(object sender, EventArgs e) {
			GetOptionsForm().SetNecessaryTab(OptionsForm.TabType.Premium);
			ApplySettings(sender, e);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
	}
}
#pragma warning restore 1591
