/*
 * Sets up the form's shared static state once, then offers a set of thin, loosely typed helpers.
 * The static constructor runs the startup initializer before it assigns anything. It then fills in
 * connection limits, size caps, text from a numeric string table, a key, the initial browser
 * choice, a progress map and an activation flag. Each helper takes plain object arguments, casts
 * them to a concrete framework type and makes one call or reads or writes one property. A wrong
 * runtime type raises InvalidCastException, and a null receiver raises NullReferenceException.
 * NoInlining keeps every helper and the static constructor as a separate call rather than being
 * folded into its callers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.RockIdHelper;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.YouTubeResources;
using Microsoft.Win32;
using Timer = System.Windows.Forms.Timer;
using Resources1 = AlnoZa.YouTubeResources.Strings;
using AlnoZa.SubscriptionMgr2;

namespace FreeAllDownload
{
	/// <summary>
	///		Main form
	/// </summary>
	public partial class Main : DvsMain
	{
		/// <summary>
		/// Runs once per process, before the first use of Main's static members or the first Main
		/// instance. If anything here throws, later uses of Main fail with
		/// TypeInitializationException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static Main()
		{
			// Called first, so the startup initializer has finished before the string table
			// lookups and the key fetch below run.
			StartHostServices();
			// Ten connections is the normal default.
			DEFAULT_NR_OF_CONNECTIONS = 10;
			// The accelerated default (30) equals the accelerated maximum, so accelerated
			// downloads start at the cap.
			DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION = 30;
			MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION = 30;
			// Caps how many videos a playlist may contribute, at 3000.
			DEFAULT_MAX_VIDEO_COUNT_FOR_PLAYLIST = 3000;
			// A smaller connection count of 3, kept apart from the default of 10.
			NR_OF_CONNECTIONS_IF_AVG_RUNNING = 3;
			// Titles are capped at 64 characters by default.
			DEFAULT_MAX_TITLE_SIZE = 64;
			// A single connection is the default when going through a proxy.
			DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY = 1;
			// These texts come from the string table by numeric key, so changing the text means
			// changing the table entry, not this code.
			SUBSCRIPTION_PRICE = StringTable.StringTable.Lookup(43822);
			DEFAULT_DATE_FORMAT = StringTable.StringTable.Lookup(43836);
			DownloadListFileName = StringTable.StringTable.Lookup(43860);
			PresetLabelFormat = StringTable.StringTable.Lookup(43896);
			// Fetched once here and shared by every Main instance.
			PublicKey = Helpers.GetPk();
			// NoValue means no browser has been chosen yet.
			selectedBrowser = BrowserType.NoValue;
			// One map keyed by a ulong, shared by all instances. Dictionary has no internal
			// locking, so threads that update it concurrently must synchronize themselves.
			progressByKey = new Dictionary<ulong, int>();
			extraDebugLineCount = 0;
			// Site-specific label texts, again looked up by numeric key.
			dailymotionLabelText = StringTable.StringTable.Lookup(43940);
			defaultLabelText = StringTable.StringTable.Lookup(43966);
			nicoVideoLabelText = StringTable.StringTable.Lookup(43984);
			instagramLabelText = StringTable.StringTable.Lookup(44006);
			coubLabelText = StringTable.StringTable.Lookup(44028);
			// Activation begins as pending and is cleared by other code.
			activationPending = true;
		}
		/// <summary>
		/// A pass-through to the startup initializer, used as the first step of the static
		/// constructor.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void StartHostServices(){
			AppStartup.StartupInitializer.Initialize();
		}
		/// <summary>
		/// ToLower() with no arguments uses the current culture, so under a Turkish culture "I"
		/// becomes a dotless ı rather than "i".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToLowerText(object e){
			return ((string)e).ToLower();
		}
		/// <summary>
		/// Replaces every occurrence using an ordinal match. An empty m throws ArgumentException,
		/// and a null o removes the matches.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReplaceText(object e, object m, object o){
			return ((string)e).Replace((string)m, (string)o);
		}
		/// <summary>
		/// String + treats null as empty, so ("a", null) gives "a".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatTwo(object e, object m){
			return (string)e + (string)m;
		}
		/// <summary>
		/// If m is rooted, Path.Combine returns m alone: ("C:\\a", "C:\\b") gives "C:\\b". A null
		/// argument throws ArgumentNullException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CombinePath(object e, object m){
			return Path.Combine((string)e, (string)m);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetTextLength(object e){
			return ((string)e).Length;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatFour(object e, object m, object o, object x){
			return (string)e + (string)m + (string)o + (string)x;
		}
		/// <summary>
		/// A WinForms Timer rejects an Interval below 1 ms with ArgumentOutOfRangeException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTimerInterval(object e, int m){
			((System.Windows.Forms.Timer)e).Interval = m;
		}
		/// <summary>
		/// Opens the subkey if it already exists and creates it otherwise. Either way it returns a
		/// writable key, which the caller should dispose.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateRegistrySubKey(object e, object m){
			return ((Microsoft.Win32.RegistryKey)e).CreateSubKey((string)m);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeObject(object e){
			((System.IDisposable)e).Dispose();
		}
		/// <summary>
		/// Each call adds another subscription, so registering the same handler twice makes it fire
		/// twice per tick.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddTimerTick(object e, object m){
			((System.Windows.Forms.Timer)e).Tick += (System.EventHandler)m;
		}
		/// <summary>
		/// Returns local time, so differences can jump across daylight saving changes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime GetCurrentTime(){
			return DateTime.Now;
		}
		/// <summary>
		/// Computes e minus m, which is negative when e is earlier: 10:05 minus 10:00 gives +5
		/// minutes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static TimeSpan GetTimeDifference(DateTime e, DateTime m){
			return e - m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void StartTimer(object e){
			((System.Windows.Forms.Timer)e).Start();
		}
		/// <summary>
		/// Returns false instead of throwing for null, invalid or inaccessible paths.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool FileExists(object e){
			return File.Exists((string)e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetProgramIdCount(object e){
			return ((System.Collections.Generic.ICollection<AlnoZa.Utils.Programs.ID>)e).Count;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileVersionInfo(object e){
			return System.Diagnostics.FileVersionInfo.GetVersionInfo((string)e);
		}
		/// <summary>
		/// FileVersion is null when the file has no version resource.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileVersionText(object e){
			return ((System.Diagnostics.FileVersionInfo)e).FileVersion;
		}
		/// <summary>
		/// A null input returns true. A non-string argument still fails at the cast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsNullOrEmptyText(object e){
			return string.IsNullOrEmpty((string)e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExecutablePath(){
			return System.Windows.Forms.Application.ExecutablePath;
		}
		/// <summary>
		/// Compares all four components, and an unset component is -1. So 1.2 and 1.2.0 differ, and
		/// IsVersionNewer(1.2.0, 1.2) is true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool VersionsDiffer(object e, object m){
			return (System.Version)e != (System.Version)m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsVersionNewer(object e, object m){
			return (System.Version)e > (System.Version)m;
		}
		/// <summary>
		/// Together with SetProcessFileName and StartProcess, this gives the order: read StartInfo,
		/// set FileName, then Start.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetProcessStartInfo(object e){
			return ((System.Diagnostics.Process)e).StartInfo;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetProcessFileName(object e, object m){
			((System.Diagnostics.ProcessStartInfo)e).FileName = (string)m;
		}
		/// <summary>
		/// Start returns false when no new process is started, for example when an existing process
		/// is reused.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StartProcess(object e){
			return ((System.Diagnostics.Process)e).Start();
		}
		/// <summary>
		/// Terminates the process with exit code e and does not return to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ExitApplication(int e){
			Environment.Exit(e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExceptionMessage(object e){
			return ((System.Exception)e).Message;
		}
		/// <summary>
		/// A missing file is not an error, but a missing directory in the path throws
		/// DirectoryNotFoundException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DeleteFile(object e){
			File.Delete((string)e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAdsLogger(object e){
			AlnoZa.Utils.AdsHelper.SetLogger((AlnoZa.Utils.ILogWriter)e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFormIcon(object e, object m){
			((System.Windows.Forms.Form)e).Icon = (System.Drawing.Icon)m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTrayIcon(object e, object m){
			((System.Windows.Forms.NotifyIcon)e).Icon = (System.Drawing.Icon)m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTrayText(object e, object m){
			((System.Windows.Forms.NotifyIcon)e).Text = (string)m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTrayVisible(object e, bool m){
			((System.Windows.Forms.NotifyIcon)e).Visible = m;
		}
		/// <summary>
		/// Used with InvokeOnControl: when this returns true, calls that touch the control must be
		/// marshalled to its UI thread.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsInvokeRequired(object e){
			return ((System.Windows.Forms.Control)e).InvokeRequired;
		}
		/// <summary>
		/// Invoke blocks the caller until the delegate has run on the control's thread, then
		/// returns the delegate's return value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object InvokeOnControl(object e, object m){
			return ((System.Windows.Forms.Control)e).Invoke((System.Delegate)m);
		}
		/// <summary>
		/// The Visible getter returns false when any parent is hidden, even if this control's own
		/// flag is set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsControlVisible(object e){
			return ((System.Windows.Forms.Control)e).Visible;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlVisible(object e, bool m){
			((System.Windows.Forms.Control)e).Visible = m;
		}
		/// <summary>
		/// Reads the same Visible property as IsControlVisible, with the same rule about hidden
		/// parents.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsControlShown(object e){
			return ((System.Windows.Forms.Control)e).Visible;
		}
		/// <summary>
		/// An ordinal, case-sensitive comparison in which two nulls count as equal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreStringsEqual(object e, object m){
			return (string)e == (string)m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool DirectoryExists(object e){
			return Directory.Exists((string)e);
		}
		/// <summary>
		/// Creates every missing parent directory, and does nothing if the directory already
		/// exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateDirectory(object e){
			return Directory.CreateDirectory((string)e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSpecialFolderPath(System.Environment.SpecialFolder e){
			return Environment.GetFolderPath(e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDropDownItems(object e){
			return ((System.Windows.Forms.ToolStripDropDownItem)e).DropDownItems;
		}
		/// <summary>
		/// Creates a new item with this text, adds it, and returns the item so its click handler
		/// and tag can be set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AddToolStripItemByText(object e, object m){
			return ((System.Windows.Forms.ToolStripItemCollection)e).Add((string)m);
		}
		/// <summary>
		/// An index outside 0..Count-1 throws ArgumentOutOfRangeException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetToolStripItemAt(object e, int m){
			return ((System.Windows.Forms.ToolStripItemCollection)e)[m];
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddClickHandler(object e, object m){
			((System.Windows.Forms.ToolStripItem)e).Click += (System.EventHandler)m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetItemTag(object e, object m){
			((System.Windows.Forms.ToolStripItem)e).Tag = m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetStringCollectionCount(object e){
			return ((System.Collections.Generic.ICollection<string>)e).Count;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentThread(){
			return System.Threading.Thread.CurrentThread;
		}
		/// <summary>
		/// Takes a thread object; pass GetCurrentThread() to get the caller's UI culture.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentUICulture(object e){
			return ((System.Threading.Thread)e).CurrentUICulture;
		}
		/// <summary>
		/// Returns a culture tag such as "en-US".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCultureName(object e){
			return ((System.Globalization.CultureInfo)e).Name;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetItemTag(object e){
			return ((System.Windows.Forms.ToolStripItem)e).Tag;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetArrangedElementCount(object e){
			return ((System.Windows.Forms.Layout.ArrangedElementCollection)e).Count;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetMenuItemChecked(object e, bool m){
			((System.Windows.Forms.ToolStripMenuItem)e).Checked = m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetControlHeight2(object e){
			return ((System.Windows.Forms.Control)e).Height;
		}
		/// <summary>
		/// Parses with the current culture. "abc" throws FormatException, and "3000000000" throws
		/// OverflowException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ParseInt(object e){
			return int.Parse((string)e);
		}
		/// <summary>
		/// Calls ToString on each value and treats null as empty, so (5, "px") gives "5px".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatObjects(object e, object m){
			return string.Concat(e, m);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedItem(object e){
			return ((System.Windows.Forms.ComboBox)e).SelectedItem;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.Windows.Forms.FormWindowState GetWindowState(object e){
			return ((System.Windows.Forms.Form)e).WindowState;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetWindowState(object e, System.Windows.Forms.FormWindowState m){
			((System.Windows.Forms.Form)e).WindowState = m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPrimaryScreen(){
			return System.Windows.Forms.Screen.PrimaryScreen;
		}
		/// <summary>
		/// Bounds covers the whole screen, including the taskbar area, unlike the working area.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.Drawing.Rectangle GetScreenBounds(object e){
			return ((System.Windows.Forms.Screen)e).Bounds;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetControlWidth2(object e){
			return ((System.Windows.Forms.Control)e).Width;
		}
		/// <summary>
		/// Setting Parent moves the control into that parent's Controls collection, and null
		/// detaches it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlParent(object e, object m){
			((System.Windows.Forms.Control)e).Parent = (System.Windows.Forms.Control)m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlText(object e, object m){
			((System.Windows.Forms.Control)e).Text = (string)m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetLabelTabStop(object e, bool m){
			((System.Windows.Forms.Label)e).TabStop = m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.Type GetTypeFromHandle(System.RuntimeTypeHandle e){
			return System.Type.GetTypeFromHandle(e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMemberName(object e){
			return ((System.Reflection.MemberInfo)e).Name;
		}
		/// <summary>
		/// Reading Handle creates the native window if it does not exist yet, so it has side
		/// effects on a control that has not been shown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.IntPtr GetControlHandle(object e){
			return ((System.Windows.Forms.Control)e).Handle;
		}
		/// <summary>
		/// The explicit conversion throws OverflowException in a 64-bit process when the handle
		/// value is outside the int range.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int HandleToInt(System.IntPtr e){
			return (int)e;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static System.IntPtr IntToHandle(int e){
			return (System.IntPtr)e;
		}
		/// <summary>
		/// Returns whatever DownloadHelpers.LoadYouTubeResourceImage yields for e.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object WrapValue(object e){
			return VideoDownloader.DownloadHelpers.LoadYouTubeResourceImage(e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetPictureBoxImage(object e, object m){
			((System.Windows.Forms.PictureBox)e).Image = (System.Drawing.Image)m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetToolStripItems(object e){
			return ((System.Windows.Forms.ToolStrip)e).Items;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveToolStripItem(object e, object m){
			((System.Windows.Forms.ToolStripItemCollection)e).Remove((System.Windows.Forms.ToolStripItem)m);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetToolStripItemImage(object e, object m){
			((System.Windows.Forms.ToolStripItem)e).Image = (System.Drawing.Image)m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToCharArray3(object e){
			return ((string)e).ToCharArray();
		}
		/// <summary>
		/// With RemoveEmptyEntries, splitting "a,,b" on ',' gives ["a","b"]; with None it gives
		/// ["a","","b"].
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SplitText(object e, object m, System.StringSplitOptions o){
			return ((string)e).Split((char[])m, o);
		}
		/// <summary>
		/// Returns the index at which the item was added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int AddToolStripItemObject(object e, object m){
			return ((System.Windows.Forms.ToolStripItemCollection)e).Add((System.Windows.Forms.ToolStripItem)m);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool MoveNextEnumerator(object e){
			return ((System.Collections.IEnumerator)e).MoveNext();
		}
		/// <summary>
		/// Process.Start(string) can return null when no new process is started for the given path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object StartProcessByPath(object e){
			return System.Diagnostics.Process.Start((string)e);
		}
		/// <summary>
		/// Returns -1 when nothing is selected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetComboSelectedIndex(object e){
			return ((System.Windows.Forms.ListControl)e).SelectedIndex;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetComboItems(object e){
			return ((System.Windows.Forms.ComboBox)e).Items;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearComboItems(object e){
			((System.Windows.Forms.ComboBox.ObjectCollection)e).Clear();
		}
		/// <summary>
		/// Reads the localized resource text, looked up by the resource manager when called.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDetectAllText(){
			return Resources1.DetectAll;
		}
		/// <summary>
		/// Returns the index of the added item.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int AddComboItem(object e, object m){
			return ((System.Windows.Forms.ComboBox.ObjectCollection)e).Add(m);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDetectOnlyPicturesText(){
			return Resources1.DetectOnlyPictures;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDetectOnlyVideosText(){
			return Resources1.DetectOnlyVideos;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetComboItemCount(object e){
			return ((System.Windows.Forms.ComboBox.ObjectCollection)e).Count;
		}
		/// <summary>
		/// -1 clears the selection, and any other value outside the item range throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetComboSelectedIndex(object e, int m){
			((System.Windows.Forms.ListControl)e).SelectedIndex = m;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDownloadOnlyText(){
			return Resources1.DownloadOnly;
		}
	}
}
