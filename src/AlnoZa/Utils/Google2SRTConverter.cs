/*
 * Converts a timed-text XML subtitle file to SRT: SaveToSrt walks every text or p element, reads
 * its start and length in seconds, skips cues whose text is empty, and writes numbered blocks,
 * with ParseSeconds handling the numbers and FormatTime the SRT time stamp.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Turns a video site's timed-text subtitle track (XML) into an SRT file.
    /// </summary>
    public static class Google2SRTConverter
    {
        /// <summary>
        /// Reads the &lt;text start="s" dur="s"&gt; entries (or &lt;p t="ms" d="ms"&gt;) of source
        /// and writes them numbered, with their times, to target.
        /// </summary>
        public static void SaveToSrt(string source, string target)
        {
            XmlDocument document = new XmlDocument();
            document.Load(source);
            StringBuilder srt = new StringBuilder();
            int number = 0;
            // Matches text and p elements at any depth in document order, so the cue order follows
            // the file.
            foreach (XmlElement element in document.SelectNodes("//text|//p"))
            {
                double start, duration;
                if (element.Name == "text")
                {
                    start = ParseSeconds(element.GetAttribute("start"));
                    duration = ParseSeconds(element.GetAttribute("dur"));
                }
                else
                {
                    // The p form gives milliseconds, so t="1500" becomes a start of 1.5 seconds.
                    start = ParseSeconds(element.GetAttribute("t")) / 1000;
                    duration = ParseSeconds(element.GetAttribute("d")) / 1000;
                }
                string text = WebUtility.HtmlDecode(element.InnerText).Trim();
                if (text.Length == 0)
                    continue;
                // Numbering counts only written cues, so skipped empty entries leave no gaps in
                // the sequence.
                number++;
                srt.AppendLine(number.ToString(CultureInfo.InvariantCulture));
                srt.AppendLine(FormatTime(start) + " --> " + FormatTime(start + duration));
                srt.AppendLine(text);
                srt.AppendLine();
            }
            File.WriteAllText(target, srt.ToString(), new UTF8Encoding(false));
        }

        private static double ParseSeconds(string text)
        {
            double value;
            // A missing or unparsable attribute reads as 0, so a cue without a length ends where
            // it starts.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static string FormatTime(double seconds)
        {
            // Rounds to whole milliseconds: 3725.4567 seconds gives 01:02:05,457, and hours past
            // 99 still print in full because TotalHours is used.
            TimeSpan time = TimeSpan.FromMilliseconds(Math.Round(seconds * 1000));
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00},{3:000}",
                (int)time.TotalHours, time.Minutes, time.Seconds, time.Milliseconds);
        }
    }
}
