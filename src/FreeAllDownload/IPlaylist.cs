/*
 * Declares the shared callback shapes, the test outcome codes and the contract for a dialog that
 * shows one download item. An implementer raises the task action events with the affected item and
 * a playlist item id. ShowDialog takes the item, an output folder, the presets and an optional
 * conversion preset, and returns a DialogResult.
 */
using System;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;
using AlnoZa.Presets;
using System.Collections.Generic;
using AlnoZa.YouTubeResources;
using AlnoZa.DialogForms;
using System.Drawing.Design;
using System.Collections;
using AlnoZa.Controls;
using AlnoZa.Resources;
using AlnoZa.VideoUtils;
using FreeAllDownload;

namespace FreeAllDownload
{
    public delegate void TagsClickDelegate(IList<DliItem> items);
    public delegate void TaskActionClickDelegate(DliItem item, UInt64 playlistItemId);

    /// <summary>
    /// Values are explicit: 0 to 5 pair success and failure for detection, downloading and
    /// conversion, and later values cover playlist and download outcomes.
    /// </summary>
    public enum TestResult
    {
        DetectionSuccess    = 0   ,
        DownloadingSuccess  = 1 ,
        ConversionSuccess   = 2 ,
        DetectionFailed     = 3 ,
        DownloadingFailed   = 4 ,
        ConversionFailed    = 5 ,
        Unknown             = 6,
        PlaylistDetectionSuccess = 7,
        DownloadingUnknownUrlItem = 8,
        PlaylistCompleted   = 9,
        DownloadSuccess     = 10,
        DownloadFailed      = 11,
        NoStreams           = 12,
        PlaylistFailed      = 13
    };

    public interface IPlaylist
    {
        /// <summary>
        /// Redownload uses the string delegate, unlike the other actions, which pass an item and an
        /// id.
        /// </summary>
        event VoidStringDelegate RedownloadActionClick;

        event TaskActionClickDelegate PauseActionClick;

        event TaskActionClickDelegate ResumeActionClick;

        event TaskActionClickDelegate CancelActionClick;

        event TaskActionClickDelegate LearnMoreActionClick;

        DialogResult ShowDialog(DliItem item, string outptFolder, IList<Preset> presets, Preset convPreset = null);
    }
}
