/*
 * Wraps single framework and library calls, such as control and form properties, message boxes,
 * file and path operations, string formatting, performance counters and calls into
 * VideoDownloader.DownloadHelpers, each in a static method that mostly takes and returns loosely
 * typed object values. Where a parameter is typed object, the wrapper usually casts it to the
 * concrete type the call needs, so a wrong type fails with InvalidCastException at run time rather
 * than at compile time. Every method is marked NoInlining, so the JIT keeps each one as a separate
 * call. They share no state; the only ordering rules are those of the wrapped calls, such as
 * EnterMonitor before ExitMonitor on the same object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>
		/// The cast is to ICollection&lt;Preset&gt;, so any implementation of that interface works,
		/// not just List; a null argument throws NullReferenceException when Count is read.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetPresetCount(object e) {
			return ((System.Collections.Generic.ICollection<AlnoZa.Presets.Preset>)e).Count;
		}
		/// <summary>
		/// Index m must be from 0 to Count minus one, or the ObjectCollection indexer throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetComboItem(object e, int m) {
			return ((System.Windows.Forms.ComboBox.ObjectCollection)e)[m];
		}
		/// <summary>
		/// Blocks until no other thread holds the lock on e. The same thread must later release it
		/// with ExitMonitor on the same object, or every other thread waiting on it stays blocked.
		/// Monitor is reentrant, so entering twice from one thread needs two exits.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void EnterMonitor(object e) {
			System.Threading.Monitor.Enter(e);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCollectionEnumerator(object e) {
			return ((System.Collections.CollectionBase)e).GetEnumerator();
		}
		/// <summary>
		/// Reading Current before the first MoveNext, or after MoveNext has returned false, is
		/// invalid. Changing the collection while enumerating also invalidates the enumerator.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetEnumeratorCurrent(object e) {
			return ((System.Collections.IEnumerator)e).Current;
		}
		/// <summary>
		/// Passes e unchanged to DownloadHelpers.IsItemInProgress and returns its answer, adding no
		/// cast or check of its own.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsHelperAvailable(object e) {
			return VideoDownloader.DownloadHelpers.IsItemInProgress(e);
		}
		/// <summary>
		/// Disabling a container also makes its child controls report Enabled as false. Like other
		/// control properties, it belongs on the thread that created the control.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlEnabled(object e, bool m) {
			((System.Windows.Forms.Control)e).Enabled = m;
		}
		/// <summary>
		/// Clears through the ICollection&lt;DliItem&gt; interface, while ClearDliList needs a
		/// concrete List&lt;DliItem&gt;. Both empty the collection in place, so every holder of
		/// that reference sees it empty.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ClearDliItems(object e) {
			((System.Collections.Generic.ICollection<AlnoZa.Utils.DliItem>)e).Clear();
		}
		/// <summary>
		/// Calling this from a thread that does not own the lock on e throws
		/// SynchronizationLockException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ExitMonitor(object e) {
			System.Threading.Monitor.Exit(e);
		}
		/// <summary>
		/// ToolStripItem does not derive from Control, so menu and toolbar items need this setter
		/// instead of SetControlEnabled.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetToolStripItemEnabled(object e, bool m) {
			((System.Windows.Forms.ToolStripItem)e).Enabled = m;
		}
		/// <summary>
		/// The returned object can be passed straight to SetFormIcon2, which casts it back to Icon.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetFormIcon(object e) {
			return ((System.Windows.Forms.Form)e).Icon;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFormIcon2(object e, object m) {
			((System.Windows.Forms.Form)e).Icon = (System.Drawing.Icon)m;
		}
		/// <summary>
		/// The combined invocation list runs e's handlers first, then m's. If either is null the
		/// other is returned, and if both are null the result is null. Both delegates must be of
		/// the same type or Combine throws ArgumentException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CombineDelegates(object e, object m) {
			return System.Delegate.Combine((System.Delegate)e, (System.Delegate)m);
		}
		/// <summary>
		/// Removing a handler that was never attached does nothing. To match, m must wrap the same
		/// method and target that were added.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemoveFormClosingHandler(object e, object m) {
			((System.Windows.Forms.Form)e).FormClosing -= (System.Windows.Forms.FormClosingEventHandler)m;
		}
		/// <summary>
		/// Unlike GetDliItemCollectionCount, this cast demands a List&lt;DliItem&gt;, so any other
		/// ICollection&lt;DliItem&gt; throws InvalidCastException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetDliItemCount(object e) {
			return ((System.Collections.Generic.List<AlnoZa.Utils.DliItem>)e).Count;
		}
		/// <summary>
		/// The property written is DownloadListStore.HasPendingChanges; nothing else on the store
		/// is touched here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetActivatableFlag(object e, bool m) {
			((YouTubeDownloadQueue.DownloadListStore)e).HasPendingChanges = m;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ClearDliList(object e) {
			((System.Collections.Generic.List<AlnoZa.Utils.DliItem>)e).Clear();
		}
		/// <summary>
		/// The comparison is ordinal and case-sensitive, so "MP4" against "mp4" is false. A null e
		/// throws NullReferenceException, while a null m just yields false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringsEqual(object e, object m) {
			return ((string)e).Equals((string)m);
		}
		/// <summary>
		/// Runs delegate m on the thread that owns control e, with o as its argument array, and
		/// blocks until it finishes. It returns the delegate's return value, or null for a void
		/// delegate. An exception thrown inside the delegate is rethrown on the calling thread.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object InvokeOnControl(object e, object m, object o) {
			return ((System.Windows.Forms.Control)e).Invoke((System.Delegate)m, (object[])o);
		}
		/// <summary>
		/// Clipboard access needs a single-threaded apartment thread. When the clipboard holds no
		/// text, the call returns an empty string, not null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetClipboardText() {
			return System.Windows.Forms.Clipboard.GetText();
		}
		/// <summary>
		/// m becomes the argument of the thread's ParameterizedThreadStart. Starting the same
		/// Thread twice throws ThreadStateException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void StartThread(object e, object m) {
			((System.Threading.Thread)e).Start(m);
		}
		/// <summary>
		/// Compares the raw pointer-sized values, so two handles are equal only when they hold the
		/// same number.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IntPtrEquals(System.IntPtr e, System.IntPtr m) {
			return e == m;
		}
		/// <summary>
		/// Returns the runtime type, which may be a subclass of the declared one; a null e throws
		/// NullReferenceException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Type GetObjectType(object e) {
			return e.GetType();
		}
		/// <summary>
		/// Pumps pending window messages on the calling thread before returning. This keeps the UI
		/// repainting during a long loop, but it can re-enter event handlers, for example a second
		/// click on the same button, while the caller is still mid-way.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ProcessPendingEvents() {
			System.Windows.Forms.Application.DoEvents();
		}
		/// <summary>
		/// The result includes the dot: "C:\\Videos\\clip.mp4" gives ".mp4". A name without a dot
		/// gives an empty string, and a null path gives null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetFileExtension(object e) {
			return System.IO.Path.GetExtension((string)e);
		}
		/// <summary>
		/// o is ignoreCase, so "Video" and "video" compare as 0 when o is true. The result is only
		/// negative, zero or positive, not strictly -1, 0 or 1, and null sorts before any non-null
		/// string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int CompareStrings(object e, object m, bool o) {
			return string.Compare((string)e, (string)m, o);
		}
		/// <summary>
		/// Setting Cancel to true on FormClosing or another CancelEventArgs makes the raiser
		/// abandon the action, for example keeping the form open.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCancelFlag(object e, bool m) {
			((System.ComponentModel.CancelEventArgs)e).Cancel = m;
		}
		/// <summary>
		/// Same as setting Visible to false; the control stays created and can be shown again.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void HideControl(object e) {
			((System.Windows.Forms.Control)e).Hide();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void StopTimer(object e) {
			((System.Windows.Forms.Timer)e).Stop();
		}
		/// <summary>
		/// Cursors.WaitCursor is a shared instance that SetControlCursor can assign;
		/// GetDefaultCursor restores the normal pointer the same way.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetWaitCursor() {
			return System.Windows.Forms.Cursors.WaitCursor;
		}
		/// <summary>
		/// Cursor is an ambient property, so child controls without a cursor of their own show this
		/// one too.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlCursor(object e, object m) {
			((System.Windows.Forms.Control)e).Cursor = (System.Windows.Forms.Cursor)m;
		}
		/// <summary>
		/// Passes e unchanged to DownloadHelpers.ClearItemArtworks; nothing is returned.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ClearArtworks(object e) {
			VideoDownloader.DownloadHelpers.ClearItemArtworks(e);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDefaultCursor() {
			return System.Windows.Forms.Cursors.Default;
		}
		/// <summary>
		/// Top stays fixed, so the bottom edge moves: with Top 10, changing Height from 40 to 60
		/// moves the bottom from 50 to 70.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlHeight2(object e, int m) {
			((System.Windows.Forms.Control)e).Height = m;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetControlText(object e) {
			return ((System.Windows.Forms.Control)e).Text;
		}
		/// <summary>
		/// Top is in the parent's client coordinates; GetControlTopCoordinate below reads the same
		/// property.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetControlTop(object e) {
			return ((System.Windows.Forms.Control)e).Top;
		}
		/// <summary>
		/// Top plus Height is the first pixel row below the control: Top 20 and Height 30 give 50.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetControlHeight(object e) {
			return ((System.Windows.Forms.Control)e).Height;
		}
		/// <summary>
		/// Moves the control without resizing it. The point is in the parent's client coordinates,
		/// or in screen coordinates for a top-level form.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlLocation(object e, System.Drawing.Point m) {
			((System.Windows.Forms.Control)e).Location = m;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBuyJustForTemplate() {
			return AlnoZa.Resources.CommonData.BuyJustFor_template;
		}
		/// <summary>
		/// The single value fills {0}: "{0} files" with 3 gives "3 files". A higher index such as
		/// {1}, or an unbalanced brace, throws FormatException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FormatStringWithOneArg(object e, object m) {
			return string.Format((string)e, m);
		}
		/// <summary>
		/// A ToolStripItem's Visible getter also returns false while its owning strip is hidden, so
		/// a read back can differ from the value set here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetToolStripItemVisible(object e, bool m) {
			((System.Windows.Forms.ToolStripItem)e).Visible = m;
		}
		/// <summary>
		/// Looks up name m for the current UI culture, falling back to the neutral resources. A
		/// name that is not found gives null rather than an exception.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetResourceString(object e, object m) {
			return ((System.Resources.ResourceManager)e).GetString((string)m);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBestQualityText() {
			return AlnoZa.Resources.CommonData.BestQuality;
		}
		/// <summary>
		/// A null argument counts as empty: "a", null, "c" gives "ac".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatThreeStrings(object e, object m, object o) {
			return string.Concat((string)e, (string)m, (string)o);
		}
		/// <summary>
		/// This overload does not overwrite, so it throws IOException when the destination exists;
		/// the destination directory must exist too.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CopyFile(object e, object m) {
			System.IO.File.Copy((string)e, (string)m);
		}
		/// <summary>
		/// Joins the elements in array order with nulls as empty; a null array throws
		/// ArgumentNullException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatStringArray(object e) {
			return string.Concat((string[])e);
		}
		/// <summary>
		/// "C:\\Videos\\clip.mp4" gives "C:\\Videos", and a root such as "C:\\" gives null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDirectoryPath(object e) {
			return System.IO.Path.GetDirectoryName((string)e);
		}
		/// <summary>
		/// Only the last extension is removed: "C:\\Videos\\clip.part.mp4" gives "clip.part".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetFileNameWithoutExt(object e) {
			return System.IO.Path.GetFileNameWithoutExtension((string)e);
		}
		/// <summary>
		/// Moves or renames, and throws IOException when a file already exists at the destination
		/// path.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void MoveFile(object e, object m) {
			System.IO.File.Move((string)e, (string)m);
		}
		/// <summary>
		/// Creates the file when it is absent and appends otherwise, writing UTF-8 without a
		/// byte-order mark. The directory must already exist.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AppendTextToFile(object e, object m) {
			System.IO.File.AppendAllText((string)e, (string)m);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetStreamDefCount(object e) {
			return ((System.Collections.Generic.List<AlnoZa.Utils.VssHelpers.StreamDef>)e).Count;
		}
		/// <summary>
		/// Three values fill {0}, {1} and {2}; a format item beyond {2} throws FormatException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FormatStringWithThreeArgs(object e, object m, object o, object x) {
			return string.Format((string)e, m, o, x);
		}
		/// <summary>
		/// The array elements fill the format items in order: "{0}x{1}" with {1280, 720} gives
		/// "1280x720".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FormatStringWithArray(object e, object m) {
			return string.Format((string)e, (object[])m);
		}
		/// <summary>
		/// Category, counter and instance name together identify the counter that
		/// ReadCounterNextValue samples, so all three are set before the first read.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCounterCategoryName(object e, object m) {
			((System.Diagnostics.PerformanceCounter)e).CategoryName = (string)m;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCounterName(object e, object m) {
			((System.Diagnostics.PerformanceCounter)e).CounterName = (string)m;
		}
		/// <summary>
		/// The executing assembly is the one containing this code; GetAssemblyName and then
		/// GetAssemblyNameText give its simple name, without version or culture.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCurrentAssembly() {
			return System.Reflection.Assembly.GetExecutingAssembly();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAssemblyName(object e) {
			return ((System.Reflection.Assembly)e).GetName();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAssemblyNameText(object e) {
			return ((System.Reflection.AssemblyName)e).Name;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCounterInstanceName(object e, object m) {
			((System.Diagnostics.PerformanceCounter)e).InstanceName = (string)m;
		}
		/// <summary>
		/// For rate and percentage counters, the first NextValue returns 0 because a value needs
		/// two samples, so a later second call gives the real reading. A per-process processor-time
		/// value can exceed 100 on multi-core machines: 250 divided by 4 logical processors is 62.5
		/// percent.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static float ReadCounterNextValue(object e) {
			return ((System.Diagnostics.PerformanceCounter)e).NextValue();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetProcessorCount() {
			return System.Environment.ProcessorCount;
		}
		/// <summary>
		/// Each call yields a new Process object. Its property values are cached once read, so a
		/// fresh object gives a fresh reading.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCurrentProcessObject() {
			return System.Diagnostics.Process.GetCurrentProcess();
		}
		/// <summary>
		/// Working set is reported in bytes: 157286400 is 150 MB.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static long GetWorkingSetBytes(object e) {
			return ((System.Diagnostics.Process)e).WorkingSet64;
		}
		/// <summary>
		/// "C:\\Videos\\clip.mp4" gives "clip.mp4", and a path ending in a separator gives an empty
		/// string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetFileNameOnly(object e) {
			return System.IO.Path.GetFileName((string)e);
		}
		/// <summary>
		/// Returns the same builder after appending, so calls can be chained.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendFormattedToBuilder(object e, object m, object o) {
			return ((System.Text.StringBuilder)e).AppendFormat((string)m, o);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetInformationText() {
			return AlnoZa.Resources.CommonData.Information;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetUnsupportedFilesMessage() {
			return AlnoZa.YouTubeResources.Strings.UnsupportedFilesByiTunesExist;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDontAskAgainText() {
			return AlnoZa.Resources.CommonData.DontAskAgain;
		}
		/// <summary>
		/// Asks every message loop to end and closes the forms, raising their closing events, which
		/// may cancel. It returns to the caller, so the code after the call still runs.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ExitApplication() {
			System.Windows.Forms.Application.Exit();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAgeVerificationMessage() {
			return AlnoZa.YouTubeResources.Strings.ThisVideoRequiresAgeVerificationDoItNow;
		}
		/// <summary>
		/// With owner e, the box is modal to that window. The result tells which button closed it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Windows.Forms.DialogResult ShowMessageBoxWithOwner(object e, object m, object o, System.Windows.Forms.MessageBoxButtons x, System.Windows.Forms.MessageBoxIcon y) {
			return System.Windows.Forms.MessageBox.Show((System.Windows.Forms.IWin32Window)e, (string)m, (string)o, x, y);
		}
		/// <summary>
		/// Blocks the calling thread for e milliseconds, freezing the window if this is the UI
		/// thread. Zero only yields the time slice, and a negative value other than -1 throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SleepThread(int e) {
			System.Threading.Thread.Sleep(e);
		}
		/// <summary>
		/// Tag holds any object, which the timer's Tick handler can read back.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetTimerTag(object e, object m) {
			((System.Windows.Forms.Timer)e).Tag = m;
		}
		/// <summary>
		/// Passes code e to DownloadHelpers.GetErrorMessage and returns its result as object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetHelperValue(uint e) {
			return VideoDownloader.DownloadHelpers.GetErrorMessage(e);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNoVideoToDownloadMessage() {
			return AlnoZa.YouTubeResources.Strings.NoVideoToDownload;
		}
		/// <summary>
		/// Ordinal and case-sensitive, so "Clip.MP4" does not contain ".mp4". An empty m is always
		/// found.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringContains(object e, object m) {
			return ((string)e).Contains((string)m);
		}
		/// <summary>
		/// Forwards item e, code m and value o to DownloadHelpers.SetItemErrorStatus. The code here
		/// is a ulong, while GetHelperValue takes a uint.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void WriteHelperData(object e, ulong m, object o) {
			VideoDownloader.DownloadHelpers.SetItemErrorStatus(e, m, o);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetControlTopCoordinate(object e) {
			return ((System.Windows.Forms.Control)e).Top;
		}
		/// <summary>
		/// ClientSize excludes borders and title bar, so it is smaller than the form's Size.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Size GetFormClientSize(object e) {
			return ((System.Windows.Forms.Form)e).ClientSize;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetControlLeft2(object e) {
			return ((System.Windows.Forms.Control)e).Left;
		}
		/// <summary>
		/// Left plus Width is the first column right of the control: Left 12 and Width 100 give
		/// 112.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetControlWidth(object e) {
			return ((System.Windows.Forms.Control)e).Width;
		}
		/// <summary>
		/// Calls ToString on each non-null element: {"Part ", 2, ".mp4"} gives "Part 2.mp4".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatObjectArray(object e) {
			return string.Concat((object[])e);
		}
		/// <summary>
		/// The returned path ends with a directory separator, so a file name can be appended
		/// directly.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetTempDirectoryPath() {
			return System.IO.Path.GetTempPath();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SaveImageToFile(object e, object m) {
			((System.Drawing.Image)e).Save((string)m);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendToBuilder(object e, object m) {
			return ((System.Text.StringBuilder)e).Append((string)m);
		}
		/// <summary>
		/// A shorter length truncates, so "abcdef" set to 3 becomes "abc". Zero empties the
		/// builder, and a longer length pads with '\0' characters.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetBuilderLength(object e, int m) {
			((System.Text.StringBuilder)e).Length = m;
		}
		/// <summary>
		/// A capacity below the current Length throws ArgumentOutOfRangeException, so the length
		/// must be reduced first.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetBuilderCapacity(object e, int m) {
			((System.Text.StringBuilder)e).Capacity = m;
		}
		/// <summary>
		/// Removes only leading and trailing white space; inner spaces stay.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object TrimString(object e) {
			return ((string)e).Trim();
		}
		/// <summary>
		/// Sets the process-wide proxy for WebRequest-based requests created afterwards; null means
		/// requests use no proxy.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetDefaultWebProxy(object e) {
			System.Net.WebRequest.DefaultWebProxy = (System.Net.IWebProxy)e;
		}
		/// <summary>
		/// Null gives false, and "true" or "False" parse regardless of case. A number gives true
		/// when it is nonzero, and any other string throws FormatException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ConvertToBoolean(object e) {
			return System.Convert.ToBoolean(e);
		}
		/// <summary>
		/// Null gives an empty string; other values use their own ToString with the current
		/// culture.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConvertToString(object e) {
			return System.Convert.ToString(e);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendFormattedWithArray(object e, object m, object o) {
			return ((System.Text.StringBuilder)e).AppendFormat((string)m, (object[])o);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNoVideoSelectedMessage() {
			return AlnoZa.YouTubeResources.Strings.NoVideoSelected;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSelectVideosMessage() {
			return AlnoZa.YouTubeResources.Strings.SelectVideosToDownload;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FormatStringWithTwoArgs(object e, object m, object o) {
			return string.Format((string)e, m, o);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetDliItemCollectionCount(object e) {
			return ((System.Collections.Generic.ICollection<AlnoZa.Utils.DliItem>)e).Count;
		}
		/// <summary>
		/// May return null when no new process is started, for example when the shell hands a
		/// document to an already running program.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object StartProcess2(object e) {
			return System.Diagnostics.Process.Start((System.Diagnostics.ProcessStartInfo)e);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetControlFont(object e) {
			return ((System.Windows.Forms.Control)e).Font;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlFont(object e, object m) {
			((System.Windows.Forms.Control)e).Font = (System.Drawing.Font)m;
		}
		/// <summary>
		/// Affects only processes started after it is set.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetProcessWindowStyle(object e, System.Diagnostics.ProcessWindowStyle m) {
			((System.Diagnostics.ProcessStartInfo)e).WindowStyle = m;
		}
		/// <summary>
		/// Without a comparison type this is culture-sensitive but still case-sensitive, so
		/// "clip.MP4" does not end with ".mp4".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringEndsWith(object e, object m) {
			return ((string)e).EndsWith((string)m);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNoValidUrlsMessage() {
			return AlnoZa.YouTubeResources.Strings.NoValidUrlsInClipboard;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetConfirmText() {
			return AlnoZa.Resources.CommonData.Confirm;
		}
		/// <summary>
		/// Passes e unchanged to DownloadHelpers.MatchesNoExcludedName and returns its answer.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool CheckHelperFlag(object e) {
			return VideoDownloader.DownloadHelpers.MatchesNoExcludedName(e);
		}
		/// <summary>
		/// 120 and 50 give 50; clamping a length this way keeps a later Substring in range.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetSmallerInt(int e, int m) {
			return System.Math.Min(e, m);
		}
		/// <summary>
		/// m is the start and o the length: "download", 0, 4 gives "down". A start plus length
		/// beyond the string throws ArgumentOutOfRangeException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SubstringOf(object e, int m, int o) {
			return ((string)e).Substring(m, o);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetTooManyVideosMessage() {
			return AlnoZa.YouTubeResources.Strings.TooManyVideos;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetChooseVideosMessage() {
			return AlnoZa.YouTubeResources.Strings.ChooseSpecificVideosPlaylistsToDownload;
		}
		/// <summary>
		/// Without an owner, the box is shown over the currently active window of the application.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Windows.Forms.DialogResult ShowMessageBox(object e, object m, System.Windows.Forms.MessageBoxButtons o, System.Windows.Forms.MessageBoxIcon x) {
			return System.Windows.Forms.MessageBox.Show((string)e, (string)m, o, x);
		}
		/// <summary>
		/// Shows only an OK button, with an empty caption and no icon.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static System.Windows.Forms.DialogResult ShowSimpleMessageBox(object e) {
			return System.Windows.Forms.MessageBox.Show((string)e);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDownloadingErrorMessage() {
			return AlnoZa.YouTubeResources.Strings.DownloadingError;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetUseCookiesMessage() {
			return AlnoZa.YouTubeResources.Strings.UseCookiesWillBeEnabled;
		}
	}
}
