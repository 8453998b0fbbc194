using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace AlnoZa.Utils
{
    /// <summary>
    /// File extensions of the formats that hold video.
    /// </summary>
    public static class VideoDefs
    {
        private static readonly string[] videoExtensions =
        {
            ".mp4", ".m4v", ".mov", ".avi", ".wmv", ".mkv", ".flv", ".webm", ".3gp", ".3g2", ".mpg", ".mpeg", ".vob", ".ts", ".asf"
        };

        /// <summary>
        /// True when the file name's extension is one of a video format.
        /// </summary>
        public static bool IsVideoFormat(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;
            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            return Array.IndexOf(videoExtensions, extension) >= 0;
        }
    }

    public static class VideoFunctions
    {
        /// <summary>
        /// True when the file exists and holds a video stream. ffprobe answers when it is
        /// installed; otherwise the file's extension decides.
        /// </summary>
        public static bool containsVideoStream(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return false;
            try
            {
                ProcessStartInfo start = new ProcessStartInfo("ffprobe",
                    "-v error -select_streams v -show_entries stream=codec_type -of csv=p=0 \"" + fileName + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };
                using (Process process = Process.Start(start))
                {
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    if (process.ExitCode == 0)
                        return output.Contains("video");
                }
            }
            catch (Exception)
            {
            }
            return VideoDefs.IsVideoFormat(fileName);
        }

        /// <summary>
        /// Makes an iTunes playlist named name with the given files, through iTunes' automation
        /// object. Returns false when iTunes is not installed.
        /// </summary>
        public static bool CreateITunesPlaylist(IList<string> files, string name)
        {
            Type type = Type.GetTypeFromProgID("iTunes.Application");
            if (type == null)
                return false;
            object app = Activator.CreateInstance(type);
            object playlist = type.InvokeMember("CreatePlaylist", BindingFlags.InvokeMethod, null, app, new object[] { name });
            foreach (string file in files)
                playlist.GetType().InvokeMember("AddFile", BindingFlags.InvokeMethod, null, playlist, new object[] { file });
            return true;
        }
    }
}
