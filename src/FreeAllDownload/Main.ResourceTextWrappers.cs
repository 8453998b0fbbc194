/*
 * Static helpers on Main, each making exactly one call to the framework, to DownloadHelpers, to
 * DownloadListStore, or to the Strings or CommonData text resources. Most parameters arrive as
 * object and are cast to a concrete type before use, so a wrong type throws InvalidCastException
 * inside the helper rather than at the caller. A null argument passes the cast and then fails at
 * the member access, except where a setter simply stores it. The helpers keep no state of their
 * own; anything that persists lives in the objects passed in. Every method is marked NoInlining,
 * so the JIT keeps each one as its own frame in stack traces.
 */
namespace FreeAllDownload
{
    using AlnoZa;
    using AlnoZa.AppFx;
    using AlnoZa.Resources;
    using AlnoZa.Utils;
    using AlnoZa.YouTubeResources;
    using YouTubeDownloadQueue;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows.Forms;
    using System.Windows.Forms.Layout;
    using VideoDownloader;

    public partial class Main : DvsMain
    {
        /// <summary>
        /// Casting both arguments to string makes != compare string contents, not object
        /// references: "a" and a separately built "a" give false, null versus "a" gives true, null
        /// versus null gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AreStringsDifferent(object first, object second)
        {
            return (string) first != (string) second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUrlNotSupportedText()
        {
            return Strings.URLNotSupported;
        }

        /// <summary>
        /// Returns whatever DownloadHelpers.IsPlaylistUrl reports for the type, so a URL type
        /// counts here only when that helper treats it as a playlist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsUrlTypeSupported(AlnoZa.dlhpr_extern.UrlType urlType)
        {
            return DownloadHelpers.IsPlaylistUrl(urlType);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseForm(object form)
        {
            ((Form) form).Close();
        }

        /// <summary>
        /// Forces a full, blocking collection of every generation on the calling thread, which can
        /// pause the UI while it runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CollectGarbage()
        {
            GC.Collect();
        }

        /// <summary>
        /// Returns -1 when the character is absent; for "a.b.mp4" and '.' it returns 3, the last
        /// dot.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int LastIndexOfChar(object text, char value)
        {
            return ((string) text).LastIndexOf(value);
        }

        /// <summary>
        /// A startIndex equal to the length yields an empty string, and one beyond it throws
        /// ArgumentOutOfRangeException; "video.mp4" from 5 gives ".mp4".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SubstringFrom(object text, int startIndex)
        {
            return ((string) text).Substring(startIndex);
        }

        /// <summary>
        /// The string overload of IndexOf compares with the current culture, returns 0 for an empty
        /// value, and throws ArgumentNullException for a null value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfText(object text, object value)
        {
            return ((string) text).IndexOf((string) value);
        }

        /// <summary>
        /// The options decide whether empty pieces survive: "a\r\n\r\nb" split on "\r\n" gives "a",
        /// "", "b" with None, and "a", "b" with RemoveEmptyEntries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SplitText2(object text, object separators, StringSplitOptions options)
        {
            return ((string) text).Split((string[]) separators, options);
        }

        /// <summary>
        /// Returns DownloadHelpers.CalculateItemProgress for the item and flag, passing the float
        /// through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float ReadFloatSetting(object item, bool flag)
        {
            return DownloadHelpers.CalculateItemProgress(item, flag);
        }

        /// <summary>
        /// Replaces only the last extension: "C:\\v\\clip.flv" with ".mp4" or "mp4" gives
        /// "C:\\v\\clip.mp4", and a null extension strips the extension entirely.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ChangeFileExtension(object path, object extension)
        {
            return Path.ChangeExtension((string) path, (string) extension);
        }

        /// <summary>
        /// The proxy applies to requests started after this assignment; a null proxy makes the
        /// client connect directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWebClientProxy(object client, object proxy)
        {
            ((WebClient) client).Proxy = (IWebProxy) proxy;
        }

        /// <summary>
        /// Blocks the calling thread until the whole resource is written to fileName, and throws
        /// WebException when the request or the write fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DownloadToFile(object client, object address, object fileName)
        {
            ((WebClient) client).DownloadFile((string) address, (string) fileName);
        }

        /// <summary>
        /// Searching starts at startIndex, which may equal the string length (finding only an empty
        /// value) but throws ArgumentOutOfRangeException if larger.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfTextFrom(object text, object value, int startIndex)
        {
            return ((string) text).IndexOf((string) value, startIndex);
        }

        /// <summary>
        /// Formats with the current culture, so 42 becomes "42" and the result comes back boxed as
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object IntToString(int value)
        {
            return Convert.ToString(value);
        }

        /// <summary>
        /// The cast is to the concrete WebProxy class, so any other IWebProxy implementation throws
        /// InvalidCastException here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetProxyCredentials(object proxy, object credentials)
        {
            ((WebProxy) proxy).Credentials = (ICredentials) credentials;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetConversionErrorText()
        {
            return Strings.ConversionError;
        }

        /// <summary>
        /// ToArray copies the elements, so later changes to the list do not show in the returned
        /// array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ListToArray(object list)
        {
            return ((List<string>) list).ToArray();
        }

        /// <summary>
        /// Valid indexes run from 0 to Length - 1; anything else throws IndexOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static char GetCharAt(object text, int index)
        {
            return ((string) text)[index];
        }

        /// <summary>
        /// The comparison is culture-sensitive, and an empty prefix always returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StartsWithText(object text, object value)
        {
            return ((string) text).StartsWith((string) value);
        }

        /// <summary>
        /// Only a List&lt;string&gt; is accepted; other list types fail the cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetListCount(object list)
        {
            return ((List<string>) list).Count;
        }

        /// <summary>
        /// Timeout is in milliseconds: -1 waits forever, 0 only tests the state, and false means
        /// the handle was not signalled in time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool WaitForHandle(object handle, int timeout)
        {
            return ((WaitHandle) handle).WaitOne(timeout);
        }

        /// <summary>
        /// Hands the item to DownloadHelpers.DownloadThumbnail; any network or file work that call
        /// does happens on the caller's thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReleaseHelperResource(object item)
        {
            DownloadHelpers.DownloadThumbnail(item);
        }

        /// <summary>
        /// Resource texts come back typed as object, so callers cast them to string before use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPlaylistText()
        {
            return CommonData.Playlist;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetVideoText()
        {
            return CommonData.Video;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ActivateForm(object form)
        {
            ((Form) form).Activate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetVideoPlaylistHintText()
        {
            return Strings.VideoMaybePartOfPlaylist;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDontAskAgainText2()
        {
            return CommonData.DontAskAgain_EnableInOptions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetVideoAlreadyInListText()
        {
            return CommonData.VideoAlreadyInList;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetReDownloadUrlText()
        {
            return Strings.ReDownloadUrl;
        }

        /// <summary>
        /// The tag is whatever object was stored on the timer earlier, or null if nothing was.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTimerTag(object timer)
        {
            return ((System.Windows.Forms.Timer) timer).Tag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNotEnoughSpaceText()
        {
            return Strings.NotEnoughSpaceForUrls;
        }

        /// <summary>
        /// Converts a byte count to display text through DownloadHelpers.FormatFileSize; the flag
        /// is passed straight through.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatByteSize(ulong size, bool flag)
        {
            return DownloadHelpers.FormatFileSize(size, flag);
        }

        /// <summary>
        /// Returns only the root: "C:\\Videos\\a.mp4" gives "C:\\", and a relative path is resolved
        /// against the current directory first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDirectoryRootPath(object path)
        {
            return Directory.GetDirectoryRoot((string) path);
        }

        /// <summary>
        /// Forwards the item to DownloadHelpers.LoadItemImages and nothing else.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseHelperObject(object item)
        {
            DownloadHelpers.LoadItemImages(item);
        }

        /// <summary>
        /// Stores the item as the store's SelectedItem, replacing any earlier one; GetQueueSnapshot
        /// reads that same property back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddItemToQueue(object manager, object item)
        {
            ((DownloadListStore)manager).SelectedItem = (DliItem) item;
        }

        /// <summary>
        /// Returns the current SelectedItem of the store as object, null if none was set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetQueueSnapshot(object manager)
        {
            return ((DownloadListStore)manager).SelectedItem;
        }

        /// <summary>
        /// Enabling starts the Tick events on the UI message loop; disabling stops them without
        /// disposing the timer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTimerEnabled(object timer, bool enabled)
        {
            ((System.Windows.Forms.Timer) timer).Enabled = enabled;
        }

        /// <summary>
        /// A control reports false here when it or any of its parents is disabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsControlEnabled(object control)
        {
            return ((Control) control).Enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsToolStripItemVisible(object item)
        {
            return ((ToolStripItem) item).Visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPlayDownloadedVideoText()
        {
            return CommonData.PlayDownloadedVideo;
        }

        /// <summary>
        /// Changing Text on an auto-sized item can change its width on the next layout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemText(object item, object text)
        {
            ((ToolStripItem) item).Text = (string) text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPlayDownloadedAudioText()
        {
            return CommonData.PlayDownloadedAudioFile;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsToolStripItemEnabled(object item)
        {
            return ((ToolStripItem) item).Enabled;
        }

        /// <summary>
        /// Clear removes the items from the collection but does not dispose them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearToolStripItems(object items)
        {
            ((ToolStripItemCollection) items).Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemName(object item, object name)
        {
            ((ToolStripItem) item).Name = (string) name;
        }

        /// <summary>
        /// Size only takes effect for items not sized automatically by their strip.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemSize(object item, Size size)
        {
            ((ToolStripItem) item).Size = size;
        }

        /// <summary>
        /// Reads the whole file at once with encoding detection; a missing file throws
        /// FileNotFoundException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReadFileText(object path)
        {
            return File.ReadAllText((string) path);
        }

        /// <summary>
        /// Makes the store reload its contents through LoadFromFile.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunQueueItem(object manager)
        {
            ((DownloadListStore)manager).LoadFromFile();
        }

        /// <summary>
        /// Calls PlaylistManager.ReadTempFile (the history kept in the backup file, read afresh
        /// each time); the call itself does not pause anything.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PauseQueueItem(object manager)
        {
            ((DownloadListStore)manager).RestoredItems.Clear();
            ((DownloadListStore)manager).LoadFromBackup();
        }

        /// <summary>
        /// Only clears the store's ResetChangeFlag; no download is touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CancelQueueItem(object manager)
        {
            ((DownloadListStore)manager).ResetChangeFlag = false;
        }

        /// <summary>
        /// Must run on an STA thread; with this overload the data is not left on the clipboard
        /// after the program exits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetClipboardData(object data)
        {
            Clipboard.SetDataObject(data);
        }

        /// <summary>
        /// Modal: blocks until the user closes the dialog and centres it on the owner window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowDialogWithOwner(object dialog, object owner)
        {
            return ((CommonDialog) dialog).ShowDialog((IWin32Window) owner);
        }

        /// <summary>
        /// Holds an empty string until the user picks a file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSelectedFileName(object dialog)
        {
            return ((FileDialog) dialog).FileName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteText(object writer, object text)
        {
            ((TextWriter) writer).Write((string) text);
        }

        /// <summary>
        /// Close flushes buffered text and releases the writer; a later WriteText throws
        /// ObjectDisposedException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseTextWriter(object writer)
        {
            ((TextWriter) writer).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWarningText()
        {
            return CommonData.Warning;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetThirdPartyAccountNoteText()
        {
            return Strings.NoteSome3rdPartyAcc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point GetFormLocation(object form)
        {
            return ((Form) form).Location;
        }

        /// <summary>
        /// Returns the bounds of the monitor that contains the point, or the nearest monitor if
        /// none does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Rectangle GetScreenBounds(Point point)
        {
            return Screen.GetBounds(point);
        }

        /// <summary>
        /// For a top-level form the location is in screen coordinates, matching the rectangles from
        /// GetScreenBounds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormLocation(object form, Point location)
        {
            ((Form) form).Location = location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCopyLinkPasteHereText()
        {
            return CommonData.CopyLinkPasteHere;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlHeight(object control, int height)
        {
            ((Control) control).Height = height;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLoginNicoVideoText()
        {
            return Strings.LoginNicoVideoAccount;
        }

        /// <summary>
        /// Top and Left are relative to the parent's client area, not the screen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlTop(object control, int top)
        {
            ((Control) control).Top = top;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlLeft(object control, int left)
        {
            ((Control) control).Left = left;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetControlLeft(object control) => 
            ((Control) control).Left;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ProcessHelperItem(object item)
        {
            DownloadHelpers.OpenFileMaximized(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlTag(object control, object tag)
        {
            ((Control) control).Tag = tag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControlTag(object control) => 
            ((Control) control).Tag;

        /// <summary>
        /// Like the other clipboard calls, this requires an STA thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ClipboardHasText()
        {
            return Clipboard.ContainsText();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTagsAfterDownloadText()
        {
            return CommonData.BeAbleSetTagsAfterDownloadComplete;
        }

        /// <summary>
        /// Shows with no owner and returns the button pressed, for example Yes or No with
        /// MessageBoxButtons.YesNo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowMessageBox(object text, object caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show((string) text, (string) caption, buttons);
        }

        /// <summary>
        /// Setting the path before showing the dialog makes it open with that folder selected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSelectedFolderPath(object dialog, object path)
        {
            ((FolderBrowserDialog) dialog).SelectedPath = (string) path;
        }

        /// <summary>
        /// Modal with no owner; OK means the user accepted the selection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowCommonDialog(object dialog) => 
            ((CommonDialog) dialog).ShowDialog();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSelectedFolderPath(object dialog) => 
            ((FolderBrowserDialog) dialog).SelectedPath;

        /// <summary>
        /// Draws the normal or selected background according to the item's state in the event args.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DrawItemBackground(object args)
        {
            ((DrawItemEventArgs) args).DrawBackground();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DrawItemFocusRectangle(object args)
        {
            ((DrawItemEventArgs) args).DrawFocusRectangle();
        }

        /// <summary>
        /// The index is -1 when the owner-drawn list has no items, so it must be checked before
        /// indexing the list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetDrawItemIndex(object args) => 
            ((DrawItemEventArgs) args).Index;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDrawItemGraphics(object args) => 
            ((DrawItemEventArgs) args).Graphics;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetBlackColor()
        {
            return Color.Black;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Rectangle GetDrawItemBounds(object args) => 
            ((DrawItemEventArgs) args).Bounds;

        /// <summary>
        /// Uses the implicit conversion, so (2, 3, 40, 10) becomes (2f, 3f, 40f, 10f) with no
        /// rounding.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RectangleF ToRectangleF(Rectangle rectangle)
        {
            return rectangle;
        }

        /// <summary>
        /// Text wraps inside the layout rectangle and is clipped at its edges.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DrawTextInRectangle(object graphics, object text, object font, object brush, RectangleF layout)
        {
            ((Graphics) graphics).DrawString((string) text, (Font) font, (Brush) brush, layout);
        }

        /// <summary>
        /// The height applies to the single item being measured, as used by variable-height owner
        /// drawing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMeasureItemHeight(object args, int height)
        {
            ((MeasureItemEventArgs) args).ItemHeight = height;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point GetControlLocation(object control) => 
            ((Control) control).Location;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDownloadInProgressText()
        {
            return Strings.DownloadInProgress;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStopDownloadQuestionText()
        {
            return Strings.StopDownloadQuestion;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlAutoSize(object control, bool autoSize)
        {
            ((Control) control).AutoSize = autoSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlName2(object control, object name)
        {
            ((Control) control).Name = (string) name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlSize(object control, Size size)
        {
            ((Control) control).Size = size;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSignInYouTubeText()
        {
            return Strings.SignInYouTube;
        }

        /// <summary>
        /// The returned size is in the graphics object's current units and includes some padding
        /// around the glyphs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static SizeF MeasureTextSize(object graphics, object text, object font)
        {
            return ((Graphics) graphics).MeasureString((string) text, (Font) font);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRestartBrowserText()
        {
            return Strings.RestartBrowser;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRestartProgramText()
        {
            return Strings.RestartProgram;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetRePasteLinkText()
        {
            return Strings.RePasteLink;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCloseBrowserQuestionText()
        {
            return Strings.CloseBrowserQuestion;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormSize(object form, Size size)
        {
            ((Form) form).Size = size;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLinkClickedLink(object args) => 
            ((LinkLabelLinkClickedEventArgs) args).Link;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLinkData(object link) => 
            ((LinkLabel.Link) link).LinkData;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetInstallFlashPlayerText()
        {
            return Strings.InstallFlashPlayer;
        }

        /// <summary>
        /// Can return null when no new process is started, for example when the file opens in an
        /// already running program.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object StartProcess(object fileName, object arguments)
        {
            return Process.Start((string) fileName, (string) arguments);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetContactSupportText()
        {
            return Strings.ContactToSupport;
        }

        /// <summary>
        /// Dispose also removes the component from any container it is sited in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeComponent(object component)
        {
            ((Component) component).Dispose();
        }

        /// <summary>
        /// The position is in screen coordinates, not relative to any control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowDropDown(object dropDown, Point position)
        {
            ((ToolStripDropDown) dropDown).Show(position);
        }

        /// <summary>
        /// Returns the enumerator as object; callers cast it to IEnumerator before iterating.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetArrangedElementEnumerator(object collection) => 
            ((ArrangedElementCollection) collection).GetEnumerator();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLatestFromText()
        {
            return Strings.LatestFrom;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLatestFunnyFromText()
        {
            return Strings.LatestFunnyFrom;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetConnectionErrorText()
        {
            return CommonData.ConnectionError;
        }
    }
}
