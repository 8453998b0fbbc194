using System;
using System.Globalization;

namespace FreeAllDownload
{
    internal static class YouTubeHelper
    {
        /// <summary>
        /// The text every command-line switch starts with, as in "-dir".
        /// </summary>
        internal const string YoutubePrefix = "-";

        internal enum YoutubeTopListType
        {
            WeeklyTop,
            Billboard20
        }

        /// <summary>
        /// The date part of a top list's address: the weekly list is named after the Monday that
        /// starts the current week, the chart after the Saturday it was published.
        /// </summary>
        internal static string GetYouTubeTopListsDateString(YoutubeTopListType type)
        {
            DayOfWeek first = type == YoutubeTopListType.WeeklyTop ? DayOfWeek.Monday : DayOfWeek.Saturday;
            DateTime date = DateTime.Today;
            while (date.DayOfWeek != first)
                date = date.AddDays(-1);
            return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
