using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>
    /// An M3U playlist of downloaded files.
    /// </summary>
    public class M3U
    {
        private readonly List<string> lines = new List<string>();

        public int Count { get; private set; }

        public void AddTrack(string title, string path, int seconds)
        {
            lines.Add(string.Format(CultureInfo.InvariantCulture, "#EXTINF:{0},{1}", seconds > 0 ? seconds : -1, title));
            lines.Add(path);
            Count++;
        }

        /// <summary>
        /// Writes the playlist into folder as "Playlist &lt;date time&gt;.m3u" (UTF-8) and returns
        /// its path; an empty playlist writes nothing and returns null.
        /// </summary>
        public string Save(string folder)
        {
            if (Count == 0)
                return null;
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "Playlist " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss", CultureInfo.InvariantCulture) + ".m3u");
            if (File.Exists(path))
                path = FileUtils.AppendIndexToFileName(path);
            StringBuilder text = new StringBuilder("#EXTM3U").AppendLine();
            foreach (string line in lines)
                text.AppendLine(line);
            File.WriteAllText(path, text.ToString(), new UTF8Encoding(true));
            return path;
        }
    }
}
