/*
 * Holds four counters, videos and playlists, each split into currently downloading and history,
 * behind internal get and set methods. Both constructors assign through the setters, so any check
 * later added to a setter also applies during construction. The parameterless constructor starts
 * every count at zero.
 */
using System.Runtime.CompilerServices;

namespace FreeAllDownload
{
	public class DownloadStatistics
	{
		/// <summary>
		/// No range check is made, so negative values are stored as given.
		/// </summary>
		private int _downloadingVideosCount, _historyVideosCount, _downloadingPlaylistsCount, _historyPlaylistsCount;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetDownloadingVideosCount()
		{
			return _downloadingVideosCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetDownloadingVideosCount(int value)
		{
			_downloadingVideosCount = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetHistoryVideosCount()
		{
			return _historyVideosCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetHistoryVideosCount(int value)
		{
			_historyVideosCount = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetDownloadingPlaylistsCount()
		{
			return _downloadingPlaylistsCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetDownloadingPlaylistsCount(int value)
		{
			_downloadingPlaylistsCount = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetHistoryPlaylistsCount()
		{
			return _historyPlaylistsCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetHistoryPlaylistsCount(int value)
		{
			_historyPlaylistsCount = value;
		}

		/// <summary>
		/// These explicit zeros match the fields' default values.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal DownloadStatistics()
		{
            SetDownloadingVideosCount(0);
            SetHistoryVideosCount(0);
            SetDownloadingPlaylistsCount(0);
            SetHistoryPlaylistsCount(0);
		}

		/// <summary>
		/// Arguments are stored in parameter order: downloading videos, history videos, downloading
		/// playlists, then history playlists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal DownloadStatistics(int downloadingVideosCount, int historyVideosCount, int downloadingPlaylistsCount, int historyPlaylistsCount)
		{
            SetDownloadingVideosCount(downloadingVideosCount);
            SetHistoryVideosCount(historyVideosCount);
            SetDownloadingPlaylistsCount(downloadingPlaylistsCount);
            SetHistoryPlaylistsCount(historyPlaylistsCount);
		}
	}

}
