/*
 * Handles several Main form tasks: assigning output folders to download items, limiting the
 * window's maximized and resize bounds, running an external settings helper, restarting queued
 * downloads and saving the download list. ShowRestartPrompt ties three helpers together:
 * ReadRegistryFlag decides whether to act, IsAppRunning blocks until a named process is gone, and
 * RunSettingsHelper launches the helper and waits for its exit code. ApplyOutputFolder writes the
 * chosen folder into the item's info object and copies it to the sub-items. The other methods are
 * independent of one another.
 */
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using AlnoZa.Utils;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using VideoDownloader;

namespace FreeAllDownload
{
    public partial class Main : AlnoZa.AppFx.DvsMain
    {
        /// <summary>
        /// Acts only on items in the Ready state whose info can be fetched. Multi-item entries get
        /// a subfolder named after their cleaned title when the playlist-folder preference is on.
        /// For example, outputFolder "C:\Out" and a title that MakeSafeName returns as "Mix. "
        /// become "C:\Out\Mix".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyOutputFolder(DliItem item, string outputFolder)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug("AddDownloadItems - creating folder for playlist:");
            }

            if (item.State != DliItem.ItemState.Ready)
            {
                return;
            }

            DliItemInfo itemInfo;

            if (!DownloadHelpers.TryGetItemInfo(item, out itemInfo))
            {
                return;
            }

            string safeTitle = FileUtils.MakeSafeName(item.Title);
            // Windows does not allow folder names that end in a dot or a space, so these are
            // trimmed before the title is used as a path segment.
            safeTitle = safeTitle.TrimEnd(". ".ToCharArray());

            string targetFolder = outputFolder;
            if (item.IsMultiItem && GetProvider().getBool(PreferenceKeys.CreateFolderForPlaylist.ToString()))
            {
                targetFolder = System.IO.Path.Combine(outputFolder, safeTitle);
            }

            // The folder is prepared before it is stored, so items never point at a folder that
            // PrepareOutputFolder has not handled.
            PrepareOutputFolder(targetFolder);

            itemInfo.OutputFolder = targetFolder;

            if (!item.IsMultiItem)
            {
                return;
            }

