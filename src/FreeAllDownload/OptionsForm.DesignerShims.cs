/*
 * Static helpers for the options dialog: each one casts its object arguments to a concrete Windows
 * Forms, System.IO, threading, diagnostics or string type and forwards to a single member,
 * returning that member's result. Results of reference type come back typed as object, so callers
 * must cast them again. The helpers keep no state and need no call order among themselves. The
 * only ordering rules are those of the members they reach, such as SuspendLayout needing a
 * matching ResumeLayout and BeginInit needing EndInit. An argument of the wrong runtime type
 * throws InvalidCastException at the cast, and a null receiver throws NullReferenceException when
 * its member is used.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.Resources;
using AlnoZa.YouTubeResources;
using MessageBox = System.Windows.Forms.MessageBox;

namespace FreeAllDownload
{
	public partial class OptionsForm : AlnoZa.DialogForms.OptionsFormBase
	{
		/// <summary>
		/// NoInlining, which is repeated on every helper here, stops the JIT from inlining the
		/// call, so each helper keeps its own stack frame. A height outside the control's
		/// MinimumSize and nonzero MaximumSize is constrained by the control rather than applied as
		/// given.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlHeight(object e, int m) { ((Control)e).Height = m; }
		/// <summary>
		/// DateTime.Now is local time, so a difference between two such readings can jump when the
		/// clock or daylight-saving offset changes.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static DateTime GetCurrentTime() { return DateTime.Now; }
		/// <summary>
		/// The order of arguments matters: the result is e minus m, so it is positive when e is
		/// later. For example, a 10:00 start (e) minus an 08:30 end (m) gives 1.5 hours.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static TimeSpan GetTimeDifference(DateTime e, DateTime m) { return e - m; }
		/// <summary>
		/// Returns the static member unchanged, typed as object, so the caller must cast it back to
		/// string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLicenseExpiredMessage() { return CommonData.LicenseHasExpired; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSubscriptionValidMessage() { return AlnoZa.YouTubeResources.Strings.YourSubscriptionIsValidForDays; }
		/// <summary>
		/// Fails with InvalidCastException if m is not a Font. A null Font is accepted by the cast
		/// and passed to the Font property.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlFont(object e, object m) { ((Control)e).Font = (Font)m; }
		/// <summary>
		/// Counts UTF-16 code units, so a character outside the Basic Multilingual Plane counts as
		/// 2.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetStringLength(object e) { return ((string)e).Length; }
		/// <summary>
		/// The returned LinkCollection is live. Clearing or adding through it changes the label's
		/// clickable regions at once.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLinkLabelLinks(object e) { return ((LinkLabel)e).Links; }
		/// <summary>
		/// Clear also removes the default link that spans the whole text. Afterwards only the
		/// regions added later are clickable.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ClearLinkLabelLinks(object e) { ((LinkLabel.LinkCollection)e).Clear(); }
		/// <summary>
		/// Indexes UTF-16 code units. An index below 0 or at least the length throws
		/// IndexOutOfRangeException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static char GetCharAt(object e, int m) { return ((string)e)[m]; }
		/// <summary>
		/// Adds a link from start m of length o that carries x as its LinkData. For example, Add(5,
		/// 4, x) makes characters 5 to 8 clickable, and x is what GetLinkData returns when that
		/// link is clicked.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AddLinkLabelLink(object e, int m, int o, object x) { return ((LinkLabel.LinkCollection)e).Add(m, o, x); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCurrentThread() { return Thread.CurrentThread; }
		/// <summary>
		/// Reads the UI culture of the thread passed in, not necessarily the calling thread.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetThreadUICulture(object e) { return ((Thread)e).CurrentUICulture; }
		/// <summary>
		/// The name has the language-region form, such as "en-US" for US English.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCultureName(object e) { return ((CultureInfo)e).Name; }
		/// <summary>
		/// The single-string EndsWith overload compares using the current culture, not ordinally,
		/// so culture rules can make visually different strings match.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool StringEndsWith(object e, object m) { return ((string)e).EndsWith((string)m); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBuyJustForTemplate() { return CommonData.BuyJustFor_template; }
		/// <summary>
		/// Returns the zero-based index of the first occurrence, or -1 when m is absent. For
		/// example, "ab=cd" with '=' gives 2.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int FindCharIndex(object e, char m) { return ((string)e).IndexOf(m); }
		/// <summary>
		/// m is the start and o is the length, not an end index. For example, "abcdef" with 2 and 3
		/// gives "cde". If m plus o runs past the end, it throws ArgumentOutOfRangeException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSubstring(object e, int m, int o) { return ((string)e).Substring(m, o); }
		/// <summary>
		/// Only trailing characters found in the array are removed. For example, "path\\\\" trimmed
		/// with '\\' gives "path". A null or empty array trims trailing white space instead.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object TrimEndChars(object e, object m) { return ((string)e).TrimEnd((char[])m); }
		/// <summary>
		/// Takes everything from index m to the end. When m equals the length, the result is empty.
		/// A larger m throws ArgumentOutOfRangeException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSubstringFrom(object e, int m) { return ((string)e).Substring(m); }
		/// <summary>
		/// A Size of 0 by 0 means the control has no maximum. A zero width or height alone leaves
		/// only that dimension unbounded.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Size GetControlMaximumSize(object e) { return ((Control)e).MaximumSize; }
		/// <summary>
		/// SelectTab raises the TabControl selection events and throws ArgumentNullException for a
		/// null page.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SelectTabPage(object e, object m) { ((TabControl)e).SelectTab((TabPage)m); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSelectedTabPage(object e) { return ((TabControl)e).SelectedTab; }
		/// <summary>
		/// Returns false when the control cannot take focus, for example when it is hidden or
		/// disabled, so the caller can tell whether focus moved.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool FocusControl(object e) { return ((Control)e).Focus(); }
		/// <summary>
		/// True whenever a Ctrl key is held with the key being reported, which lets a handler tell
		/// combinations such as Ctrl+A from plain keys.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsControlKeyPressed(object e) { return ((KeyEventArgs)e).Control; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Keys GetKeyCode(object e) { return ((KeyEventArgs)e).KeyCode; }
		/// <summary>
		/// Returns false rather than throwing for a null, invalid or inaccessible path. It is also
		/// false when the path names a directory.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool FileExists(object e) { return File.Exists((string)e); }
		/// <summary>
		/// Starts the process described by the ProcessStartInfo. The result can be null when no new
		/// process is started, for example when an existing one is reused through the shell.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object StartProcess(object e) { return Process.Start((ProcessStartInfo)e); }
		/// <summary>
		/// Setting Cancel to true stops the pending operation that raised the event, such as
		/// closing the form.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCancel(object e, bool m) { ((CancelEventArgs)e).Cancel = m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetClickedLink(object e) { return ((LinkLabelLinkClickedEventArgs)e).Link; }
		/// <summary>
		/// Returns the object given as the fourth argument when the link was added, typed as
		/// object.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetLinkData(object e) { return ((LinkLabel.Link)e).LinkData; }
		/// <summary>
		/// The name is matched without path or extension. When nothing is running under that name,
		/// the result is an empty array, not null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object FindProcessesByName(object e) { return Process.GetProcessesByName((string)e); }
		/// <summary>
		/// IntPtr.Zero is returned when the process has no main window, for example while it is
		/// still starting or when it runs without a visible window.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static IntPtr GetMainWindowHandle(object e) { return ((Process)e).MainWindowHandle; }
		/// <summary>
		/// With a plain string, Process.Start uses the shell, so a document path or URL opens in
		/// its associated program. It can return null when no new process is created.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object StartProcessByPath(object e) { return Process.Start((string)e); }
		/// <summary>
		/// o selects a case-insensitive compare. The result is negative, zero or positive like
		/// other comparers, not -1, 0 or 1. The comparison uses the current culture.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int CompareStrings(object e, object m, bool o) { return string.Compare((string)e, (string)m, o); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDirectoryNotWritableMessage() { return CommonData.DirectoryNotWritable; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetInformationCaption() { return CommonData.Information; }
		/// <summary>
		/// The first argument is the message text and the second is the caption. Both must be
		/// strings or null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static DialogResult ShowMessageBox(object e, object m) { return MessageBox.Show((string)e, (string)m); }
		/// <summary>
		/// On a modally shown form, setting any value other than None closes the form and makes
		/// ShowDialog return that value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFormDialogResult(object e, DialogResult m) { ((Form)e).DialogResult = m; }
		/// <summary>
		/// Creates every missing directory along the path. It does nothing and returns the existing
		/// directory when the path is already there.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateDirectoryPath(object e) { return Directory.CreateDirectory((string)e); }
		/// <summary>
		/// Enabled is false when the control or any parent is disabled, so this reports effective
		/// state rather than just the control's own flag.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsControlEnabled(object e) { return ((Control)e).Enabled; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static char GetKeyChar(object e) { return ((KeyPressEventArgs)e).KeyChar; }
		/// <summary>
		/// Uses the current culture's casing rules, so results can differ between cultures.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ToUpperString(object e) { return ((string)e).ToUpper(); }
		/// <summary>
		/// Replacing KeyChar in a KeyPress handler changes the character the control goes on to
		/// process.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetKeyChar(object e, char m) { ((KeyPressEventArgs)e).KeyChar = m; }
		/// <summary>
		/// Removes leading and trailing white space only. Inner spaces remain.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object TrimString(object e) { return ((string)e).Trim(); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSpecialFolderPath(Environment.SpecialFolder e) { return Environment.GetFolderPath(e); }
		/// <summary>
		/// Passes m to the thread's start delegate. The thread must have been created with a
		/// parameterized start, and starting the same thread twice throws ThreadStateException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void StartThread(object e, object m) { ((Thread)e).Start(m); }
		/// <summary>
		/// Visible reads false when any parent is hidden, even if the control's own flag was set to
		/// true.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsControlVisible(object e) { return ((Control)e).Visible; }
		/// <summary>
		/// Returns false rather than throwing for a null or inaccessible path, and also when the
		/// path names a file.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool DirectoryExists(object e) { return Directory.Exists((string)e); }
		/// <summary>
		/// Setting SelectedPath before showing the dialog preselects that folder. The same property
		/// holds the user's choice afterwards.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFolderBrowserSelectedPath(object e, object m) { ((FolderBrowserDialog)e).SelectedPath = (string)m; }
		/// <summary>
		/// Blocks until the dialog is dismissed. OK means a choice was made, and Cancel means it
		/// was abandoned.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static DialogResult ShowCommonDialog(object e) { return ((CommonDialog)e).ShowDialog(); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetFolderBrowserSelectedPath(object e) { return ((FolderBrowserDialog)e).SelectedPath; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSelectedIndices(object e) { return ((ListView)e).SelectedIndices; }
		/// <summary>
		/// Counts only the selected items, so zero means nothing is selected in the list view.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetSelectedIndexCount(object e) { return ((ListView.SelectedIndexCollection)e).Count; }
		/// <summary>
		/// m indexes the selection, not the item list. The value returned is the item index. For
		/// example, with items 3 and 7 selected, index 1 returns 7.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetSelectedIndexAt(object e, int m) { return ((ListView.SelectedIndexCollection)e)[m]; }
		/// <summary>
		/// The returned enumerator is untyped, and it is invalidated if the selection changes while
		/// iterating.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSelectedIndexEnumerator(object e) { return ((ListView.SelectedIndexCollection)e).GetEnumerator(); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetListViewItemAt(object e, int m) { return ((ListView.ListViewItemCollection)e)[m]; }
		/// <summary>
		/// Replaces the item at index m with another ListViewItem in the same slot, so the other
		/// items do not shift.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetListViewItemAt(object e, int m, object o) { ((ListView.ListViewItemCollection)e)[m] = (ListViewItem)o; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetListViewItemSelected(object e, bool m) { ((ListViewItem)e).Selected = m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetListViewItemFocused(object e, bool m) { ((ListViewItem)e).Focused = m; }
		/// <summary>
		/// Scrolls the list view only as far as needed to show this item.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void EnsureListViewItemVisible(object e) { ((ListViewItem)e).EnsureVisible(); }
		/// <summary>
		/// Counts all items in the collection, selected or not.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetListViewItemCount(object e) { return ((ListView.ListViewItemCollection)e).Count; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPreferVideoFormatMessage() { return AlnoZa.YouTubeResources.Strings.PreferVideoFormat; }
		/// <summary>
		/// The item whose checkbox changed. Its Checked property already holds the new state.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCheckedItem(object e) { return ((ItemCheckedEventArgs)e).Item; }
		/// <summary>
		/// UseShellExecute decides whether Process.Start goes through the shell, which document
		/// paths and URLs need, or creates the executable directly.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetUseShellExecute(object e, bool m) { ((ProcessStartInfo)e).UseShellExecute = m; }
		/// <summary>
		/// The layout stays suspended until a matching ResumeLayout call. Nested suspends need the
		/// same number of resumes.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SuspendControlLayout(object e) { ((Control)e).SuspendLayout(); }
		/// <summary>
		/// Must be paired with EndInit on the same component. Property changes made in between are
		/// deferred until EndInit.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void BeginComponentInit(object e) { ((ISupportInitialize)e).BeginInit(); }
		/// <summary>
		/// Same body as SuspendControlLayout. It takes any Control, so it also serves containers.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SuspendContainerLayout(object e) { ((Control)e).SuspendLayout(); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetToolStripItems(object e) { return ((ToolStrip)e).Items; }
		/// <summary>
		/// Appends the items in array order. A null array throws ArgumentNullException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddToolStripItems(object e, object m) { ((ToolStripItemCollection)e).AddRange((ToolStripItem[])m); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlName2(object e, object m) { ((Control)e).Name = (string)m; }
		/// <summary>
		/// Sets properties of m from resources keyed as the name o plus a property name, looked up
		/// for the current UI culture.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ApplyControlResources(object e, object m, object o) { ((ComponentResourceManager)e).ApplyResources(m, (string)o); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetToolStripItemName(object e, object m) { ((ToolStripItem)e).Name = (string)m; }
		/// <summary>
		/// Adds a handler without removing earlier ones, so calling this twice with the same
		/// delegate runs it twice per click.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddToolStripItemClickHandler(object e, object m) { ((ToolStripItem)e).Click += (EventHandler)m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetButtonUseVisualStyleBackColor(object e, bool m) { ((ButtonBase)e).UseVisualStyleBackColor = m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddControlClickHandler(object e, object m) { ((Control)e).Click += (EventHandler)m; }
		/// <summary>
		/// Clicking a button with this set gives the owning form the same DialogResult, which
		/// closes a modal dialog.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetButtonDialogResult(object e, DialogResult m) { ((Button)e).DialogResult = m; }
		/// <summary>
		/// The arguments are red, green and blue with alpha 255. Each must lie from 0 to 255,
		/// otherwise ArgumentException is thrown. For example, 0, 102, 204 gives an opaque blue.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color CreateColorFromArgb(int e, int m, int o) { return Color.FromArgb(e, m, o); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetLinkLabelActiveLinkColor(object e, Color m) { ((LinkLabel)e).ActiveLinkColor = m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetLinkLabelLinkColor(object e, Color m) { ((LinkLabel)e).LinkColor = m; }
		/// <summary>
		/// With TabStop false, Tab key navigation skips the label.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetLabelTabStop(object e, bool m) { ((Label)e).TabStop = m; }
		/// <summary>
		/// Handlers receive a LinkLabelLinkClickedEventArgs whose Link is read by GetClickedLink.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddLinkLabelClickedHandler(object e, object m) { ((LinkLabel)e).LinkClicked += (LinkLabelLinkClickedEventHandler)m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color GetTransparentColor() { return Color.Transparent; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlForeColor(object e, Color m) { ((Control)e).ForeColor = m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color GetWhiteColor() { return Color.White; }
		/// <summary>
		/// The returned ControlCollection is live. Adding to it parents a control to e.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetControlChildren(object e) { return ((Control)e).Controls; }
		/// <summary>
		/// Adding a control that already has another parent moves it here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddControlToCollection(object e, object m) { ((Control.ControlCollection)e).Add((Control)m); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetTabPageUseVisualStyleBackColor(object e, bool m) { ((TabPage)e).UseVisualStyleBackColor = m; }
		/// <summary>
		/// If the new Minimum exceeds Maximum, Maximum is raised to match, and the current Value is
		/// kept within the range.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetNumericUpDownMinimum(object e, decimal m) { ((NumericUpDown)e).Minimum = m; }
		/// <summary>
		/// DropDownList stops free text entry, so only listed items can be chosen.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetComboBoxDropDownStyle(object e, ComboBoxStyle m) { ((ComboBox)e).DropDownStyle = m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetListControlFormattingEnabled(object e, bool m) { ((ListControl)e).FormattingEnabled = m; }
		/// <summary>
		/// SelectedIndexChanged also fires when the index is changed in code, not only by the user.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddComboBoxSelectedIndexChangedHandler(object e, object m) { ((ComboBox)e).SelectedIndexChanged += (EventHandler)m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetLinkLabelCompatibleTextRendering(object e, bool m) { ((LinkLabel)e).UseCompatibleTextRendering = m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color GetLightGrayColor() { return Color.LightGray; }
		/// <summary>
		/// Setting CheckState can raise CheckedChanged when the Checked value flips as a result.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCheckBoxCheckState(object e, CheckState m) { ((CheckBox)e).CheckState = m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddCheckBoxCheckedChangedHandler(object e, object m) { ((CheckBox)e).CheckedChanged += (EventHandler)m; }
		/// <summary>
		/// Enables a checkbox beside each item. Checking one raises ItemChecked, whose item
		/// GetCheckedItem reads.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetListViewCheckBoxes(object e, bool m) { ((ListView)e).CheckBoxes = m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetListViewColumns(object e) { return ((ListView)e).Columns; }
		/// <summary>
		/// Adds the columns in array order after any existing ones.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddColumnHeaders(object e, object m) { ((ListView.ColumnHeaderCollection)e).AddRange((ColumnHeader[])m); }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetListViewHeaderStyle(object e, ColumnHeaderStyle m) { ((ListView)e).HeaderStyle = m; }
		/// <summary>
		/// Returns null when no resource has that name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetResourceObject(object e, object m) { return ((ResourceManager)e).GetObject((string)m); }
		/// <summary>
		/// Appends the items in array order. Items already in another list view throw
		/// ArgumentException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddListViewItems(object e, object m) { ((ListView.ListViewItemCollection)e).AddRange((ListViewItem[])m); }
		/// <summary>
		/// With Scrollable false, items beyond the visible area cannot be reached by scrolling.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetListViewScrollable(object e, bool m) { ((ListView)e).Scrollable = m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetListViewCompatibleStateImageBehavior(object e, bool m) { ((ListView)e).UseCompatibleStateImageBehavior = m; }
		/// <summary>
		/// Selects among the list view layouts, such as Details, which is needed for the column
		/// headers to show.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetListViewView(object e, View m) { ((ListView)e).View = m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color GetControlTextColor() { return SystemColors.ControlText; }
		/// <summary>
		/// TextChanged fires for code-driven changes as well as typing.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddControlTextChangedHandler(object e, object m) { ((Control)e).TextChanged += (EventHandler)m; }
		/// <summary>
		/// Assigning a menu shows it when the control is right-clicked. Assigning null removes it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlContextMenuStrip(object e, object m) { ((Control)e).ContextMenuStrip = (ContextMenuStrip)m; }
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetHandCursor() { return Cursors.Hand; }
		/// <summary>
		/// The cursor applies only while the pointer is over this control.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlCursor(object e, object m) { ((Control)e).Cursor = (Cursor)m; }
	}
}
