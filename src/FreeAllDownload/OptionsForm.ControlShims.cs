  /*
   * Provides thin static helpers that let the options form reach WinForms controls, strings,
   * delegates and resource text through untyped object parameters. Most helpers cast their
   * arguments to one concrete type and forward to a single framework member. A wrong argument type
   * fails at the cast with InvalidCastException, and a null value fails with
   * NullReferenceException once a member is called on it. The label and option getters take no
   * arguments and return values from CommonData or Strings. The helpers keep no state of their
   * own, so any needed order comes from the wrapped APIs, such as BeginUpdate before EndUpdate or
   * MoveNext before Current.
   */
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Reflection;
  using System.Resources;
  using System.Windows.Forms;
  using AlnoZa.DialogForms;
  using AlnoZa.Resources;
  using AlnoZa.YouTubeResources;

  namespace FreeAllDownload
  {
    public partial class OptionsForm : OptionsFormBase
    {
      /// <summary>
      /// Adds m's invocation list after e's. If either side is null the other comes back unchanged,
      /// so starting from a null handler field works.
      /// </summary>
      internal static object CombineHandlers(object e, object m)
      {
        return Delegate.Combine((Delegate)e, (Delegate)m);
      }
      internal static bool AlwaysTrue()
      {
        return true;
      }
      internal static bool AlwaysFalse()
      {
        return false;
      }
      /// <summary>
      /// Removes the last occurrence of m's invocation list from e. The result is null once nothing
      /// is left, and e comes back unchanged when m is not found.
      /// </summary>
      internal static object RemoveHandler(object e, object m)
      {
        return Delegate.Remove((Delegate)e, (Delegate)m);
      }
      internal static void InvokeShellActions()
      {
        AppStartup.StartupInitializer.Initialize();
      }
      /// <summary>
      /// Empties any collection of string pairs, such as a Dictionary&lt;string, string&gt;, in
      /// place, so every existing reference to it sees the cleared state.
      /// </summary>
      internal static void ClearDictionary(object e)
      {
        ((ICollection<KeyValuePair<string, string>>)e).Clear();
      }
      internal static object GetComboItems(object e)
      {
        return ((ComboBox)e).Items;
      }
      internal static void ClearComboItems(object e)
      {
        ((ComboBox.ObjectCollection)e).Clear();
      }
      /// <summary>
      /// Returns the zero-based position where m was appended, for example 2 when the list already
      /// held two items.
      /// </summary>
      internal static int AddComboItem(object e, object m)
      {
        return ((ComboBox.ObjectCollection)e).Add(m);
      }
      /// <summary>
      /// An index of -1 clears the selection. Any index outside -1 to Count - 1 throws
      /// ArgumentOutOfRangeException.
      /// </summary>
      internal static void SetSelectedIndex(object e, int m)
      {
        ((ListControl)e).SelectedIndex = m;
      }
      internal static int GetSelectedIndex(object e)
      {
        return ((ListControl)e).SelectedIndex;
      }
      internal static object AutoCheckUpdatesLabel()
      {
        return CommonData.CheckForUpdatesAutomatically;
      }
      internal static object MonthlyUpdateLabel()
      {
        return CommonData.CheckForUpdatesOnceAMonth;
      }
      internal static int GetComboItemCount(object e)
      {
        return ((ComboBox.ObjectCollection)e).Count;
      }
      internal static void SetControlEnabled(object e, bool m)
      {
        ((Control)e).Enabled = m;
      }
      internal static object NoProxyOption()
      {
        return CommonData.NoProxy;
      }
      internal static object SystemProxyOption()
      {
        return CommonData.SystemProxy;
      }
      internal static object ManualProxyOption()
      {
        return CommonData.ManualProxy;
      }
      internal static object DailyLabel()
      {
        return Strings.Daily;
      }
      internal static object WeeklyLabel()
      {
        return Strings.Weekly;
      }
      internal static object MonthlyLabel()
      {
        return Strings.Monthly;
      }
      /// <summary>
      /// Returns the object that was passed to RunWorkerAsync, read on the background thread.
      /// </summary>
      internal static object GetWorkArgument(object e)
      {
        return ((DoWorkEventArgs)e).Argument;
      }
      /// <summary>
      /// The value stored here is what the RunWorkerCompleted handler later reads as Result.
      /// </summary>
      internal static void SetWorkResult(object e, object m)
      {
        ((DoWorkEventArgs)e).Result = m;
      }
      /// <summary>
      /// Null elements in the array count as empty text, so { "a", null, "b" } gives "ab".
      /// </summary>
      internal static object ConcatStringArray(object e)
      {
        return string.Concat((object[])e);
      }
      /// <summary>
      /// A null string is treated as empty here as well, so ("x", null) gives "x".
      /// </summary>
      internal static object ConcatTwoStrings(object e, object m)
      {
        return string.Concat((string)e, (string)m);
      }
      /// <summary>
      /// True when the caller is not on the thread that created the control. The caller should then
      /// marshal the call through InvokeOnControl instead of touching the control directly.
      /// </summary>
      internal static bool IsInvokeRequired(object e)
      {
        return ((Control)e).InvokeRequired;
      }
      /// <summary>
      /// Runs delegate m on the control's UI thread with the argument array o. It blocks the caller
      /// until the delegate returns, and then returns the delegate's result.
      /// </summary>
      internal static object InvokeOnControl(object e, object m, object o)
      {
        return ((Control)e).Invoke((Delegate)m, (object[])o);
      }
      internal static object ConcatObjects(object e, object m)
      {
        return string.Concat(e, m);
      }
      /// <summary>
      /// Forwards both arguments unchanged to DownloadHelpers.ShowActivationResult.
      /// </summary>
      internal static void ApplyFormBinding(object e, object m)
      {
        VideoDownloader.DownloadHelpers.ShowActivationResult(e, m);
      }
      /// <summary>
      /// Every int fits in a decimal exactly, so this conversion never loses precision.
      /// </summary>
      internal static decimal IntToDecimal(int e)
      {
        return (Decimal)e;
      }
      /// <summary>
      /// Maximum should be raised before Value is set, because a Value above the current Maximum
      /// throws ArgumentOutOfRangeException.
      /// </summary>
      internal static void SetNumericMaximum(object e, decimal m)
      {
        ((NumericUpDown)e).Maximum = m;
      }
      /// <summary>
      /// Throws ArgumentOutOfRangeException when m lies outside the control's Minimum to Maximum
      /// range.
      /// </summary>
      internal static void SetNumericValue(object e, decimal m)
      {
        ((NumericUpDown)e).Value = m;
      }
      internal static object LoadResourceImage(object e)
      {
        return VideoDownloader.DownloadHelpers.LoadYouTubeResourceImage(e);
      }
      internal static object GetListViewItems(object e)
      {
        return ((ListView)e).Items;
      }
      internal static void ClearListViewItems(object e)
      {
        ((ListView.ListViewItemCollection)e).Clear();
      }
      internal static void AddGotFocusHandler(object e, object m)
      {
        ((Control)e).GotFocus += (EventHandler)m;
      }
      internal static void AddLostFocusHandler(object e, object m)
      {
        ((Control)e).LostFocus += (EventHandler)m;
      }
      internal static object GetNumberingColumnText()
      {
        return Strings.numberingListViewItem;
      }
      /// <summary>
      /// Name is the key that the item collection's string indexer and Find look up.
      /// </summary>
      internal static void SetListViewItemName(object e, object m)
      {
        ((ListViewItem)e).Name = (string)m;
      }
      internal static object GetOriginalTitleColumnText()
      {
        return Strings.origYouTubeTitleListViewItem;
      }
      internal static object GetAuthorColumnText()
      {
        return Strings.authorListViewItem;
      }
      internal static object GetResolutionColumnText()
      {
        return Strings.resolutionStandardListViewItem;
      }
      internal static object GetDownloadDateColumnText()
      {
        return Strings.downloadDateListViewItem;
      }
      internal static object GetUploadDateColumnText()
      {
        return Strings.uploadDateListViewItem;
      }
      internal static void SetListViewItemTag(object e, object m)
      {
        ((ListViewItem)e).Tag = m;
      }
      internal static Point GetControlLocation(object e)
      {
        return ((Control)e).Location;
      }
      internal static void SetControlLocation(object e, Point m)
      {
        ((Control)e).Location = m;
      }
      internal static int GetControlLeft(object e)
      {
        return ((Control)e).Left;
      }
      internal static int GetControlTop(object e)
      {
        return ((Control)e).Top;
      }
      internal static int GetControlHeight(object e)
      {
        return ((Control)e).Height;
      }
      internal static int GetControlWidth(object e)
      {
        return ((Control)e).Width;
      }
      internal static object GetUseCookiesTooltipText()
      {
        return Strings.UseCookiesTooltip;
      }
      /// <summary>
      /// Binds text o to control m on tooltip component e. Null or empty text removes the tooltip.
      /// </summary>
      internal static void SetControlTooltip(object e, object m, object o)
      {
        ((ToolTip)e).SetToolTip((Control)m, (string)o);
      }
      internal static void SetControlBackColor(object e, Color m)
      {
        ((Control)e).BackColor = m;
      }
      internal static void SetControlLeft(object e, int m)
      {
        ((Control)e).Left = m;
      }
      internal static void SetControlWidth(object e, int m)
      {
        ((Control)e).Width = m;
      }
      /// <summary>
      /// Null parts become empty, so ("a", null, "b", "c") gives "abc".
      /// </summary>
      internal static object ConcatFourStrings(object e, object m, object o, object x)
      {
        return string.Concat((string)e, (string)m, (string)o, (string)x);
      }
      /// <summary>
      /// Must return true before GetEnumeratorCurrent is read. A false result means the sequence is
      /// exhausted.
      /// </summary>
      internal static bool MoveNextItem(object e)
      {
        return ((IEnumerator)e).MoveNext();
      }
      internal static void DisposeResource(object e)
      {
        ((IDisposable)e).Dispose();
      }
      internal static void AddComboItems(object e, object m)
      {
        ((ComboBox.ObjectCollection)e).AddRange((object[])m);
      }
      /// <summary>
      /// Returns -1 when m is not among the items.
      /// </summary>
      internal static int FindComboItemIndex(object e, object m)
      {
        return ((ComboBox.ObjectCollection)e).IndexOf(m);
      }
      /// <summary>
      /// e is the format string with placeholders {0} and {1}. A null format throws
      /// ArgumentNullException, and a placeholder index above 1 throws FormatException.
      /// </summary>
      internal static object FormatText3(object e, object m, object o)
      {
        return (object)string.Format((string)e, m, o);
      }
      internal static object GetBestQualityOption()
      {
        return CommonData.BestQuality;
      }
      internal static object GetStandardQualityOption()
      {
        return CommonData.Standard;
      }
      internal static object GetAdvancedOption()
      {
        return CommonData.Advanced;
      }
      /// <summary>
      /// Turns a runtime type handle into the matching Type, the same result that typeof gives.
      /// </summary>
      internal static Type ResolveType(RuntimeTypeHandle e)
      {
        return Type.GetTypeFromHandle(e);
      }
      /// <summary>
      /// Lowercases by the current culture's rules, so the output can differ between machines with
      /// different culture settings.
      /// </summary>
      internal static object ToLowerText(object e)
      {
        return (object)((string)e).ToLower();
      }
      /// <summary>
      /// Throws NullReferenceException when e is null, unlike AreStringsEqual, which tolerates
      /// nulls. The comparison is ordinal and case-sensitive.
      /// </summary>
      internal static bool IsStringEqual(object e, object m)
      {
        return ((string)e).Equals((string)m);
      }
      /// <summary>
      /// Returns null when the resource manager has no entry named m. Lookup uses the current UI
      /// culture.
      /// </summary>
      internal static object GetResourceString(object e, object m)
      {
        return ((ResourceManager)e).GetString((string)m);
      }
      internal static bool IsEmptyString(object e)
      {
        return string.IsNullOrEmpty((string)e);
      }
      internal static object GetControlText(object e)
      {
        return ((Control)e).Text;
      }
      internal static void SetControlText(object e, object m)
      {
        ((Control)e).Text = (string)m;
      }
      /// <summary>
      /// The match is culture-sensitive, and an empty m always returns true.
      /// </summary>
      internal static bool StartsWithText(object e, object m)
      {
        return ((string)e).StartsWith((string)m);
      }
      /// <summary>
      /// ItemChecked also fires when Checked is set in code. Detaching the handler here and
      /// reattaching it with AddItemCheckedHandler keeps bulk SetListViewItemChecked calls from
      /// running it.
      /// </summary>
      internal static void RemoveItemCheckedHandler(object e, object m)
      {
        ((ListView)e).ItemChecked -= (ItemCheckedEventHandler)m;
      }
      internal static object GetListViewItemEnumerator(object e)
      {
        return ((ListView.ListViewItemCollection)e).GetEnumerator();
      }
      internal static object GetEnumeratorCurrent(object e)
      {
        return ((IEnumerator)e).Current;
      }
      internal static object GetListViewItemTag(object e)
      {
        return ((ListViewItem)e).Tag;
      }
      internal static object ConcatThreeObjects(object e, object m, object o)
      {
        return string.Concat(e, m, o);
      }
      internal static bool IsListViewItemChecked(object e)
      {
        return ((ListViewItem)e).Checked;
      }
      internal static void SetListViewItemChecked(object e, bool m)
      {
        ((ListViewItem)e).Checked = m;
      }
      internal static void AddItemCheckedHandler(object e, object m)
      {
        ((ListView)e).ItemChecked += (ItemCheckedEventHandler)m;
      }
      /// <summary>
      /// Suspends repainting until EndListViewUpdate is called on the same list. Every begin needs
      /// a matching end, or the list stops redrawing.
      /// </summary>
      internal static void BeginListViewUpdate(object e)
      {
        ((ListView)e).BeginUpdate();
      }
      internal static object ToCharArrayValue(object e)
      {
        return (object)((string)e).ToCharArray();
      }
      /// <summary>
      /// With StringSplitOptions.RemoveEmptyEntries, splitting "a,,b" on ',' gives { "a", "b" }.
      /// With None it gives { "a", "", "b" }.
      /// </summary>
      internal static object SplitText(object e, object m, StringSplitOptions o)
      {
        return (object)((string)e).Split((char[])m, o);
      }
      /// <summary>
      /// Parses by the current culture. Non-numeric text throws FormatException, and "2147483648"
      /// throws OverflowException.
      /// </summary>
      internal static int ParseInt(object e)
      {
        return int.Parse((string)e);
      }
      internal static void SetListViewItemText(object e, object m)
      {
        ((ListViewItem)e).Text = (string)m;
      }
      /// <summary>
      /// The copy belongs to no ListView, so it can be passed to AddListViewItem. Adding an item
      /// that is already in a list throws ArgumentException.
      /// </summary>
      internal static object CloneListViewItem(object e)
      {
        return ((ListViewItem)e).Clone();
      }
      internal static object AddListViewItem(object e, object m)
      {
        return ((ListView.ListViewItemCollection)e).Add((ListViewItem)m);
      }
      internal static void EndListViewUpdate(object e)
      {
        ((ListView)e).EndUpdate();
      }
      internal static void SetCheckBoxChecked(object e, bool m)
      {
        ((CheckBox)e).Checked = m;
      }
      internal static bool IsCheckBoxChecked(object e)
      {
        return ((CheckBox)e).Checked;
      }
      internal static void SetControlVisible(object e, bool m)
      {
        ((Control)e).Visible = m;
      }
      internal static void SetControlTop(object e, int m)
      {
        ((Control)e).Top = m;
      }
      internal static object GetExceptionMessage(object e)
      {
        return ((Exception)e).Message;
      }
      internal static object GetTabPages(object e)
      {
        return ((TabControl)e).TabPages;
      }
      internal static bool ContainsTabPage(object e, object m)
      {
        return ((TabControl.TabPageCollection)e).Contains((TabPage)m);
      }
      internal static void RemoveTabPage(object e, object m)
      {
        ((TabControl.TabPageCollection)e).Remove((TabPage)m);
      }
      internal static void SetPictureBoxSizeMode(object e, PictureBoxSizeMode m)
      {
        ((PictureBox)e).SizeMode = m;
      }
      internal static object ConcatThreeStrings(object e, object m, object o)
      {
        return string.Concat((string)e, (string)m, (string)o);
      }
      /// <summary>
      /// Returns null when the assembly has no embedded resource with the exact name m.
      /// </summary>
      internal static object GetEmbeddedResourceStream(object e, object m)
      {
        return ((Assembly)e).GetManifestResourceStream((string)m);
      }
      internal static void SetPictureBoxImage(object e, object m)
      {
        ((PictureBox)e).Image = (Image)m;
      }
      internal static object GetAccelerateEncodingText()
      {
        return CommonData.AccelerateVideoEncodingWithFmtString;
      }
      internal static object FormatTextWithArg(object e, object m)
      {
        return (object)string.Format((string)e, m);
      }
      /// <summary>
      /// Replaces every occurrence of m with o. A null o removes the matches, while a null or empty
      /// m throws.
      /// </summary>
      internal static object ReplaceText(object e, object m, object o)
      {
        return (object)((string)e).Replace((string)m, (string)o);
      }
      internal static decimal GetNumericValue(object e)
      {
        return ((NumericUpDown)e).Value;
      }
      /// <summary>
      /// Truncates toward zero, so 2.9 gives 2 and -2.9 gives -2. Values beyond the int range throw
      /// OverflowException.
      /// </summary>
      internal static int DecimalToInt(decimal e)
      {
        return (int)e;
      }
      internal static object GetSelectedComboItem(object e)
      {
        return ((ComboBox)e).SelectedItem;
      }
      /// <summary>
      /// Uses the static string equality, so two nulls compare equal and a single null compares
      /// unequal without throwing.
      /// </summary>
      internal static bool AreStringsEqual(object e, object m)
      {
        return (string)e == (string)m;
      }
      /// <summary>
      /// Right equals Left plus Width, for example 10 + 80 = 90.
      /// </summary>
      internal static int GetControlRight(object e)
      {
        return ((Control)e).Right;
      }
      internal static int MinInt(int e, int m)
      {
        return Math.Min(e, m);
      }
      /// <summary>
      /// The returned Graphics holds a device context. The caller should release it through
      /// DisposeResource after measuring.
      /// </summary>
      internal static object CreateControlGraphics(object e)
      {
        return ((Control)e).CreateGraphics();
      }
      internal static object GetControlFont(object e)
      {
        return ((Control)e).Font;
      }
      /// <summary>
      /// Measures string m in font o on the surface e from CreateControlGraphics. The size is in
      /// pixels and includes some padding beyond the glyphs.
      /// </summary>
      internal static SizeF MeasureTextSize(object e, object m, object o)
      {
        return ((Graphics)e).MeasureString((string)m, (Font)o);
      }
    }
  }