            // Sub-items whose info lookup fails, or whose detection did not succeed, keep whatever
            // output folder they already had.
            foreach (DliItem subItem in itemInfo.SubItems)
            {
                DliItemInfo subItemInfo;

                if (DownloadHelpers.TryGetItemInfo(subItem, out subItemInfo) && subItemInfo.InfoDetectedSuccessfully)
                {
                    subItemInfo.OutputFolder = itemInfo.OutputFolder;
                }
            }
        }

        /// <summary>
        /// Reads the MINMAXINFO from lParam and overrides it only when a monitor handle is
        /// returned. Width is pinned to MaximizedModeMaxWidth for both the minimum and maximum
        /// track size, so the user cannot resize the width. Height can range from 530 to 1280.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            var minMaxInfo = (AlnoZa.Utils.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(AlnoZa.Utils.MINMAXINFO));

            IntPtr monitor = AlnoZa.Utils.WinApiGraphics.MonitorFromWindow(hwnd, 2);
            if (monitor != System.IntPtr.Zero)
            {
                var monitorInfo = new AlnoZa.Utils.WinApiGraphics.MONITORINFO();
                AlnoZa.Utils.WinApiGraphics.GetMonitorInfo(monitor, ref monitorInfo);

                minMaxInfo.ptMaxPosition.X = MaximizedModeLeft;
                minMaxInfo.ptMaxPosition.Y = 0;
                minMaxInfo.ptMaxSize.X = MaximizedModeMaxWidth;
                // The maximized height is the primary screen's working-area height minus 36. A
                // 1040-pixel working area gives 1004.
                minMaxInfo.ptMaxSize.Y = Screen.PrimaryScreen.WorkingArea.Height - 36;
                minMaxInfo.ptMaxTrackSize = new AlnoZa.Utils.POINT(MaximizedModeMaxWidth, 1280);

                minMaxInfo.ptMinTrackSize = new AlnoZa.Utils.POINT(MaximizedModeMaxWidth, 530);
            }
            // The structure is written back even when no monitor was found, in which case the
            // values read in are returned unchanged.
            Marshal.StructureToPtr(minMaxInfo, lParam, true);
        }

        /// <summary>
        /// Returns true only when the HKLM key exists and its ServiceInstalled value is present and
        /// equal to 1. A value that is not a boxed int makes the cast throw, and ShowRestartPrompt
        /// catches that.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ReadRegistryFlag()
        {
            bool result;
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine
                .OpenSubKey(AlnoZa.Utils.Programs.DVS_REG_ROOT, false);
            if (key != null)
            {
                object value = key.GetValue("ServiceInstalled");
                if (value != null)
                    result = ((int)value == 1);
                else
                    result = false;
            }
            else
                result = false;
            return result;
        }

        /// <summary>
        /// Scans every running process for one named 4DD_Updater, ignoring case. Processes that
        /// throw while their name is read, for example because they exited or access was denied,
        /// are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsAppRunning()
        {
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();

            foreach (System.Diagnostics.Process process in processes)
            {
                try
                {
                    string name = process.ProcessName;

                    if (!string.IsNullOrEmpty(name) && string.Compare(name, "4DD_Updater", true) == 0)
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Both executables must exist in the CommonBin folder, otherwise the method returns 2
        /// without starting anything. The helper gets fixed switches followed by the installer's
        /// path in quotes. The method returns the helper's exit code, a Win32Exception's ErrorCode,
        /// or 13 for any other exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int RunSettingsHelper()
        {
            string helperPath = System.IO.Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin), Programs.ToolID.SettingsHelper.ToString() + ".exe");
            string installerPath = System.IO.Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin), Programs.ToolID.insthpr.ToString() + ".exe");

            if (Log.IsTraceEnabled)
            {
                Log.Trace("RunSettingsHelper - settings helper: " + helperPath);
                Log.Trace("RunSettingsHelper - installer: " + installerPath);
            }

            if (!File.Exists(helperPath))
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("RunSettingsHelper - file " + helperPath + " not found");
                }

                return 2;
            }

            if (!File.Exists(installerPath))
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("RunSettingsHelper - file " + installerPath + " not found");
                }

                return 2;
            }

            int exitCode = 0;

            StringBuilder arguments = new StringBuilder();
            // The leading and trailing spaces separate these switches from the quoted installer
            // path that follows.
            arguments.Append(" /h 1 /acceptLicense 0 /run 1 ");
            arguments.Append("\"");
            arguments.Append(installerPath);
            arguments.Append("\"");

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();

                startInfo.FileName = helperPath;
                startInfo.Arguments = arguments.ToString();

                Process process = Process.Start(startInfo);

                // Blocks the calling thread until the helper exits, so ExitCode is valid on the
                // next line.
                process.WaitForExit();

                exitCode = process.ExitCode;
            }
            catch (System.ComponentModel.Win32Exception eW)
            {
                exitCode = eW.ErrorCode;

                if (Log.IsErrorEnabled)
                {
                    Log.Error("CheckIsUpdateRequired - unable to run file " + helperPath + " " + eW.ToString());
                }
            }
            catch (Exception eX)
            {
                exitCode = 13;

                if (Log.IsErrorEnabled)
                {
                    Log.Error("CheckIsUpdateRequired - unable to run file " + helperPath + " " + eX.ToString());
                }
            }

            arguments.Length = 0;
            arguments.Capacity = 0;

            return exitCode;
        }

        /// <summary>
        /// Does nothing unless the registry flag is set. If the updater process is running, an
        /// OK/Cancel box repeats until the user cancels or the process is gone. After each OK the
        /// method waits 200 ms and checks again. Cancel skips the helper entirely. A nonzero helper
        /// result, and every exception, is logged and swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowRestartPrompt()
        {
            try
            {
                if (ReadRegistryFlag())
                {
                    bool canRun = false;

                    if (!IsAppRunning())
                    {
                        canRun = true;
                    }
                    else
                    {
                        string caption = Programs.GetHumanName(Id);
                        string text = "";

                        DialogResult result = MessageBox.Show(text, caption, MessageBoxButtons.OKCancel);

                        while (result == DialogResult.OK)
                        {
                            System.Threading.Thread.Sleep(200);

                            if (!IsAppRunning())
                            {
                                canRun = true;
                                break;
                            }

                            result = MessageBox.Show(text, caption, MessageBoxButtons.OKCancel);
                        }
                    }

                    if (canRun)
                    {
                        int exitCode = RunSettingsHelper();

                        if (exitCode != 0)
                        {
                            if (Log.IsErrorEnabled)
                            {
                                Log.Error("CheckIsUpdateRequired - installer process returned an error " + exitCode.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception eA)
            {
                if (Log.IsErrorEnabled)
                {
                    Log.Error("CheckIsUpdateRequired - exception " + eA.ToString());
                }
            }
        }

        /// <summary>
        /// Runs only when URLs are pending. The joined names are placed on the clipboard first and
        /// then passed to ProcessUrls with a fixed set of flags.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartQueuedDownloads()
        {
            if (downloadQueue.GetPendingUrls().Count > 0)
            {
                string queuedText = downloadQueue.JoinFileNames();

                Clipboard.SetText(queuedText);

                ProcessUrls(queuedText, true, false, true, true, false);
            }
        }

        /// <summary>
        /// Writes the list file into the configured output folder. Entries are written from the
        /// last view item to the first, so the file holds the reverse of the on-screen order, with
        /// each URL prefixed by "U:". Failures, including an unset folder or a write error, are
        /// only logged at debug level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveDownloadList()
        {
            try
            {
                String file = (string)GetProvider().getString(Defs.PN.OutputFolder.ToString());

                file = System.IO.Path.Combine(file, DownloadListFileName);

                int count = downloadView.Items.Count;
                StringBuilder sb = new StringBuilder();

                for (int i = count - 1; i >= 0; i--)
                {
                    sb.Append("U:");
                    sb.Append(downloadView.Items[i].Url);
                }

                System.IO.StreamWriter sw = new System.IO.StreamWriter(file);

                sw.Write(sb.ToString());
                sw.Close();

                sb.Length = 0;
                sb.Capacity = 0;
            }
            catch (Exception e)
            {
                Log.Debug("SaveDownloadListToFile() - exception " + e.ToString());
            }
        }
    }
}
