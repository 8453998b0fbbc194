/*
 * Thin static forwarders give the partial PlaylistForm class one-line access to WinForms, string,
 * collection, interop, threading and resource operations through loosely typed parameters. Each
 * helper casts its object argument to the concrete type it needs, makes exactly one framework or
 * library call, and returns that call's result unchanged. They keep no state of their own, so the
 * order of calls matters only where the wrapped API needs it, such as pairing the lock helpers or
 * disposing an enumerator after iterating. A wrong runtime type fails at the cast with an
 * InvalidCastException, before the wrapped member is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
#pragma warning disable 168
#pragma warning disable 219

namespace FreeAllDownload
{
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        /// <summary>
        /// Constant predicate with no side effects; callers can use it where a bool-returning call
        /// is expected.
        /// </summary>
        internal static bool AlwaysTrue()
        {
            return true;
        }
        internal static bool AlwaysFalse()
        {
            return false;
        }
        /// <summary>
        /// Delegate.Combine returns the other operand when one side is null. So combining a null
        /// event field with a handler yields that handler alone, not a new multicast list.
        /// </summary>
        internal static object CombineHandlers(object source, object value)
        {
            return Delegate.Combine((Delegate)source, (Delegate)value);
        }
        /// <summary>
        /// Delegate.Remove drops the last matching occurrence from the invocation list. It returns
        /// null once nothing is left, so a field assigned from this result becomes null after its
        /// only handler is removed.
        /// </summary>
        internal static object RemoveHandler(object source, object value)
        {
            return Delegate.Remove((Delegate)source, (Delegate)value);
        }
        /// <summary>
        /// Forwards straight to the startup initializer. Any ordering it needs relative to form
        /// creation is left to the caller.
        /// </summary>
        internal static void RunStartupTask()
        {
            AppStartup.StartupInitializer.Initialize();
        }
        internal static Type GetObjectType(object target)
        {
            return target.GetType();
        }
        /// <summary>
        /// The cast is to MemberInfo, so any reflected member works here, including Type,
        /// MethodInfo and PropertyInfo. The name comes back boxed as object.
        /// </summary>
        internal static object GetMemberName(object member)
        {
            return ((MemberInfo)member).Name;
        }
        internal static Type ResolveTypeHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }
        internal static int GetControlTop(object control)
        {
            return ((Control)control).Top;
        }
        internal static void SetMaximumSize(object control, Size size)
        {
            ((Control)control).MaximumSize = size;
        }
        /// <summary>
        /// Marshal.PtrToStructure builds a managed copy of the unmanaged memory at the pointer. The
        /// type must have a marshalable layout, and a zero pointer cannot be read.
        /// </summary>
        internal static object ReadStructure(nint pointer, Type type)
        {
            return Marshal.PtrToStructure(pointer, type);
        }
        /// <summary>
        /// nint and IntPtr are the same runtime type, so the cast does nothing and this is a plain
        /// inequality test on two native-sized pointers.
        /// </summary>
        internal static bool PointersDiffer(IntPtr first, nint second)
        {
            return ((IntPtr)first != second);
        }
        internal static object GetPrimaryScreen()
        {
            return Screen.PrimaryScreen;
        }
        internal static Rectangle GetScreenBounds(object screen)
        {
            return ((Screen)screen).Bounds;
        }
        /// <summary>
        /// With deleteOld true, Marshal.StructureToPtr first frees memory owned by fields of the
        /// structure already stored at the pointer. Passing true over memory that never held a
        /// valid structure can free garbage.
        /// </summary>
        internal static void WriteStructure(object structure, nint pointer, bool deleteOld)
        {
            Marshal.StructureToPtr(structure, pointer, deleteOld);
        }
        /// <summary>
        /// Control.Focus returns false when the control cannot take focus, for example while it is
        /// hidden or disabled. Callers should check the result rather than assume focus moved.
        /// </summary>
        internal static bool FocusControl(object control)
        {
            return ((Control)control).Focus();
        }
        /// <summary>
        /// On a WinForms timer, setting Enabled to true starts ticking and false stops it, the same
        /// as Start and Stop.
        /// </summary>
        internal static void SetTimerEnabled(object timer, bool enabled)
        {
            ((System.Windows.Forms.Timer)timer).Enabled = enabled;
        }
        internal static FormWindowState GetWindowState(object form)
        {
            return ((Form)form).WindowState;
        }
        internal static void SetControlTop(object control, int top)
        {
            ((Control)control).Top = top;
        }
        internal static void SetControlHeight(object control, int height)
        {
            ((Control)control).Height = height;
        }
        internal static void RefreshControl(object control)
        {
            ((Control)control).Refresh();
        }
        internal static void SetItemTag(object item, object tag)
        {
            ((ListViewItem)item).Tag = tag;
        }
        /// <summary>
        /// string.IsNullOrEmpty treats null and "" alike, so a null argument returns true here
        /// instead of throwing at the cast.
        /// </summary>
        internal static bool IsTextEmpty(object text)
        {
            return string.IsNullOrEmpty((string)text);
        }
        internal static void SetItemText(object item, object text)
        {
            ((ListViewItem)item).Text = (string)text;
        }
        internal static object GetItemSubItems(object item)
        {
            return ((ListViewItem)item).SubItems;
        }
        internal static TimeSpan ToTimeSpan(double seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }
        /// <summary>
        /// The subitem collection of a new ListViewItem already holds the item's own text at index
        /// 0. A value added here becomes index 1, then 2, and so on, matching the detail columns.
        /// </summary>
        internal static object AddSubItem(object subItems, object text)
        {
            return ((ListViewItem.ListViewSubItemCollection)subItems).Add((string)text);
        }
        internal static void SetItemChecked(object item, bool isChecked)
        {
            ((ListViewItem)item).Checked = isChecked;
        }
        internal static object GetListItems(object listView)
        {
            return ((ListView)listView).Items;
        }
        /// <summary>
        /// ListViewItemCollection.Add returns the item it was given. The same ListViewItem cannot
        /// belong to two lists, so reusing one that is already added throws.
        /// </summary>
        internal static object AddListItem(object items, object item)
        {
            return ((ListView.ListViewItemCollection)items).Add((ListViewItem)item);
        }
        internal static bool IsControlVisible(object control)
        {
            return ((Control)control).Visible;
        }
        /// <summary>
        /// The returned enumerator is meant to be driven with MoveNextItem and
        /// GetEnumeratorCurrent, then released with DisposeEnumerator. DisposeEnumerator casts to
        /// IDisposable, so the enumerator must implement it.
        /// </summary>
        internal static object GetItemEnumerator(object items)
        {
            return ((ListView.ListViewItemCollection)items).GetEnumerator();
        }
        internal static object GetEnumeratorCurrent(object enumerator)
        {
            return ((IEnumerator)enumerator).Current;
        }
        internal static object GetItemTag(object item)
        {
            return ((ListViewItem)item).Tag;
        }
        internal static object GetSubItemAt(object subItems, int index)
        {
            return ((ListViewItem.ListViewSubItemCollection)subItems)[index];
        }
        internal static void SetSubItemText(object subItem, object text)
        {
            ((ListViewItem.ListViewSubItem)subItem).Text = (string)text;
        }
        /// <summary>
        /// string.Format throws when the format is null or names an index above {0}, for example
        /// "{1}" with this single argument.
        /// </summary>
        internal static object FormatText(object format, object arg)
        {
            return string.Format((string)format, arg);
        }
        /// <summary>
        /// string.Concat treats null as empty, so ConcatText(null, "x") returns "x" rather than
        /// failing.
        /// </summary>
        internal static object ConcatText(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }
        /// <summary>
        /// Removing before adding ensures the same ItemChecked handler is not subscribed twice.
        /// This is also a way to stop handlers firing while checkboxes are changed from code.
        /// </summary>
        internal static void RemoveItemCheckedHandler(object listView, object handler)
        {
            ((ListView)listView).ItemChecked -= (ItemCheckedEventHandler)handler;
        }
        internal static void AddItemCheckedHandler(object listView, object handler)
        {
            ((ListView)listView).ItemChecked += (ItemCheckedEventHandler)handler;
        }
        internal static bool MoveNextItem(object enumerator)
        {
            return ((IEnumerator)enumerator).MoveNext();
        }
        internal static void DisposeEnumerator(object disposable)
        {
            ((IDisposable)disposable).Dispose();
        }
        internal static object GetCheckedItem(object args)
        {
            return ((ItemCheckedEventArgs)args).Item;
        }
        internal static bool IsItemChecked(object item)
        {
            return ((ListViewItem)item).Checked;
        }
        internal static int GetCheckIndex(object args)
        {
            return ((ItemCheckEventArgs)args).Index;
        }
        internal static object GetListItemAt(object items, int index)
        {
            return ((ListView.ListViewItemCollection)items)[index];
        }
        /// <summary>
        /// CurrentValue is the state before the pending change. Writing NewValue through
        /// SetNewCheckState overrides what the ListView applies, which lets a caller veto or force
        /// a check.
        /// </summary>
        internal static CheckState GetCurrentCheckState(object args)
        {
            return ((ItemCheckEventArgs)args).CurrentValue;
        }
        internal static void SetNewCheckState(object args, CheckState state)
        {
            ((ItemCheckEventArgs)args).NewValue = state;
        }
        internal static int GetClickedColumn(object args)
        {
            return ((ColumnClickEventArgs)args).Column;
        }
        /// <summary>
        /// ToLower uses the current culture, so results can differ between locales, for example the
        /// Turkish dotted i.
        /// </summary>
        internal static object ToLowerText(object text)
        {
            return ((string)text).ToLower();
        }
        /// <summary>
        /// Contains is ordinal and case-sensitive. Pairing it with ToLowerText on both sides gives
        /// a case-insensitive match, and a null value throws ArgumentNullException.
        /// </summary>
        internal static bool TextContains(object text, object value)
        {
            return ((string)text).Contains((string)value);
        }
        internal static object FormatTextWithArgs(object format, object arg0, object arg1)
        {
            return string.Format((string)format, arg0, arg1);
        }
        internal static void SetCheckBoxState(object checkBox, CheckState state)
        {
            ((CheckBox)checkBox).CheckState = state;
        }
        internal static void SuspendControlLayout(object control)
        {
            ((Control)control).SuspendLayout();
        }
        internal static int GetDliItemCount(object list)
        {
            return ((List<DliItem>)list).Count;
        }
        internal static object GetOfResource()
        {
            return CommonData.Of;
        }
        internal static object GetVideosResource()
        {
            return CommonData.Videos;
        }
        internal static object GetDiscSpaceText()
        {
            return AlnoZa.YouTubeResources.Strings.DiscSpace;
        }
        /// <summary>
        /// The args object must really be an object array, because each element fills its own
        /// placeholder; with {"a", "b"}, "{0} {1}" becomes "a b". Any other type fails at the cast.
        /// </summary>
        internal static object FormatTextArray(object format, object args)
        {
            return string.Format((string)format, (object[])args);
        }
        internal static void SetControlText(object control, object text)
        {
            ((Control)control).Text = (string)text;
        }
        internal static void ResumeControlLayout(object control)
        {
            ((Control)control).ResumeLayout();
        }
        /// <summary>
        /// EnterLock and ExitLock must be called in pairs on the same thread and the same object.
        /// An exit without a matching enter throws SynchronizationLockException, and a missed exit
        /// keeps the lock held.
        /// </summary>
        internal static void EnterLock(object lockObject)
        {
            Monitor.Enter(lockObject);
        }
        internal static object GetControlText(object control)
        {
            return ((Control)control).Text;
        }
        /// <summary>
        /// IndexOf returns -1 when the value is absent and 0 for an empty value. It uses
        /// current-culture comparison, unlike the ordinal TextContains.
        /// </summary>
        internal static int FindTextIndex(object text, object value)
        {
            return ((string)text).IndexOf((string)value);
        }
        internal static void ExitLock(object lockObject)
        {
            Monitor.Exit(lockObject);
        }
        internal static bool IsCheckBoxChecked(object checkBox)
        {
            return ((CheckBox)checkBox).Checked;
        }
        internal static object GetCollectionEnumerator(object collection)
        {
            return ((CollectionBase)collection).GetEnumerator();
        }
        internal static bool IsElementVisible(object control)
        {
            return ((Control)control).Visible;
        }
        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }
        internal static void OpenFileMaximized(object path)
        {
            VideoDownloader.DownloadHelpers.OpenFileMaximized(path);
        }
        internal static object GetUrlProcessingText()
        {
            return AlnoZa.YouTubeResources.Strings.UrlIsProcessing;
        }
        internal static object GetStopProcessPrompt()
        {
            return AlnoZa.YouTubeResources.Strings.StopProcessQuestion;
        }
        /// <summary>
        /// Returns whatever DownloadHelpers.ConfirmYesNo returns for the two arguments, passed
        /// through in the same order.
        /// </summary>
        internal static bool MatchValues(object first, object second)
        {
            return VideoDownloader.DownloadHelpers.ConfirmYesNo(first, second);
        }
        /// <summary>
        /// Passes the item straight to DownloadHelpers.IsItemInProgress and returns its answer
        /// unchanged.
        /// </summary>
        internal static bool CheckHelperState(object item)
        {
            return VideoDownloader.DownloadHelpers.IsItemInProgress(item);
        }
        internal static char GetKeyChar(object args)
        {
            return ((KeyPressEventArgs)args).KeyChar;
        }
        internal static int GetDliCollectionCount(object collection)
        {
            return ((ICollection<DliItem>)collection).Count;
        }
        internal static void SetToolItemEnabled(object item, bool enabled)
        {
            ((ToolStripItem)item).Enabled = enabled;
        }
        internal static bool IsToolItemEnabled(object item)
        {
            return ((ToolStripItem)item).Enabled;
        }
        /// <summary>
        /// Clipboard.SetDataObject needs an STA thread. Calling it from a worker thread throws
        /// ThreadStateException, so it belongs on the UI thread.
        /// </summary>
        internal static void CopyToClipboard(object data)
        {
            Clipboard.SetDataObject(data);
        }
        internal static object ConcatThreeText(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }
        /// <summary>
        /// The owner is cast to IWin32Window so the dialog is modal to that window. The
        /// DialogResult, such as OK or Cancel, is passed back as is.
        /// </summary>
        internal static DialogResult ShowCommonDialog(object dialog, object owner)
        {
            return ((CommonDialog)dialog).ShowDialog((IWin32Window)owner);
        }
        /// <summary>
        /// AppendFormat returns the same builder instance, so calls can be chained on the returned
        /// object.
        /// </summary>
        internal static object AppendFormatText(object builder, object format, object arg)
        {
            return ((StringBuilder)builder).AppendFormat((string)format, arg);
        }
        internal static object GetSelectedFileName(object dialog)
        {
            return ((FileDialog)dialog).FileName;
        }
        internal static void WriteText(object writer, object text)
        {
            ((TextWriter)writer).Write((string)text);
        }
        /// <summary>
        /// Closing the writer also releases the stream or file beneath it, so no later WriteText
        /// call may use that writer.
        /// </summary>
        internal static void CloseWriter(object writer)
        {
            ((TextWriter)writer).Close();
        }
        /// <summary>
        /// Setting Length to 0 empties the builder but keeps its buffer. A Capacity below the
        /// current Length throws ArgumentOutOfRangeException, so shrink Length before Capacity.
        /// </summary>
        internal static void SetBuilderLength(object builder, int length)
        {
            ((StringBuilder)builder).Length = length;
        }
        internal static void SetBuilderCapacity(object builder, int capacity)
        {
            ((StringBuilder)builder).Capacity = capacity;
        }
        /// <summary>
        /// FocusedItem is null when no item has focus, and passing that null to GetItemIndex fails.
        /// </summary>
        internal static object GetFocusedItem(object listView)
        {
            return ((ListView)listView).FocusedItem;
        }
        internal static int GetItemIndex(object item)
        {
            return ((ListViewItem)item).Index;
        }
        /// <summary>
        /// RemoveAt shifts every later item down by one. Removing indices 2 and 3 in ascending
        /// order actually removes the original items 2 and 4, so loops should go from high to low.
        /// </summary>
        internal static void RemoveListItemAt(object items, int index)
        {
            ((ListView.ListViewItemCollection)items).RemoveAt(index);
        }
        internal static void ClearListItems(object items)
        {
            ((ListView.ListViewItemCollection)items).Clear();
        }
        internal static bool DirectoryExists(object path)
        {
            return Directory.Exists((string)path);
        }
        internal static void SetFormDialogResult(object form, DialogResult result)
        {
            ((Form)form).DialogResult = result;
        }
        internal static void SetControlVisible(object control, bool visible)
        {
            ((Control)control).Visible = visible;
        }
        /// <summary>
        /// Clears the list in place, so every holder of the same List sees it empty.
        /// </summary>
        internal static void ClearPresets(object presets)
        {
            ((List<Preset>)presets).Clear();
        }
        internal static void SetToolItemVisible(object item, bool visible)
        {
            ((ToolStripItem)item).Visible = visible;
        }
        internal static void SetControlEnabled(object control, bool enabled)
        {
            ((Control)control).Enabled = enabled;
        }
        internal static int GetStreamDefCount(object streams)
        {
            return ((List<VssHelpers.StreamDef>)streams).Count;
        }
        /// <summary>
        /// The location is in screen coordinates, not relative to any control.
        /// </summary>
        internal static void ShowDropDown(object dropDown, Point location)
        {
            ((ToolStripDropDown)dropDown).Show(location);
        }
        internal static object GetToolStripItems(object toolStrip)
        {
            return ((ToolStrip)toolStrip).Items;
        }
        /// <summary>
        /// ToolStripItemCollection.Clear detaches the items without disposing them.
        /// </summary>
        internal static void ClearToolStripItems(object items)
        {
            ((ToolStripItemCollection)items).Clear();
        }
        internal static void SetControlTag(object control, object tag)
        {
            ((Control)control).Tag = tag;
        }
        internal static void AddItemClickHandler(object item, object handler)
        {
            ((ToolStripItem)item).Click += (EventHandler)handler;
        }
        internal static void SetToolItemTag(object item, object tag)
        {
            ((ToolStripItem)item).Tag = tag;
        }
        internal static void SetMenuItemChecked(object menuItem, bool isChecked)
        {
            ((ToolStripMenuItem)menuItem).Checked = isChecked;
        }
        /// <summary>
        /// Returns the index at which the item was added, not the item itself.
        /// </summary>
        internal static int AddToolStripItem(object items, object item)
        {
            return ((ToolStripItemCollection)items).Add((ToolStripItem)item);
        }
        internal static object GetDefaultFormatText()
        {
            return AlnoZa.YouTubeResources.Strings.SetDefaultFormat;
        }
        internal static void AddDropDownItemClickHandler(object item, object handler)
        {
            ((ToolStripDropDownItem)item).DropDownItemClicked += (ToolStripItemClickedEventHandler)handler;
        }
        internal static void AddDropDownOpeningHandler(object item, object handler)
        {
            ((ToolStripDropDownItem)item).DropDownOpening += (EventHandler)handler;
        }
        /// <summary>
        /// ResourceManager.GetString resolves the name for the current UI culture, with fallback
        /// through parent cultures. An unknown name yields null instead of throwing.
        /// </summary>
        internal static object GetResourceString(object resourceManager, object name)
        {
            return ((ResourceManager)resourceManager).GetString((string)name);
        }
        internal static object GetDropDownItems(object item)
        {
            return ((ToolStripDropDownItem)item).DropDownItems;
        }
    }
}
