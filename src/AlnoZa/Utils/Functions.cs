using System;
using System.Diagnostics;
using System.IO;
using System.Media;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Text conversions for the download helper, the finish sound, shutdown (stubs/SystemShutdown.cs), and starting the
    /// suite's helper tools.
    /// </summary>
    public static partial class Functions
    {
        public enum FinishSound
        {
            Success,
            Failure,
            fsSuccess = Success,
            fsUnsuccess = Failure
        }

        /// <summary>
        /// Text that arrived as UTF-8 bytes, one byte per char, decoded to real characters. Text
        /// that is not such a byte string, or not valid UTF-8, is returned as it is.
        /// </summary>
        public static string Utf8ToUnicode(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            byte[] bytes = new byte[text.Length];
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] > 0xFF)
                    return text;
                bytes[i] = (byte)text[i];
            }
            try
            {
                return new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (ArgumentException)
            {
                return text;
            }
        }

        /// <summary>
        /// The text as UTF-16LE bytes ending in a two-byte NUL, the way the download helper
        /// takes file paths.
        /// </summary>
        public static byte[] UnicodeToByteArray(string text)
        {
            return Encoding.Unicode.GetBytes((text ?? "") + "\0");
        }

        public static void PlayFinishSound(FinishSound sound)
        {
            try
            {
                if (sound == FinishSound.Success)
                    SystemSounds.Asterisk.Play();
                else
                    SystemSounds.Hand.Play();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True while a process of the AVG antivirus runs; it is known to slow many-connection
        /// downloads.
        /// </summary>
        public static bool checkForAVG()
        {
            try
            {
                foreach (Process process in Process.GetProcesses())
                {
                    string name;
                    try
                    {
                        name = process.ProcessName.ToLowerInvariant();
                    }
                    catch (Exception)
                    {
                        continue;
                    }
                    if (name.StartsWith("avg"))
                        return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Starts one of the suite's tools from the common bin folder with the given arguments.
        /// Returns false when the tool is not installed or cannot start.
        /// </summary>
        public static bool LaunchTool(Programs.ToolID tool, string arguments, bool waitForExit)
        {
            string path = FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin, tool.ToString() + ".exe");
            if (!File.Exists(path))
                return false;
            try
            {
                Process process = Process.Start(path, arguments ?? "");
                if (waitForExit && process != null)
                    process.WaitForExit();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the report tool on the logs folder; when the tool is not installed, the logs
        /// folder is opened so the files can be sent by hand.
        /// </summary>
        public static void RunLogReport()
        {
            string logs = FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, Programs.LogsSubDirName);
            if (LaunchTool(Programs.ToolID.DVSSysReport, "\"" + logs + "\"", false))
                return;
            try
            {
                Directory.CreateDirectory(logs);
                FileUtils.OpenDirectory(logs);
            }
            catch (Exception)
            {
            }
        }
    }
}
