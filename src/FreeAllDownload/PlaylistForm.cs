/*
 * Playlist window that implements IPlaylist on a LocalizableForm. It exposes six action and tag
 * events declared here, whose add and remove accessors use a lock-free compare-and-swap loop on
 * private delegate fields. WndProc intercepts the Win32 WM_GETMINMAXINFO message so the window's
 * maximized position and size and its drag limits come from Main's settings and the primary screen
 * height instead of the default handling. A resize handler stacks the list control above
 * sizeLabel, and a timer tick handler refocuses that control and calls SetTimerEnabled on
 * updateTimer with true. IsLargePlaylist combines a stored preference with the current item's
 * video count.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.AppFxApi;
using System.ComponentModel;
using AlnoZa.Utils;
using AlnoZa.Presets;
using ItemSorting;

namespace FreeAllDownload
{
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        /// <summary>
        /// Win32 message number sent when Windows asks a window for its maximized size, maximized
        /// position and minimum and maximum tracking sizes; WndProc compares incoming messages
        /// against it.
        /// </summary>
        private const int WM_GETMINMAXINFO = 0x24;

        /// <summary>
        /// Static, so this writer is shared by every PlaylistForm instance rather than held per
        /// window.
        /// </summary>
        private static ILogWriter logWriter;
        private static ILogWriter fallbackLogWriter;
        private DliItem currentItem;
        private DliItemInfo playlistInfo;
        private List<Preset> presets;
        private IList<Preset> presetList;
        private Preset conversionPreset;
        private string outputFolder;
        private ItemComparer sortComparer;
        private PropsProvider propsProvider;
        private object syncRoot;
        private bool isSearching;
        private bool isUpdatingResults;
        private bool isPartialDownload;
        /// <summary>
        /// Static, so one value serves all instances; OnResizeLayout uses it as the list control's
        /// top offset whenever autoWidthEnabled is false.
        /// </summary>
        private static int defaultWidth;
        /// <summary>
        /// Chooses the list control's top in OnResizeLayout: 0 when true, defaultWidth when false.
        /// </summary>
        private bool autoWidthEnabled;
        private object cachedState;
        /// <summary>
        /// Backing delegate for RedownloadActionClick; null until a handler is added and again once
        /// the last one is removed.
        /// </summary>
        private AlnoZa.AppFxApi.VoidStringDelegate redownloadHandler;
        /// <summary>
        /// Backing delegate for PauseActionClick, updated only through that event's
        /// compare-and-swap accessors.
        /// </summary>
        private TaskActionClickDelegate onItemAction;
        /// <summary>
        /// Backing delegate for ResumeActionClick.
        /// </summary>
        private TaskActionClickDelegate onItemIdAction;
        /// <summary>
        /// Backing delegate for CancelActionClick.
        /// </summary>
        private TaskActionClickDelegate onStartAction;
        /// <summary>
        /// Backing delegate for LearnMoreActionClick.
        /// </summary>
        private TaskActionClickDelegate onLearnMoreAction;
        /// <summary>
        /// Backing delegate for TagsButtonClick.
        /// </summary>
        private TagsClickDelegate itemsSelectedHandler;
        private object stateObject;
        private System.Windows.Forms.ToolStripMenuItem presetsMenu;
        private System.Windows.Forms.ToolStripMenuItem presetMenuItem;
        private AlnoZa.AppFxApi.VoidDelegate refreshHandler;
        private TaskActionClickDelegate showAllFormatsClickHandler;
        private System.ComponentModel.IContainer components;
        private AlnoZa.Controls.Dl2View downloadView;
        private System.Windows.Forms.ContextMenuStrip itemContextMenu;
        private System.Windows.Forms.ToolStripMenuItem menuOpenItemFolder;
        private System.Windows.Forms.ToolStripMenuItem menuCopyTitles;
        private System.Windows.Forms.ToolStripMenuItem menuCopyUrl;
        private System.Windows.Forms.ToolStripSeparator itemMenuSeparator1;
        private System.Windows.Forms.ToolStripMenuItem itemMenuAction;
        private System.Windows.Forms.ToolStripMenuItem menuClearList;
        private System.Windows.Forms.ToolStripSeparator itemMenuSeparator2;
        private System.Windows.Forms.ToolStripMenuItem menuCheckAvailable;
        private System.Windows.Forms.ToolStripMenuItem menuCheckAll;
        private System.Windows.Forms.ToolStripMenuItem menuOpenFile;
        private System.Windows.Forms.ToolStripSeparator itemMenuSeparator3;
        private System.Windows.Forms.Timer updateTimer;
        private System.Windows.Forms.ToolStripMenuItem menuDelete;
        private System.Windows.Forms.ToolStripMenuItem sortMenu;
        private System.Windows.Forms.ToolStripMenuItem sortBySizeMenuItem;
        private System.Windows.Forms.ToolStripMenuItem downloadMenuItem;
        private System.Windows.Forms.ToolStripSeparator sortMenuSeparator;
        private System.Windows.Forms.ToolStripMenuItem filterMenuItem;
        private System.Windows.Forms.ToolStripSeparator filterMenuSeparator;
        private System.Windows.Forms.ToolStripMenuItem menuInvertChecks;
        private System.Windows.Forms.ToolStripMenuItem menuUncheckSelected;
        private System.Windows.Forms.ToolStripMenuItem downloadAllMenuItem;
        private System.Windows.Forms.ToolStripMenuItem menuUncheckAll;
        private System.Windows.Forms.ToolStripMenuItem importMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.Button actionButton;
        private System.Windows.Forms.Label sizeLabel;
        private System.Windows.Forms.ToolStripMenuItem helpMenuItem;
        private System.Windows.Forms.ToolStripSeparator tagsSeparator;
        private System.Windows.Forms.SaveFileDialog exportSaveDialog;
        private System.Windows.Forms.CheckBox selectAllCheckBox;
        private System.Windows.Forms.Label statusLabel;
        private AlnoZa.Controls.SearchTextBox searchBox;
        private System.Windows.Forms.ToolStripMenuItem menuExportUrls;
        private System.Windows.Forms.ToolStripSeparator viewMenuSeparator;
        private System.Windows.Forms.ToolStripMenuItem menuCheckSelected;
        private System.Windows.Forms.ToolStripMenuItem menuDownloadFailedAgain;
        private System.Windows.Forms.ToolStripMenuItem tagsMenuItem;
        private System.Windows.Forms.ToolStripSeparator viewMenuSeparator2;
        private AlnoZa.Controls.SkinListView itemListView;
        private ColumnHeader nameColumnHeader;
        private ColumnHeader sizeColumnHeader;
        private ColumnHeader dateColumnHeader;
        private ColumnHeader statusColumnHeader;
        private System.Windows.Forms.ToolStripMenuItem extraMenuItem;
        private System.Windows.Forms.ToolStripSeparator extraMenuSeparator;

        /// <summary>
        /// True only when all four conditions hold in order: a props provider exists, the
        /// SimplifiedPlaylist preference is on, there is a current item, and that item has at least
        /// 100 videos. For example, with the preference on, a VideoCount of 99 gives false and 100
        /// gives true; a null provider or item gives false without reading anything further.
        /// </summary>
        private bool IsLargePlaylist()
        {
            if (propsProvider == null)
            {
                return false;
            }

            // The preference key is the enum member's name as text, so renaming the
            // SimplifiedPlaylist member changes which stored setting is read.
            if (!propsProvider.getBool(Main.PreferenceKeys.SimplifiedPlaylist.ToString()))
            {
                return false;
            }

            if (currentItem == null)
            {
                return false;
            }

            return currentItem.VideoCount >= 100;
        }

        /// <summary>
        /// The add and remove accessors here, and in the five events below, follow the same
        /// lock-free pattern, so handlers can be attached or detached from any thread without a
        /// lock.
        /// </summary>
        public event AlnoZa.AppFxApi.VoidStringDelegate RedownloadActionClick
        {
            add
            {
                // Snapshot of the current handler list; Delegate.Combine builds a new combined
                // delegate from it and never changes the stored one in place.
                AlnoZa.AppFxApi.VoidStringDelegate current = redownloadHandler;
                AlnoZa.AppFxApi.VoidStringDelegate comparand;
                do
                {
                    comparand = current;
                    AlnoZa.AppFxApi.VoidStringDelegate combined = (AlnoZa.AppFxApi.VoidStringDelegate)Delegate.Combine(comparand, value);
                    // CompareExchange stores the combined delegate only if the field still holds
                    // the snapshot. It returns the value it found, so a mismatch means another
                    // thread changed the field first and the loop retries with that newer value.
                    current = Interlocked.CompareExchange(ref redownloadHandler, combined, comparand);
                }
                while (current != comparand);
            }

            remove
            {
                AlnoZa.AppFxApi.VoidStringDelegate current = redownloadHandler;
                AlnoZa.AppFxApi.VoidStringDelegate comparand;
                do
                {
                    comparand = current;
                    // Delegate.Remove returns the list without the last occurrence of value; if
                    // value is absent the list comes back unchanged, and removing the only handler
                    // yields null.
                    AlnoZa.AppFxApi.VoidStringDelegate removed = (AlnoZa.AppFxApi.VoidStringDelegate)Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref redownloadHandler, removed, comparand);
                }
                while (current != comparand);
            }
        }

        /// <summary>
        /// Stores its handlers in onItemAction, using the same retry loop as RedownloadActionClick.
        /// </summary>
        public event TaskActionClickDelegate PauseActionClick
        {
            add
            {
                TaskActionClickDelegate current = onItemAction;
                TaskActionClickDelegate comparand;
                do
                {
                    comparand = current;
                    TaskActionClickDelegate combined = (TaskActionClickDelegate)Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref onItemAction, combined, comparand);
                }
                while (current != comparand);
            }

            remove
            {
                TaskActionClickDelegate current = onItemAction;
                TaskActionClickDelegate comparand;
                do
                {
                    comparand = current;
                    TaskActionClickDelegate removed = (TaskActionClickDelegate)Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref onItemAction, removed, comparand);
                }
                while (current != comparand);
            }
        }

        /// <summary>
        /// Stores its handlers in onItemIdAction.
        /// </summary>
        public event TaskActionClickDelegate ResumeActionClick
        {
            add
            {
                TaskActionClickDelegate current = onItemIdAction;
                TaskActionClickDelegate comparand;
                do
                {
                    comparand = current;
                    TaskActionClickDelegate combined = (TaskActionClickDelegate)Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref onItemIdAction, combined, comparand);
                }
                while (current != comparand);
            }

            remove
            {
                TaskActionClickDelegate current = onItemIdAction;
                TaskActionClickDelegate comparand;
                do
                {
                    comparand = current;
                    TaskActionClickDelegate removed = (TaskActionClickDelegate)Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref onItemIdAction, removed, comparand);
                }
                while (current != comparand);
            }
        }

        /// <summary>
        /// Stores its handlers in onStartAction.
        /// </summary>
        public event TaskActionClickDelegate CancelActionClick
        {
            add
            {
                TaskActionClickDelegate current = onStartAction;
                TaskActionClickDelegate comparand;
                do
                {
                    comparand = current;
                    TaskActionClickDelegate combined = (TaskActionClickDelegate)Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref onStartAction, combined, comparand);
                }
                while (current != comparand);
            }

            remove
            {
                TaskActionClickDelegate current = onStartAction;
                TaskActionClickDelegate comparand;
                do
                {
                    comparand = current;
                    TaskActionClickDelegate removed = (TaskActionClickDelegate)Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref onStartAction, removed, comparand);
                }
                while (current != comparand);
            }
        }

        /// <summary>
        /// Stores its handlers in onLearnMoreAction.
        /// </summary>
        public event TaskActionClickDelegate LearnMoreActionClick
        {
            add
            {
                TaskActionClickDelegate current = onLearnMoreAction;
                TaskActionClickDelegate comparand;
                do
                {
                    comparand = current;
                    TaskActionClickDelegate combined = (TaskActionClickDelegate)Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref onLearnMoreAction, combined, comparand);
                }
                while (current != comparand);
            }

            remove
            {
                TaskActionClickDelegate current = onLearnMoreAction;
                TaskActionClickDelegate comparand;
                do
                {
                    comparand = current;
                    TaskActionClickDelegate removed = (TaskActionClickDelegate)Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref onLearnMoreAction, removed, comparand);
                }
                while (current != comparand);
            }
        }

        /// <summary>
        /// Stores its handlers in itemsSelectedHandler, whose type is TagsClickDelegate rather than
        /// TaskActionClickDelegate.
        /// </summary>
        public event TagsClickDelegate TagsButtonClick
        {
            add
            {
                TagsClickDelegate current = itemsSelectedHandler;
                TagsClickDelegate comparand;
                do
                {
                    comparand = current;
                    TagsClickDelegate combined = (TagsClickDelegate)Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref itemsSelectedHandler, combined, comparand);
                }
                while (current != comparand);
            }

            remove
            {
                TagsClickDelegate current = itemsSelectedHandler;
                TagsClickDelegate comparand;
                do
                {
                    comparand = current;
                    TagsClickDelegate removed = (TagsClickDelegate)Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref itemsSelectedHandler, removed, comparand);
                }
                while (current != comparand);
            }
        }

        /// <summary>
        /// Every message other than WM_GETMINMAXINFO goes on to the base form's handling.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_GETMINMAXINFO)
            {
                // The return after this call skips base.WndProc for this message, so the limits
                // written into the structure are the only ones this form supplies.
                ApplyMaximizedWindowLimits(m.HWnd, m.LParam);
                return;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// lParam points to a MINMAXINFO structure owned by Windows. It is copied into a managed
        /// value, changed, and written back, and nothing changes unless the final StructureToPtr
        /// runs.
        /// </summary>
        private static void ApplyMaximizedWindowLimits(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO info = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            IntPtr monitor = AlnoZa.Utils.WinApiGraphics.MonitorFromWindow(hwnd, 2u);

            // The limits are overwritten only when a monitor handle was found; otherwise the
            // unchanged structure is written back as-is.
            if (monitor != IntPtr.Zero)
            {
                AlnoZa.Utils.WinApiGraphics.MONITORINFO monitorInfo = default(AlnoZa.Utils.WinApiGraphics.MONITORINFO);
                AlnoZa.Utils.WinApiGraphics.GetMonitorInfo(monitor, ref monitorInfo);
                // Maximized placement uses Main.MaximizedModeLeft as the left edge and the top of
                // the screen as the top edge.
                info.ptMaxPosition.X = Main.MaximizedModeLeft;
                info.ptMaxPosition.Y = 0;
                info.ptMaxSize.X = Main.MaximizedModeMaxWidth;
                // The maximized height is the primary screen's height less 36 pixels, taken from
                // the primary screen rather than the monitor found above. For example, a
                // 1080-pixel-high primary screen gives 1044.
                info.ptMaxSize.Y = GetScreenBounds(GetPrimaryScreen()).Height - 36;
                // Minimum and maximum tracking widths are both Main.MaximizedModeMaxWidth, so
                // dragging cannot change the width, while the height stays between 385 and 1280
                // pixels.
                info.ptMaxTrackSize = new POINT(Main.MaximizedModeMaxWidth, 1280);
                info.ptMinTrackSize = new POINT(Main.MaximizedModeMaxWidth, 385);
            }

            // Writes the edited structure back to the caller's memory. The true argument lets the
            // marshaller free any old unmanaged data at that address before copying.
            Marshal.StructureToPtr(info, lParam, true);
        }

        /// <summary>
        /// Runs on each updateTimer tick: focuses the list control, then passes updateTimer and
        /// true to SetTimerEnabled.
        /// </summary>
        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            FocusControl(GetPlaylistControl());
            SetTimerEnabled(updateTimer, true);
        }

        private void OnResizeLayout(object sender, EventArgs e)
        {
            // Layout is skipped entirely while the window is minimized.
            if (GetWindowState(this) == System.Windows.Forms.FormWindowState.Minimized)
            {
                return;
            }

            // The top must be set before the height, because the next line measures the height
            // from the list control's new top.
            SetControlTop(GetPlaylistControl(), autoWidthEnabled ? 0 : defaultWidth);
            // Sizes the list control so its bottom edge meets the top of sizeLabel. For example,
            // with the control's top at 0 and the label's top at 420, the height becomes 420.
            SetControlHeight(GetPlaylistControl(), GetControlTop(sizeLabel) - GetControlTop(GetPlaylistControl()));
            RefreshControl(GetPlaylistControl());
        }
    }
}
