using System;
using System.IO;

namespace AlnoZa.AppFx
{
    public static class Helper
    {
        /// <summary>
        /// Whether the download engine can do all it offers: joining separate video and sound
        /// streams and converting need ffmpeg, which the engine runs from the PATH.
        /// </summary>
        public static bool isEngineFullFeatured()
        {
            foreach (string folder in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
            {
                if (folder.Length > 0 && (File.Exists(Path.Combine(folder, "ffmpeg")) || File.Exists(Path.Combine(folder, "ffmpeg.exe"))))
                    return true;
            }
            return false;
        }
    }
}
