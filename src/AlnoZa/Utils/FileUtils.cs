using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>
    /// File names, the suite's folders and opening folders in the shell.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// The suite's folders: per-user data, and the common folder of shared tools.
        /// </summary>
        public enum DvsFolderType
        {
            AppData,
            CommonBin
        }

        public enum BrareniaFolderType
        {
            AppData = DvsFolderType.AppData,
            CommonBin = DvsFolderType.CommonBin
        }

        private const string SuiteFolderName = "AlnoZa";
        private const int MaxPathLength = 259;
        private static readonly char[] invalidNameChars = "\\/:*?\"<>|".ToCharArray();

        /// <summary>
        /// The folder the suite's programs are installed in: the parent of this program's folder.
        /// </summary>
        public static string InstallDir
        {
            get
            {
                string appDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                return Path.GetDirectoryName(appDir) ?? appDir;
            }
        }

        public static string GetDvsPath(DvsFolderType type)
        {
            return GetDvsPath(type, null);
        }

        /// <summary>
        /// The suite's folder of the given kind, with an optional sub path appended.
        /// </summary>
        public static string GetDvsPath(DvsFolderType type, string subPath)
        {
            string root;
            if (type == DvsFolderType.CommonBin)
            {
                string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                root = string.IsNullOrEmpty(common)
                    ? Path.Combine(InstallDir, "bin")
                    : Path.Combine(Path.Combine(common, SuiteFolderName), "bin");
            }
            else
            {
                string data = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                if (string.IsNullOrEmpty(data))
                    data = Path.GetTempPath();
                root = Path.Combine(data, SuiteFolderName);
            }
            return string.IsNullOrEmpty(subPath) ? root : Path.Combine(root, subPath);
        }

        public static string GetBrareniaPath(BrareniaFolderType type, string subPath)
        {
            return GetDvsPath((DvsFolderType)type, subPath);
        }

        public static string GetMyVideoFolderPath()
        {
            return GetUserFolder(Environment.SpecialFolder.MyVideos, "Videos");
        }

        public static string GetMyMusicFolderPath()
        {
            return GetUserFolder(Environment.SpecialFolder.MyMusic, "Music");
        }

        private static string GetUserFolder(Environment.SpecialFolder folder, string fallbackName)
        {
            string path = Environment.GetFolderPath(folder);
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), fallbackName);
            return path;
        }

        /// <summary>
        /// Replaces the characters a Windows file name cannot hold with "_".
        /// </summary>
        public static string MakeSafeName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name ?? "";
            StringBuilder sb = new StringBuilder(name.Length);
            foreach (char c in name)
                sb.Append(c < ' ' || Array.IndexOf(invalidNameChars, c) >= 0 ? '_' : c);
            return sb.ToString();
        }

        /// <summary>
        /// "a\b.mp4" gives "a\b (1).mp4", or the first "(n)" whose file does not exist yet.
        /// </summary>
        public static string AppendIndexToFileName(string path)
        {
            string folder = Path.GetDirectoryName(path) ?? "";
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            for (int i = 1; ; i++)
            {
                string candidate = Path.Combine(folder, string.Format("{0} ({1}){2}", name, i, extension));
                if (!File.Exists(candidate) && !Directory.Exists(candidate))
                    return candidate;
            }
        }

        /// <summary>
        /// Shortens the file name part, keeping its extension, so the whole path fits the 259
        /// characters Windows allows. A path that already fits is returned as it is.
        /// </summary>
        public static string MakeCorrectPathLenght(string path)
        {
            if (string.IsNullOrEmpty(path) || path.Length <= MaxPathLength)
                return path;
            string folder = Path.GetDirectoryName(path) ?? "";
            string name = Path.GetFileNameWithoutExtension(path);
            string extension = Path.GetExtension(path);
            int room = MaxPathLength - folder.Length - 1 - extension.Length;
            if (room < 1)
                return path;
            return Path.Combine(folder, name.Substring(0, Math.Min(name.Length, room)).TrimEnd() + extension);
        }

        /// <summary>
        /// A free name in folder for a temporary file of the named item: the safe name (or title
        /// when name is empty), a number, and ".tmp", so callers can change the extension.
        /// </summary>
        public static string GetTempFileName(string title, string folder, string name)
        {
            if (string.IsNullOrEmpty(folder))
                folder = Path.GetTempPath();
            string baseName = MakeSafeName(string.IsNullOrEmpty(name) ? title : name);
            if (string.IsNullOrEmpty(baseName))
                baseName = "temp";
            if (baseName.Length > 64)
                baseName = baseName.Substring(0, 64);
            Random random = new Random();
            while (true)
            {
                string candidate = Path.Combine(folder, string.Format("{0}_{1:x6}.tmp", baseName, random.Next(0x1000000)));
                if (!File.Exists(candidate) && !File.Exists(Path.ChangeExtension(candidate, null)))
                    return MakeCorrectPathLenght(candidate);
            }
        }

        /// <summary>
        /// Deletes the files and subfolders of folder, except the files named in keep.
        /// </summary>
        public static void EmptyDirectory(string folder, IList<string> keep)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return;
            foreach (string file in Directory.GetFiles(folder))
            {
                if (keep != null && (keep.Contains(file) || keep.Contains(Path.GetFileName(file))))
                    continue;
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                }
            }
            foreach (string directory in Directory.GetDirectories(folder))
            {
                try
                {
                    Directory.Delete(directory, true);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns folder when it exists or can be created and written to; otherwise the fallback
        /// folder under the same test, and last the user's video folder.
        /// </summary>
        public static string VerifyOutputFolder(string folder, string fallback)
        {
            if (IsWritableFolder(folder))
                return folder;
            if (IsWritableFolder(fallback))
                return fallback;
            return GetMyVideoFolderPath();
        }

        private static bool IsWritableFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder) || folder.Trim().Length == 0)
                return false;
            try
            {
                Directory.CreateDirectory(folder);
                string probe = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Free bytes on the drive that holds path (the nearest existing folder is measured), or 0
        /// when it cannot be read.
        /// </summary>
        public static ulong GetFreeSpaceOnDriveEx(string path)
        {
            try
            {
                string full = Path.GetFullPath(path);
                while (!Directory.Exists(full))
                {
                    string parent = Path.GetDirectoryName(full);
                    if (string.IsNullOrEmpty(parent) || parent == full)
                        return 0;
                    full = parent;
                }
                DriveInfo best = null;
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    string root = drive.RootDirectory.FullName;
                    if (full.StartsWith(root, StringComparison.OrdinalIgnoreCase) &&
                        (best == null || root.Length > best.RootDirectory.FullName.Length))
                        best = drive;
                }
                return best != null && best.IsReady ? (ulong)best.AvailableFreeSpace : 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public static void OpenDirectory(string folder)
        {
            StartShell(folder, null);
        }

        /// <summary>
        /// Opens the folder of file in the shell; on Windows the file is selected in Explorer.
        /// </summary>
        public static void OpenContainingFolder(string file)
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                StartShell("explorer.exe", "/select,\"" + file + "\"");
            else
                StartShell(Path.GetDirectoryName(file), null);
        }

        /// <summary>
        /// A machine with no program registered for folders opens nothing, as the shell does.
        /// </summary>
        private static void StartShell(string target, string arguments)
        {
            try
            {
                if (arguments == null)
                    Process.Start(target);
                else
                    Process.Start(target, arguments);
            }
            catch (System.ComponentModel.Win32Exception)
            {
            }
        }
    }
}
