using System;
using System.IO;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Extra logs written to files of their own, beside the program's log.
    /// </summary>
    public static class Logging
    {
        private static readonly object fileLock = new object();
        private static readonly ILogWriter log = Logger.GetLogger("Logging");

        /// <summary>
        /// Appends text as one line to the file, creating its folder when needed.
        /// </summary>
        public static void AppendToFile(string path, string text)
        {
            lock (fileLock)
            {
                string folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);
                File.AppendAllText(path, text + Environment.NewLine, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Writes an exception to the program's log at debug level.
        /// </summary>
        public static void Debug(Exception ex)
        {
            if (log.IsDebugEnabled)
                log.Debug(ex.ToString());
        }
    }

    public static class AvailableMemory
    {
        /// <summary>
        /// Bytes of physical memory free for use: from the system's "Available Bytes" counter,
        /// or on Linux from /proc/meminfo; 0 when neither can be read.
        /// </summary>
        public static long GetAvailableMemory()
        {
            try
            {
                using (var counter = new System.Diagnostics.PerformanceCounter("Memory", "Available Bytes"))
                {
                    long bytes = (long)counter.NextValue();
                    if (bytes > 0)
                        return bytes;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                foreach (string line in File.ReadAllLines("/proc/meminfo"))
                {
                    if (!line.StartsWith("MemAvailable:"))
                        continue;
                    string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    return long.Parse(parts[1]) * 1024;
                }
            }
            catch (Exception)
            {
            }
            return 0;
        }
    }
}
