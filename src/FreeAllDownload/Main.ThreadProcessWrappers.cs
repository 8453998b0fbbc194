/*
 * Thin static helpers on Main that take loosely typed object arguments, cast them to concrete
 * WinForms, threading, process, registry, marshalling, string and application types, and then
 * perform a single call or member access. A caller that hands over the wrong runtime type gets an
 * InvalidCastException inside the helper rather than at its own call site. A null argument passes
 * the cast but fails with NullReferenceException on the member access. Every helper carries
 * NoInlining, so the JIT keeps each one as a real call with its own stack frame. The helpers hold
 * no state. The only call order they need comes from the wrapped APIs: wait for a process before
 * reading its exit code, set a thread's culture before starting it, and pair each suspend or
 * begin-init call with its later resume or end call.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using YouTubeDownloadQueue;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Casting owner to IWin32Window makes the box modal to that window. Show blocks the
        /// calling thread until the user closes the box and returns the DialogResult of the pressed
        /// button.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static DialogResult ShowMessageBoxOwned(object owner, object text, object caption)
        {
            return MessageBox.Show((IWin32Window)owner, (string)text, (string)caption);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCantFindTagsText()
        {
            return AlnoZa.Resources.CommonData.CantFindTags;
        }

        /// <summary>
        /// With a null string Convert.ToDateTime returns DateTime.MinValue instead of throwing.
        /// Text it cannot parse raises FormatException, and parsing follows the current thread's
        /// culture, so the same text can succeed on one machine and fail on another.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static DateTime ParseDateTime(object value)
        {
            return Convert.ToDateTime((string)value);
        }

        /// <summary>
        /// PictureBox.Load(string) fetches the image synchronously from a path or URL, so the
        /// caller blocks until the fetch finishes or throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void LoadPicture(object pictureBox, object url)
        {
            ((PictureBox)pictureBox).Load((string)url);
        }

        /// <summary>
        /// Image stays null until a load succeeds or an image is assigned, so callers must handle a
        /// null result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetPictureImage(object pictureBox)
        {
            return ((PictureBox)pictureBox).Image;
        }

        /// <summary>
        /// Replace swaps every occurrence and returns a new string; the input is left as it was.
        /// For example, "a/b/c" with '/' and '_' gives "a_b_c".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ReplaceChar(object text, char oldChar, char newChar)
        {
            return ((string)text).Replace(oldChar, newChar);
        }

        /// <summary>
        /// DownloadString blocks until the whole response is read and decodes it with the client's
        /// Encoding. It throws WebException on network or HTTP failure, and NotSupportedException
        /// if the same WebClient is already busy with another operation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object DownloadText(object client, object address)
        {
            return ((System.Net.WebClient)client).DownloadString((string)address);
        }

        /// <summary>
        /// The result is the zero-based index of the first match, or -1 when the character is
        /// absent. For example, "ab=cd" searched for '=' gives 2.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int FindCharIndex(object text, char value)
        {
            return ((string)text).IndexOf(value);
        }

        /// <summary>
        /// The Version equality operator returns true when both sides are null and false when only
        /// one is. Components left undefined count as different from zero, so 1.0 and 1.0.0 are not
        /// equal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool VersionEquals(object left, object right)
        {
            return (Version)left == (Version)right;
        }

        /// <summary>
        /// CompareTo orders components numerically, not as text: 1.2 against 1.10 compares 2 with
        /// 10 and returns a negative value. A null right side yields a positive result, while a
        /// null left side throws because the call is made on it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int CompareVersions(object left, object right)
        {
            return ((Version)left).CompareTo((Version)right);
        }

        /// <summary>
        /// Set returns true once the handle is signalled. For an auto-reset event only one waiting
        /// thread is released; a manual-reset event stays signalled until it is reset.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool SignalEvent(object handle)
        {
            return ((EventWaitHandle)handle).Set();
        }

        /// <summary>
        /// The UI culture decides which localized resources the thread loads, so it has to be
        /// assigned before StartThread runs the thread body.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetThreadUiCulture(object thread, object culture)
        {
            ((Thread)thread).CurrentUICulture = (CultureInfo)culture;
        }

        /// <summary>
        /// A Thread object can be started only once; calling Start again on the same object throws
        /// ThreadStateException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void StartThread(object thread)
        {
            ((Thread)thread).Start();
        }

        /// <summary>
        /// Casts to DownloadListStore and calls its LoadItems; any other object type fails the
        /// cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void StartWorker(object manager)
        {
            ((DownloadListStore)manager).LoadItems();
        }

        /// <summary>
        /// Returns the store's ListFilePath, boxed as object for callers that pass it on untyped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetWorkerResult(object manager)
        {
            return ((DownloadListStore)manager).ListFilePath;
        }

        /// <summary>
        /// Focus returns false when the control cannot take focus, for example when it is hidden,
        /// disabled or has no window handle yet.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool FocusControl(object control)
        {
            return ((Control)control).Focus();
        }

        /// <summary>
        /// Both arguments reach DownloadHelpers.ShowActivationResult unchanged, with no casts in
        /// between.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeHelperAction(object first, object second)
        {
            VideoDownloader.DownloadHelpers.ShowActivationResult(first, second);
        }

        /// <summary>
        /// IsAlive is false before Start and again once the thread has finished. It is true only
        /// while the thread is running.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsThreadAlive(object thread)
        {
            return ((Thread)thread).IsAlive;
        }

        /// <summary>
        /// On the .NET Framework, Abort raises ThreadAbortException inside the target thread, where
        /// finally blocks still run. On .NET Core and later it throws PlatformNotSupportedException
        /// instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AbortThread(object thread)
        {
            ((Thread)thread).Abort();
        }

        /// <summary>
        /// Despite the helper's name, the store's DeleteBackupFile is what gets called.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void StopWorker(object manager)
        {
            ((DownloadListStore)manager).DeleteBackupFile();
        }

        /// <summary>
        /// The first element of the returned string array is the program name or path; real
        /// arguments start at index 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCommandLineArguments()
        {
            return Environment.GetCommandLineArgs();
        }

        /// <summary>
        /// Every trailing character found in the array is removed until a different one appears; a
        /// null or empty array trims trailing white space instead. For example, "abc//" with { '/'
        /// } gives "abc".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object TrimEndChars(object text, object trimChars)
        {
            return ((string)text).TrimEnd((char[])trimChars);
        }

        /// <summary>
        /// PtrToStructure builds a new managed object copied from the unmanaged memory. The type
        /// needs a sequential or explicit layout that matches the bytes at the pointer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object PointerToStructure(IntPtr pointer, Type structureType)
        {
            return Marshal.PtrToStructure(pointer, structureType);
        }

        /// <summary>
        /// Compares only the raw addresses, never the memory they point to.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool PointersDiffer(IntPtr left, IntPtr right)
        {
            return left != right;
        }

        /// <summary>
        /// With deleteOld set to true, StructureToPtr first frees substructures already stored at
        /// the pointer, such as strings marshalled by an earlier call. Memory that was never filled
        /// this way must be written with false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void StructureToPointer(object structure, IntPtr pointer, bool deleteOld)
        {
            Marshal.StructureToPtr(structure, pointer, deleteOld);
        }

        /// <summary>
        /// OpenSubKey returns null when the subkey does not exist. Asking for write access without
        /// permission throws SecurityException. An opened key keeps a handle until it is closed,
        /// for example through CloseRegistryKey.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenRegistrySubKeyWritable(object key, object name, bool writable)
        {
            return ((Microsoft.Win32.RegistryKey)key).OpenSubKey((string)name, writable);
        }

        /// <summary>
        /// GetValue returns null when no value has that name. Otherwise the boxed type follows the
        /// registry kind, such as string, int, byte[] or string[].
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRegistryValue(object key, object name)
        {
            return ((Microsoft.Win32.RegistryKey)key).GetValue((string)name);
        }

        /// <summary>
        /// Process.GetProcesses returns one Process object per process on the local machine, and
        /// each object may hold an operating-system handle.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRunningProcesses()
        {
            return Process.GetProcesses();
        }

        /// <summary>
        /// ProcessName omits the file extension and throws InvalidOperationException once the
        /// process has exited.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetProcessName(object process)
        {
            return ((Process)process).ProcessName;
        }

        /// <summary>
        /// The argument string is handed over as one line, so paths with spaces need their own
        /// quotes. It must be set before the start info is used to start the process.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetProcessArguments(object startInfo, object arguments)
        {
            ((ProcessStartInfo)startInfo).Arguments = (string)arguments;
        }

        /// <summary>
        /// WaitForExit without a timeout blocks indefinitely, so calling it on the UI thread
        /// freezes the form until the child process ends.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void WaitForProcessExit(object process)
        {
            ((Process)process).WaitForExit();
        }

        /// <summary>
        /// ExitCode throws InvalidOperationException while the process is still running, which is
        /// why WaitForProcessExit has to run first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetProcessExitCode(object process)
        {
            return ((Process)process).ExitCode;
        }

        /// <summary>
        /// NativeErrorCode holds the Win32 error number carried by the exception, such as one
        /// raised when starting a process fails.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetNativeErrorCode(object exception)
        {
            return ((System.ComponentModel.Win32Exception)exception).NativeErrorCode;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInternetExplorerClosedText()
        {
            return AlnoZa.Resources.CommonData.InternetExplorerHasToBeClosed;
        }

        /// <summary>
        /// Returns whatever JoinFileNames produces on the store, untyped.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetWorkerState(object manager)
        {
            return ((DownloadListStore)manager).JoinFileNames();
        }

        /// <summary>
        /// Calls EmptyStorageFolder on the store.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ResetWorker(object manager)
        {
            ((DownloadListStore)manager).EmptyStorageFolder();
        }

        /// <summary>
        /// The enumerator throws InvalidOperationException if the combo items change while it is
        /// being used.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetComboItemsEnumerator(object items)
        {
            return ((ComboBox.ObjectCollection)items).GetEnumerator();
        }

        /// <summary>
        /// IndexOf matches items with Equals and returns -1 when no item matches.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int FindComboItemIndex(object items, object value)
        {
            return ((ComboBox.ObjectCollection)items).IndexOf(value);
        }

        /// <summary>
        /// Refresh invalidates the control and its children and repaints them at once, unlike
        /// Invalidate, which waits for the next paint message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RefreshControl(object control)
        {
            ((Control)control).Refresh();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMenuItemChecked(object menuItem)
        {
            return ((ToolStripMenuItem)menuItem).Checked;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDirectoryNotWritableText()
        {
            return AlnoZa.Resources.CommonData.DirectoryNotWritable;
        }

        /// <summary>
        /// With no owner given, MessageBox uses the currently active window as its parent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static DialogResult ShowMessageBox(object text, object caption)
        {
            return MessageBox.Show((string)text, (string)caption);
        }

        /// <summary>
        /// Remove deletes count characters starting at startIndex; for example, "abcdef" with 1 and
        /// 3 gives "aef". Negative values or a range past the end throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object RemoveSubstring(object text, int startIndex, int count)
        {
            return ((string)text).Remove(startIndex, count);
        }

        /// <summary>
        /// The value returned is the store's HasPendingChanges flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsWorkerBusy(object manager)
        {
            return ((DownloadListStore)manager).HasPendingChanges;
        }

        /// <summary>
        /// The value returned is the store's RefreshChangeState property.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsWorkerCancelled(object manager)
        {
            return ((DownloadListStore)manager).RefreshChangeState;
        }

        /// <summary>
        /// The cast needs a delegate whose type is exactly FormClosingEventHandler; a different
        /// delegate type with the same signature fails. The handler can set Cancel on its arguments
        /// to keep the form open.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddFormClosingHandler(object form, object handler)
        {
            ((Form)form).FormClosing += (FormClosingEventHandler)handler;
        }

        /// <summary>
        /// Once subscribed, the troubleshooter keeps a reference to the handler's target until the
        /// handler is removed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddProxyChangedHandler(object troubleshooter, object handler)
        {
            ((AlnoZa.Troubleshooter.Troubleshooter)troubleshooter).OnProxyChanged += (VoidDelegate)handler;
        }

        /// <summary>
        /// ShowModal receives the owner as a Form, so an owner of any other control type fails the
        /// cast.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static DialogResult ShowTroubleshooterModal(object troubleshooter, object owner)
        {
            return ((AlnoZa.Troubleshooter.Troubleshooter)troubleshooter).ShowModal((Form)owner);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSetDefaultFormatText()
        {
            return AlnoZa.YouTubeResources.Strings.SetDefaultFormat;
        }

        /// <summary>
        /// DropDownItemClicked supplies the clicked item in its arguments, which GetClickedItem
        /// then reads.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddDropDownItemClickedHandler(object item, object handler)
        {
            ((ToolStripDropDownItem)item).DropDownItemClicked += (ToolStripItemClickedEventHandler)handler;
        }

        /// <summary>
        /// DropDownOpening fires before the menu is shown, so a handler can rebuild the drop-down
        /// items in time for display.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddDropDownOpeningHandler(object item, object handler)
        {
            ((ToolStripDropDownItem)item).DropDownOpening += (EventHandler)handler;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetShowAllFormatsText()
        {
            return AlnoZa.YouTubeResources.Strings.ShowAllFormatsForThisVideo;
        }

        /// <summary>
        /// Combined with FindToolStripItemIndex, the clicked item gives the caller its position in
        /// the menu.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetClickedItem(object args)
        {
            return ((ToolStripItemClickedEventArgs)args).ClickedItem;
        }

        /// <summary>
        /// IndexOf returns -1 when the item is not in this collection, for example when it belongs
        /// to another menu.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int FindToolStripItemIndex(object items, object item)
        {
            return ((ToolStripItemCollection)items).IndexOf((ToolStripItem)item);
        }

        /// <summary>
        /// Calls SavePopularItems on the store.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ReleaseWorker(object manager)
        {
            ((DownloadListStore)manager).SavePopularItems();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDragData(object args)
        {
            return ((DragEventArgs)args).Data;
        }

        /// <summary>
        /// GetData returns null when the dragged data is not available in the requested format.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDragDataByFormat(object data, object format)
        {
            return ((IDataObject)data).GetData((string)format);
        }

        /// <summary>
        /// The effect set during DragEnter decides the cursor and whether DragDrop fires at all;
        /// None refuses the drop.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDragEffect(object args, DragDropEffects effect)
        {
            ((DragEventArgs)args).Effect = effect;
        }

        /// <summary>
        /// The three AdsHelper getters that follow pass their results through unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRandomWhiteListLink()
        {
            return AlnoZa.Utils.AdsHelper.getRandomLinkFromWhiteList();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRandomBannerLink()
        {
            return AlnoZa.Utils.AdsHelper.getRandomBannerLink();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRandomDvsLink()
        {
            return AlnoZa.Utils.AdsHelper.getRandomDvsLink();
        }

        /// <summary>
        /// Button is None when the event comes from movement with no button held.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static MouseButtons GetMouseButton(object args)
        {
            return ((MouseEventArgs)args).Button;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ShowControl(object control)
        {
            ((Control)control).Show();
        }

        /// <summary>
        /// If the control is anchored on both sides, a later resize of its parent changes the width
        /// again.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlWidth(object control, int width)
        {
            ((Control)control).Width = width;
        }

        /// <summary>
        /// Reading the anchor first lets callers add or remove single sides with bitwise
        /// operations; for example, adding Right to Top|Left makes the control stretch with its
        /// parent.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlAnchor(object control, AnchorStyles anchor)
        {
            ((Control)control).Anchor = anchor;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static AnchorStyles GetControlAnchor(object control)
        {
            return ((Control)control).Anchor;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNewVersionAvailableText()
        {
            return AlnoZa.Resources.CommonData.ANewVersionIsAvailable;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDownloadItNowText()
        {
            return AlnoZa.Resources.CommonData.DownloadItNow;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetVersionUpToDateText()
        {
            return AlnoZa.Resources.CommonData.VersionIsUpToDate;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetUpdateCheckFailedText()
        {
            return AlnoZa.Resources.CommonData.UpdateCheckFailed;
        }

        /// <summary>
        /// This overload opens the subkey read-only and returns null when the subkey is missing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenRegistrySubKey(object key, object name)
        {
            return ((Microsoft.Win32.RegistryKey)key).OpenSubKey((string)name);
        }

        /// <summary>
        /// Close flushes pending changes and releases the handle, so the key must not be used
        /// afterwards.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseRegistryKey(object key)
        {
            ((Microsoft.Win32.RegistryKey)key).Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNewVersionText()
        {
            return AlnoZa.Resources.CommonData.ThereIsNewVersion;
        }

        /// <summary>
        /// SuspendLayout increments a counter, and layout stays off until an equal number of
        /// ResumeLayout calls bring it back to zero.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SuspendControlLayout(object control)
        {
            ((Control)control).SuspendLayout();
        }

        /// <summary>
        /// BeginInit must be matched by EndInit on the same component; until then property changes
        /// are collected rather than applied one by one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void BeginComponentInit(object component)
        {
            ((ISupportInitialize)component).BeginInit();
        }

        /// <summary>
        /// Calls SuspendLayout just like SuspendControlLayout, with the same rule that each call
        /// needs a matching ResumeLayout.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SuspendControlLayoutCopy(object control)
        {
            ((Control)control).SuspendLayout();
        }

        /// <summary>
        /// AddRange appends the items in the order they appear in the array.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddToolStripItems(object items, object toAdd)
        {
            ((ToolStripItemCollection)items).AddRange((ToolStripItem[])toAdd);
        }

        /// <summary>
        /// ApplyResources looks up entries named after the component plus a property for the
        /// current UI culture and falls back to neutral resources. For example, the name "button1"
        /// reads entries such as "button1.Text".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ApplyComponentResources(object resources, object component, object name)
        {
            ((ComponentResourceManager)resources).ApplyResources(component, (string)name);
        }

        /// <summary>
        /// A handler that sets Cancel on the arguments stops the drop-down from opening, for
        /// example when it has nothing to show.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddDropDownOpeningCancelHandler(object dropDown, object handler)
        {
            ((ToolStripDropDown)dropDown).Opening += (System.ComponentModel.CancelEventHandler)handler;
        }

        /// <summary>
        /// Opened fires only after the drop-down is already on screen, so it suits work that needs
        /// the final position.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddDropDownOpenedHandler(object dropDown, object handler)
        {
            ((ToolStripDropDown)dropDown).Opened += (EventHandler)handler;
        }

        /// <summary>
        /// DefaultExt is added when the user types a file name without an extension.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetFileDialogDefaultExtension(object dialog, object extension)
        {
            ((FileDialog)dialog).DefaultExt = (string)extension;
        }

        /// <summary>
        /// AutomaticDelay sets the other delays from one value: 500 gives InitialDelay 500,
        /// AutoPopDelay 5000 and ReshowDelay 100 milliseconds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetToolTipAutomaticDelay(object toolTip, int delay)
        {
            ((ToolTip)toolTip).AutomaticDelay = delay;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetToolTipBalloon(object toolTip, bool isBalloon)
        {
            ((ToolTip)toolTip).IsBalloon = isBalloon;
        }

        /// <summary>
        /// A handler can read CloseReason and set Cancel to keep the drop-down open.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddDropDownClosingHandler(object dropDown, object handler)
        {
            ((ToolStripDropDown)dropDown).Closing += (ToolStripDropDownClosingEventHandler)handler;
        }

        /// <summary>
        /// The Name is the key for lookups such as Columns[name] and is separate from the header
        /// text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDataGridColumnName(object column, object name)
        {
            ((DataGridViewColumn)column).Name = (string)name;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetDataGridBandReadOnly(object band, bool readOnly)
        {
            ((DataGridViewBand)band).ReadOnly = readOnly;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetCellStylePadding(object style, Padding padding)
        {
            ((DataGridViewCellStyle)style).Padding = padding;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetBandDefaultCellStyle(object band, object style)
        {
            ((DataGridViewBand)band).DefaultCellStyle = (DataGridViewCellStyle)style;
        }

        /// <summary>
        /// NotSet makes the band take its resize behaviour from the grid's settings.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetBandResizable(object band, DataGridViewTriState resizable)
        {
            ((DataGridViewBand)band).Resizable = resizable;
        }

        /// <summary>
        /// System colours follow the current Windows colour scheme, read at the moment of the call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Color GetControlDarkColor()
        {
            return SystemColors.ControlDark;
        }

        /// <summary>
        /// A control whose BackColor was never set inherits its parent's value, so this assignment
        /// stops that inheritance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlBackColor(object control, Color color)
        {
            ((Control)control).BackColor = color;
        }

        /// <summary>
        /// Cursors.Hand is a shared instance, so it must not be disposed by the caller.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetHandCursor()
        {
            return Cursors.Hand;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddControlClickHandler(object control, object handler)
        {
            ((Control)control).Click += (System.EventHandler)handler;
        }

        /// <summary>
        /// Without AllowDrop set to true, the DragEnter and DragDrop handlers added below never
        /// fire.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlAllowDrop(object control, bool allowDrop)
        {
            ((Control)control).AllowDrop = allowDrop;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetChildControls(object control)
        {
            return ((Control)control).Controls;
        }

        /// <summary>
        /// Adding a control sets its Parent and takes it out of any collection it was in before.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddChildControl(object controls, object control)
        {
            ((Control.ControlCollection)controls).Add((Control)control);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddControlDragDropHandler(object control, object handler)
        {
            ((Control)control).DragDrop += (DragEventHandler)handler;
        }

        /// <summary>
        /// DragEnter fires before DragDrop, and the effect it sets decides whether the drop
        /// happens.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddControlDragEnterHandler(object control, object handler)
        {
            ((Control)control).DragEnter += (DragEventHandler)handler;
        }

        /// <summary>
        /// The three-argument FromArgb makes an opaque colour with alpha 255. Each component must
        /// lie in 0 to 255, otherwise ArgumentException is thrown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Color CreateColorFromArgb(int red, int green, int blue)
        {
            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// ActiveLinkColor applies only while the link is being clicked; LinkColor is its normal
        /// colour.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetLinkLabelActiveColor(object linkLabel, Color color)
        {
            ((LinkLabel)linkLabel).ActiveLinkColor = color;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetLinkLabelLinkColor(object linkLabel, Color color)
        {
            ((LinkLabel)linkLabel).LinkColor = color;
        }

        /// <summary>
        /// LinkClicked does not mark the link as visited on its own; the handler has to set
        /// LinkVisited if that is wanted.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void AddLinkClickedHandler(object linkLabel, object handler)
        {
            ((LinkLabel)linkLabel).LinkClicked += (LinkLabelLinkClickedEventHandler)handler;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Color GetControlTextColor()
        {
            return SystemColors.ControlText;
        }

        /// <summary>
        /// Children that never set their own ForeColor inherit this value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetControlForeColor(object control, Color color)
        {
            ((Control)control).ForeColor = color;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Color GetControlLightColor()
        {
            return SystemColors.ControlLight;
        }

        /// <summary>
        /// Assigning Transparent as a BackColor throws unless the control supports transparent back
        /// colours.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static Color GetTransparentColor()
        {
            return Color.Transparent;
        }
    }
}
