/*
 * Keeps a locked list of download items and paints them as fixed-height rows, working out each
 * row's layout afresh on every paint and every mouse test instead of caching it. The item
 * collection notifies the view on add, insert, remove and reset, so focus, anchor, selection and
 * scroll position follow the items. Changes made from other threads are marshalled to the UI
 * thread before anything is redrawn. The selection set is guarded by the same lock as the list.
 * Mouse and keyboard input change selection, focus and scrolling locally and report every user
 * action through one event. A timer repaints visible rows, because item progress changes without
 * notice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.Controls
{
    /// <summary>
    /// The download list: an owner-drawn list of <see cref="DliItem"/> rows. Each row shows the
    /// thumbnail, title, status with a progress bar, format and size of its item, and link buttons
    /// for the row actions (start, pause, stop, remove, play, output folder, format, learn more,
    /// cancel opening). Whatever the user does on a row is reported through <see cref="RowAction"/>;
    /// the view itself never changes an item except its title after an in-place edit.
    /// </summary>
    public class Dl2View : UserControl
    {
        /// <summary>
        /// Parent notifications the view reacts to; NotifyParentEvent acts only on Activated.
        /// </summary>
        public enum ParentEvent
        {
            Activated
        }

        /// <summary>
        /// Payload of RowAction: the action, the row's item (null for selection changes that cover
        /// no single row) and an optional parameter, which for TitleChanged is the new title text.
        /// </summary>
        public class RowActionEventArgs : EventArgs
        {
            public RowActionEventArgs(ListItemActionType actionType, DliItem item, object param = null)
            {
                ActionType = actionType;
                Item = item;
                Param = param;
            }

            public ListItemActionType ActionType { get; private set; }
            public DliItem Item { get; private set; }
            /// <summary>For CheckClicked: the check state the user asked for (bool).</summary>
            public object Param { get; private set; }
        }

        /// <summary>
        /// The rows of the view. Safe to read from any thread; enumeration walks a copy, so the
        /// list may change while it is enumerated.
        /// </summary>
        public class DliItemCollection : IEnumerable<DliItem>
        {
            /// <summary>
            /// The backing list. Through SyncRoot it is also the lock for the view's selection set,
            /// so list membership and selection are read and changed under one lock.
            /// </summary>
            private readonly List<DliItem> items = new List<DliItem>();
            private readonly Dl2View owner;

            internal DliItemCollection(Dl2View owner)
            {
                this.owner = owner;
            }

            internal object SyncRoot
            {
                get { return items; }
            }

            public int Count
            {
                get { lock (items) return items.Count; }
            }

            public DliItem this[int index]
            {
                get { lock (items) return items[index]; }
            }

            public void Add(DliItem item)
            {
                // The lock is released before attaching and notifying, so the view's handlers
                // never run while holding it; Insert, Remove and Reset follow the same order.
                lock (items) items.Add(item);
                Attach(item);
                owner.OnItemCountChanged();
            }

            /// <summary>Puts the item at the top of the list.</summary>
            public void Insert(DliItem item)
            {
                // Inserting at 0 shifts every existing row down one, and OnItemInserted moves the
                // focus and anchor indices to follow.
                lock (items) items.Insert(0, item);
                Attach(item);
                owner.OnItemInserted(0);
            }

            /// <summary>
            /// Removes the item. With <paramref name="silent"/> the view is not redrawn (the caller
            /// removes several items and refreshes once).
            /// </summary>
            public bool Remove(DliItem item, bool silent)
            {
                int index;
                // The index is taken under the same lock as the removal, so the view is told the
                // position the item actually had.
                lock (items)
                {
                    index = items.IndexOf(item);
                    if (index < 0)
                        return false;
                    items.RemoveAt(index);
                }
                Detach(item);
                owner.OnItemRemoved(item, index, silent);
                return true;
            }

            public void Clear()
            {
                Reset(null);
            }

            public bool Contains(DliItem item)
            {
                // A null item is always reported as absent.
                lock (items) return item != null && items.Contains(item);
            }

            public int IndexOf(DliItem item)
            {
                lock (items) return items.IndexOf(item);
            }

            internal void Reset(IEnumerable<DliItem> newItems)
            {
                List<DliItem> old;
                lock (items)
                {
                    // The old contents are copied under the lock, and events are detached and
                    // attached outside it. An item present both before and after is detached and
                    // then attached again, and ends with exactly one subscription.
                    old = new List<DliItem>(items);
                    items.Clear();
                    if (newItems != null)
                        items.AddRange(newItems);
                }
                foreach (DliItem item in old)
                    Detach(item);
                foreach (DliItem item in Snapshot())
                    Attach(item);
                owner.OnItemsReset();
            }

            // DliItem.EditTitle asks the list showing the item to open its title editor.
            private void Attach(DliItem item)
            {
                if (item != null)
                {
                    // Removing before adding makes Attach idempotent: an item added twice, or kept
                    // across a Reset, holds one subscription, so one request opens the editor
                    // once.
                    item.EditTitleRequested -= owner.OnEditTitleRequested;
                    item.EditTitleRequested += owner.OnEditTitleRequested;
                }
            }

            private void Detach(DliItem item)
            {
                if (item != null)
                    item.EditTitleRequested -= owner.OnEditTitleRequested;
            }

            internal List<DliItem> Snapshot()
            {
                // Enumeration, painting and hit tests all work on such a copy, so an Add or Remove
                // from another thread cannot break an iteration in progress.
                lock (items) return new List<DliItem>(items);
            }

            public IEnumerator<DliItem> GetEnumerator()
            {
                return Snapshot().GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// A link button of one row: its action, its caption and its hit-test rectangle in client
        /// coordinates.
        /// </summary>
        private sealed class RowButton
        {
            public ListItemActionType Action;
            public string Text;
            public Rectangle Bounds;
        }

        /// <summary>
        /// Geometry and texts of one row for the current scroll position, built fresh by LayoutRow
        /// for each paint or hit test.
        /// </summary>
        private sealed class RowLayout
        {
            public Rectangle Bounds, Check, Thumb, Title, Progress, Status, Info;
            public bool ShowProgress;
            public string StatusText, InfoText;
            public readonly List<RowButton> Buttons = new List<RowButton>();
        }

        /// <summary>
        /// Padding around each row's content; RowHeight adds it above and below the three text
        /// lines.
        /// </summary>
        private const int RowMargin = 6;
        /// <summary>
        /// Width in pixels of the in-row progress bar, which is drawn left of the status text.
        /// </summary>
        private const int ProgressWidth = 120;

        private readonly DliItemCollection items;
        /// <summary>
        /// Items currently selected; read and written only under items.SyncRoot.
        /// </summary>
        private readonly HashSet<DliItem> selected = new HashSet<DliItem>();
        private readonly VScrollBar scrollBar;
        private readonly TextBox editBox;
        /// <summary>
        /// Started when the window handle is created and stopped on dispose.
        /// </summary>
        private readonly Timer repaintTimer;
        private Font titleFont, linkFont;
        private ILogWriter log;
        /// <summary>
        /// Index of the first painted row, kept between 0 and MaxTopIndex.
        /// </summary>
        private int topIndex;
        /// <summary>
        /// Row with keyboard focus, or -1 for none. After removals it can exceed the count, which
        /// FocusedIndex clamps.
        /// </summary>
        private int focusedIndex = -1;
        /// <summary>
        /// Start row for Shift range selection; -1 when there is no range to extend.
        /// </summary>
        private int anchorIndex = -1;
        private bool showItems = true;
        private bool checksEnabled = true;
        private bool blind;
        /// <summary>
        /// Item whose title is hidden under the open edit box; null when no edit is open.
        /// </summary>
        private DliItem editedItem;
        private DliItem hoverItem, pressedItem;
        /// <summary>
        /// The pressed pair is set on mouse down over a button and consumed on mouse up. The hover
        /// pair drives the hand cursor and the underline.
        /// </summary>
        private ListItemActionType? hoverAction, pressedAction;

        public event EventHandler<RowActionEventArgs> RowAction;

        public Dl2View()
        {
            // Selectable lets the control take focus and keys; double buffering with user painting
            // avoids flicker when the timer repaints.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
                | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            items = new DliItemCollection(this);
            RefreshUpdateOnItemCountChanged = true;
            DisplayProgressInStatus = true;

            scrollBar = new VScrollBar { Dock = DockStyle.Right, Visible = false, Minimum = 0, SmallChange = 1 };
            // Scroll bar moves go through SetTopIndex, so clamping and closing the editor apply to
            // them too.
            scrollBar.Scroll += (s, e) => SetTopIndex(e.NewValue);
            Controls.Add(scrollBar);

            editBox = new TextBox { Visible = false, BorderStyle = BorderStyle.FixedSingle };
            editBox.KeyDown += OnEditBoxKeyDown;
            // Losing focus commits the edit, the same as Enter.
            editBox.LostFocus += (s, e) => EndEdit(true);
            Controls.Add(editBox);

            repaintTimer = new Timer { Interval = 300 };
            repaintTimer.Tick += (s, e) =>
            {
                // Items change their progress and state from the engine without telling the view,
                // so visible rows are redrawn a few times a second.
                if (Visible && showItems && items.Count > 0)
                    Invalidate();
            };
            // The bold title font and the underlined link font are derived from Font and rebuilt
            // whenever it or the culture changes.
            CreateFonts();
        }

        #region properties

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DliItemCollection Items
        {
            get { return items; }
        }

        /// <summary>The selected items in list order (a copy).</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList<DliItem> SelectedItems
        {
            get
            {
                List<DliItem> result = new List<DliItem>();
                // The lock keeps the selection set stable while the list is walked; Snapshot takes
                // the same lock again, which a Monitor allows on one thread. Walking the list
                // rather than the set is what yields list order.
                lock (items.SyncRoot)
                {
                    if (selected.Count == 0)
                        return result;
                    foreach (DliItem item in items.Snapshot())
                    {
                        if (selected.Contains(item))
                            result.Add(item);
                    }
                }
                return result;
            }
        }

        [Browsable(false)]
        public int FocusedIndex
        {
            // For example, focusedIndex 5 with three items reads as 2, and with no items as -1.
            get { return focusedIndex < items.Count ? focusedIndex : items.Count - 1; }
        }

        /// <summary>How many whole rows fit in the view.</summary>
        [Browsable(false)]
        public int VisibleCount
        {
            // For example, a 200 px tall view with 60 px rows fits 3 whole rows; the result is at
            // least 1 even when the view is shorter than a row.
            get { return Math.Max(1, ClientSize.Height / RowHeight); }
        }

        [Browsable(false)]
        public bool IsEditing
        {
            get { return editBox.Visible; }
        }

        /// <summary>When false, the view redraws only when told to (Refresh) after adding or removing items.</summary>
        [DefaultValue(true)]
        public bool RefreshUpdateOnItemCountChanged { get; set; }

        /// <summary>Rows get a check box (the playlist window's "download this video" tick).</summary>
        [DefaultValue(false)]
        public bool CheckingMode { get; set; }

        /// <summary>The progress percentage is added to the status text of running items.</summary>
        [DefaultValue(true)]
        public bool DisplayProgressInStatus { get; set; }

        /// <summary>Rows are finished downloads: only play, open folder and remove are offered.</summary>
        [DefaultValue(false)]
        public bool HistoryMode { get; set; }

        /// <summary>Drawn stretched behind every row that is not selected.</summary>
        [DefaultValue(null)]
        public Image ItemBackgroundImage { get; set; }

        /// <summary>
        /// Support for screen readers: the focused row's text is published as the control's
        /// accessible name, and every focus move is announced.
        /// </summary>
        [DefaultValue(false)]
        public bool Blind
        {
            get { return blind; }
            set
            {
                blind = value;
                UpdateAccessibleText();
            }
        }

        /// <summary>The scroll position: the index of the first row shown.</summary>
        [DefaultValue(0f)]
        public float Position
        {
            // The float is truncated to a row index, and SetTopIndex clamps it to the valid range.
            get { return topIndex; }
            set { SetTopIndex((int)value); }
        }

        private int RowHeight
        {
            // Three text lines plus margins: a font 13 px high gives 16 px lines and rows of 3 *
            // 16 + 2 * 6 = 60 px.
            get { return 3 * LineHeight + 2 * RowMargin; }
        }

        private int LineHeight
        {
            get { return Font.Height + 3; }
        }

        private int RowWidth
        {
            // Rows stop short of the scroll bar while it is shown, so buttons and hit tests never
            // fall under it.
            get { return ClientSize.Width - (scrollBar.Visible ? scrollBar.Width : 0); }
        }

        #endregion

        #region public methods

        public void SetLogger(ILogWriter logger)
        {
            log = logger;
        }

        public void SetItems(IList<DliItem> newItems)
        {
            // A pending edit is discarded rather than kept, and focus, anchor and scroll are reset
            // before Reset. OnItemsReset therefore sees no focused row and leaves the anchor at
            // -1.
            EndEdit(false);
            lock (items.SyncRoot) selected.Clear();
            focusedIndex = -1;
            anchorIndex = -1;
            topIndex = 0;
            items.Reset(newItems);
        }

        /// <summary>Switches drawing of the rows off (false) while many items change, and back on.</summary>
        public void ShowItems(bool show)
        {
            // While false, OnPaint draws nothing and the timer stops invalidating; switching back
            // on redraws once with a full scroll update.
            showItems = show;
            if (show)
                RefreshOnUiThread(false);
        }

        public override void Refresh()
        {
            // The plain Refresh also recomputes the scroll range, and when called from another
            // thread it is queued to the UI thread.
            Refresh(false);
        }

        /// <summary>
        /// Redraws the view. Unless <paramref name="justUpdateVisibleRows"/> is set, the scroll
        /// range is recomputed from the item count as well.
        /// </summary>
        public void Refresh(bool justUpdateVisibleRows)
        {
            RefreshOnUiThread(justUpdateVisibleRows);
        }

        public void SetChecksEnabled(bool enabled)
        {
            // While false, the check boxes are drawn inactive and mouse clicks and Space on them
            // are ignored.
            checksEnabled = enabled;
            Invalidate();
        }

        public void SelectItem(DliItem item)
        {
            int index = items.IndexOf(item);
            if (index < 0)
                return;
            // SelectOnly raises SelectedStateChanged only if the selection actually changes.
            SelectOnly(index);
            EnsureVisible(index);
        }

        /// <summary>
        /// Selects the row under a screen point (the cursor when a context menu opens). A row that
        /// is already selected keeps the whole selection; a point below the rows clears it.
        /// </summary>
        public void SelectItemAtPoint(Point screenPoint)
        {
            int index = IndexAt(PointToClient(screenPoint));
            if (index < 0)
            {
                // Clicking below the last row clears the selection, and reports the change only if
                // something was selected.
                if (ClearSelection())
                    RaiseRowAction(ListItemActionType.SelectedStateChanged, null, null);
                return;
            }
            // Right-clicking inside a multi-selection keeps the whole selection and only moves
            // focus.
            if (!IsSelected(items[index]))
                SelectOnly(index);
            else
                SetFocusedIndex(index);
        }

        /// <summary>
        /// The screen point below the row's format button (or its info line), where a format menu
        /// for the row opens. The row is scrolled into view first.
        /// </summary>
        public Point GetRowSpecialPoint(DliItem item)
        {
            int index = items.IndexOf(item);
            // An item not in the list falls back to the current cursor position.
            if (index < 0)
                return Cursor.Position;
            // The row is scrolled first because LayoutRow places rows relative to the updated
            // topIndex.
            EnsureVisible(index);
            RowLayout layout = LayoutRow(index, item);
            Rectangle anchor = layout.Info;
            // The info rectangle is used when the row has no format button, that is, outside the
            // Ready, PreReady, Paused, Cancelled and Failed states.
            foreach (RowButton button in layout.Buttons)
            {
                if (button.Action == ListItemActionType.FormatButtonClicked)
                    anchor = button.Bounds;
            }
            return PointToScreen(new Point(anchor.Left, anchor.Bottom));
        }

        /// <summary>
        /// The parent form was activated again (or a menu of a row closed): pressed and hover
        /// states left over from before are dropped.
        /// </summary>
        public void NotifyParentEvent(ParentEvent parentEvent)
        {
            if (parentEvent == ParentEvent.Activated)
            {
                // A button pressed before the window lost activation would otherwise stay drawn as
                // pressed, because its mouse up went elsewhere.
                pressedItem = null;
                pressedAction = null;
                hoverItem = null;
                hoverAction = null;
                Cursor = Cursors.Default;
                UpdateAccessibleText();
                Invalidate();
            }
        }

        /// <summary>Scrolls to the item being worked on (downloading, converting or opening), else to the focused row.</summary>
        public void JumpToCurrent()
        {
            List<DliItem> list = items.Snapshot();
            // Order of preference: the first row being worked on, then the first queued row, then
            // the focused row. An empty list with no focus does nothing.
            int target = list.FindIndex(i => i.State == DliItem.ItemState.Downloading || i.State == DliItem.ItemState.Converting
                || i.State == DliItem.ItemState.Processing || i.State == DliItem.ItemState.Opening);
            if (target < 0)
                target = list.FindIndex(i => i.State == DliItem.ItemState.Enqueued);
            if (target < 0)
                target = FocusedIndex;
            if (target >= 0)
                EnsureVisible(target);
        }

        /// <summary>The UI language changed: the row captions and sizes are laid out again.</summary>
        public void OnCultureChanged(string culture)
        {
            if (log != null && log.IsDebugEnabled)
                log.Debug("Dl2View culture: " + culture);
            // The edit is kept, then the fonts are rebuilt and the rows laid out again with a full
            // scroll update.
            EndEdit(true);
            CreateFonts();
            RefreshOnUiThread(false);
        }

        #endregion

        #region collection notifications

        private void OnItemCountChanged()
        {
            // With the flag off, callers that add many items redraw once through Refresh.
            if (RefreshUpdateOnItemCountChanged)
                RefreshOnUiThread(false);
        }

        private void OnItemInserted(int index)
        {
            // Rows below the insert point move down by one; the focus stays on its item.
            if (focusedIndex >= index)
                focusedIndex++;
            if (anchorIndex >= index)
                anchorIndex++;
            OnItemCountChanged();
        }

        private void OnItemRemoved(DliItem item, int index, bool silent)
        {
            // The removed item leaves the selection and stops being the edited item; the edit box
            // itself closes on the next refresh, once the item is no longer contained.
            lock (items.SyncRoot) selected.Remove(item);
            if (item == editedItem)
                editedItem = null;
            // Indices past the removed row drop by one, so focus 4 after removing row 2 becomes 3.
            // Focus on the removed row stays on the row that takes its place, unless it was the
            // last row: with three items, removing row 2 while it is focused leaves focus on 1.
            if (focusedIndex > index || focusedIndex >= items.Count)
                focusedIndex--;
            if (anchorIndex > index || anchorIndex >= items.Count)
                anchorIndex--;
            if (!silent)
                OnItemCountChanged();
        }

        private void OnItemsReset()
        {
            lock (items.SyncRoot)
            {
                // Selected items that did not survive the reset are dropped, and surviving ones
                // stay selected.
                List<DliItem> list = items.Snapshot();
                selected.RemoveWhere(i => !list.Contains(i));
            }
            // Focus is clamped to the new last row and also becomes the range anchor.
            if (focusedIndex >= items.Count)
                focusedIndex = items.Count - 1;
            anchorIndex = focusedIndex;
            OnItemCountChanged();
        }

        private void RefreshOnUiThread(bool justUpdateVisibleRows)
        {
            // After dispose nothing is drawn. From another thread the refresh is queued to the UI
            // thread, and it is dropped if no window handle exists yet, since BeginInvoke needs
            // one.
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                    BeginInvoke(new Action<bool>(RefreshOnUiThread), justUpdateVisibleRows);
                return;
            }
            // Only the visible rows are repainted, unless a full update was asked for or the list
            // shrank below the current scroll position.
            if (!justUpdateVisibleRows || topIndex > MaxTopIndex())
                UpdateScrollBar();
            // An edit whose item was removed from the list is discarded here, on the UI thread.
            if (editedItem != null && !items.Contains(editedItem))
                EndEdit(false);
            Invalidate();
            // Update paints at once instead of waiting for the next paint message.
            Update();
        }

        #endregion

        #region selection and scrolling

        private bool IsSelected(DliItem item)
        {
            lock (items.SyncRoot) return selected.Contains(item);
        }

        private bool ClearSelection()
        {
            bool changed;
            lock (items.SyncRoot)
            {
                // Returns whether anything was selected, so callers raise SelectedStateChanged
                // only on a real change; the view is redrawn either way.
                changed = selected.Count > 0;
                selected.Clear();
            }
            Invalidate();
            return changed;
        }

        private void SelectOnly(int index)
        {
            DliItem item = items[index];
            bool changed;
            lock (items.SyncRoot)
            {
                // If the item is already the only one selected, nothing has changed: no event is
                // raised, but focus and anchor still move.
                changed = selected.Count != 1 || !selected.Contains(item);
                selected.Clear();
                selected.Add(item);
            }
            anchorIndex = index;
            SetFocusedIndex(index);
            if (changed)
                RaiseRowAction(ListItemActionType.SelectedStateChanged, item, null);
        }

        private void SelectRange(int from, int to, bool keep)
        {
            List<DliItem> list = items.Snapshot();
            lock (items.SyncRoot)
            {
                if (!keep)
                    selected.Clear();
                // Both ends are inclusive and their order does not matter, so anchor 5 and target
                // 2 select rows 2 to 5. With keep (Ctrl+Shift) the range is added to the existing
                // selection.
                for (int i = Math.Min(from, to); i <= Math.Max(from, to) && i < list.Count; i++)
                    selected.Add(list[i]);
            }
            // The anchor stays where it was, so later Shift moves extend from the same row.
            SetFocusedIndex(to);
            RaiseRowAction(ListItemActionType.SelectedStateChanged, list[to], null);
        }

        private void ToggleSelection(int index)
        {
            DliItem item = items[index];
            lock (items.SyncRoot)
            {
                // Remove returns false when the item was not selected, and the item is then added,
                // so one call flips its state.
                if (!selected.Remove(item))
                    selected.Add(item);
            }
            // The toggled row becomes the anchor for a following Shift click.
            anchorIndex = index;
            SetFocusedIndex(index);
            RaiseRowAction(ListItemActionType.SelectedStateChanged, item, null);
        }

        private void SelectAll()
        {
            lock (items.SyncRoot)
            {
                // Adds to the set rather than replacing it; the event carries no single item.
                foreach (DliItem item in items.Snapshot())
                    selected.Add(item);
            }
            Invalidate();
            RaiseRowAction(ListItemActionType.SelectedStateChanged, null, null);
        }

        private void SetFocusedIndex(int index)
        {
            focusedIndex = index;
            // Moving focus also scrolls the row into view, updates the accessible name and
            // repaints the focus rectangle.
            EnsureVisible(index);
            UpdateAccessibleText();
            Invalidate();
        }

        private void EnsureVisible(int index)
        {
            if (index < 0)
                return;
            // Scrolls by the minimum needed: with 5 visible rows and topIndex 10, index 17 makes
            // 13 the top, so the row lands at the bottom. An index above the top becomes the new
            // top.
            int visible = Math.Max(1, ClientSize.Height / RowHeight);
            if (index < topIndex)
                SetTopIndex(index);
            else if (index >= topIndex + visible)
                SetTopIndex(index - visible + 1);
        }

        private int MaxTopIndex()
        {
            // For example, 12 items and 5 visible rows give 7, so the last page is always full;
            // when all items fit, the result is 0.
            int visible = Math.Max(1, ClientSize.Height / RowHeight);
            return Math.Max(0, items.Count - visible);
        }

        private void SetTopIndex(int index)
        {
            // The early return also requires the scroll bar to agree, so a bar left at a stale
            // value is still corrected.
            int newTop = Math.Max(0, Math.Min(index, MaxTopIndex()));
            if (newTop == topIndex && scrollBar.Value == Math.Min(newTop, scrollBar.Maximum))
                return;
            // The edit box sits at fixed coordinates and does not follow the rows, so any open
            // edit is committed before scrolling.
            EndEdit(true);
            topIndex = newTop;
            UpdateScrollBar();
            Invalidate();
        }

        private void UpdateScrollBar()
        {
            int count = items.Count;
            int visible = Math.Max(1, ClientSize.Height / RowHeight);
            // topIndex is clamped here too, because a resize or a removal can push it past the
            // last full page.
            topIndex = Math.Max(0, Math.Min(topIndex, Math.Max(0, count - visible)));
            bool needed = count > visible;
            if (needed)
            {
                // Maximum is the last row and LargeChange one page, so the highest value the user
                // can reach is Maximum - LargeChange + 1 = count - visible, which matches
                // MaxTopIndex: with 12 items and 5 rows, 11 - 5 + 1 = 7.
                scrollBar.Maximum = count - 1;
                scrollBar.LargeChange = visible;
                scrollBar.Value = topIndex;
            }
            else
            {
                scrollBar.Value = 0;
            }
            // Showing or hiding the bar changes RowWidth, so the next layout moves the buttons.
            scrollBar.Visible = needed;
        }

        private int IndexAt(Point clientPoint)
        {
            // Points left of the view, above it or over the scroll bar hit no row. Rows share one
            // height, so the index is a division: y = 130 with 60 px rows and topIndex 4 gives row
            // 6.
            if (clientPoint.X < 0 || clientPoint.X >= RowWidth || clientPoint.Y < 0)
                return -1;
            int index = topIndex + clientPoint.Y / RowHeight;
            return index < items.Count ? index : -1;
        }

        #endregion

        #region layout and painting

        private void CreateFonts()
        {
            // The old fonts are disposed before they are replaced.
            if (titleFont != null)
                titleFont.Dispose();
            if (linkFont != null)
                linkFont.Dispose();
            titleFont = new Font(Font, FontStyle.Bold);
            linkFont = new Font(Font, FontStyle.Underline);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            // Row height follows the font, so the scroll range is recomputed.
            CreateFonts();
            UpdateScrollBar();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A resize changes how many rows fit, and with it the scroll range.
            UpdateScrollBar();
        }

        private static bool IsRunning(DliItem.ItemState state)
        {
            // States in which the item is actively being worked on. These get a progress bar and a
            // percentage, and their titles cannot be edited.
            return state == DliItem.ItemState.Downloading || state == DliItem.ItemState.Converting
                || state == DliItem.ItemState.Processing;
        }

        private static string StateText(DliItem.ItemState state)
        {
            switch (state)
            {
                case DliItem.ItemState.Ready: return "Ready";
                case DliItem.ItemState.PreReady: return "Getting formats...";
                case DliItem.ItemState.Opening: return "Opening...";
                case DliItem.ItemState.Enqueued: return "Queued";
                case DliItem.ItemState.Downloading: return "Downloading";
                case DliItem.ItemState.Paused: return "Paused";
                case DliItem.ItemState.Converting: return "Converting";
                case DliItem.ItemState.Processing: return "Processing";
                case DliItem.ItemState.Completed: return "Completed";
                case DliItem.ItemState.Failed: return "Failed";
                case DliItem.ItemState.Cancelled: return "Cancelled";
                // Any state not listed reads as Waiting.
                default: return "Waiting";
            }
        }

        private static string ButtonText(ListItemActionType action, DliItem.ItemState state)
        {
            switch (action)
            {
                case ListItemActionType.StartButtonClicked:
                    // The start action reads Resume on a paused item, Retry on a failed one and
                    // Download otherwise.
                    return state == DliItem.ItemState.Paused ? "Resume" : state == DliItem.ItemState.Failed ? "Retry" : "Download";
                case ListItemActionType.PauseButtonClicked: return "Pause";
                case ListItemActionType.StopButtonClicked: return "Stop";
                case ListItemActionType.PlayButtonClicked: return "Play";
                case ListItemActionType.OutputFolderButtonClicked: return "Open folder";
                case ListItemActionType.LearnMoreButtonClicked: return "Learn more";
                case ListItemActionType.CancelOpeningClick: return "Cancel";
                case ListItemActionType.RemoveButtonClicked: return "Remove";
                // Actions without a caption of their own show their enum name.
                default: return action.ToString();
            }
        }

        /// <summary>The row buttons an item offers in its current state, left to right.</summary>
        private List<ListItemActionType> RowActions(DliItem item)
        {
            List<ListItemActionType> actions = new List<ListItemActionType>();
            // In history mode the state is ignored: the row offers play (except for a multi-item),
            // its folder and removal.
            if (HistoryMode)
            {
                if (!item.IsMultiItem)
                    actions.Add(ListItemActionType.PlayButtonClicked);
                actions.Add(ListItemActionType.OutputFolderButtonClicked);
                actions.Add(ListItemActionType.RemoveButtonClicked);
                return actions;
            }
            switch (item.State)
            {
                case DliItem.ItemState.Opening:
                    actions.Add(ListItemActionType.CancelOpeningClick);
                    break;
                case DliItem.ItemState.PreReady:
                case DliItem.ItemState.Cancelled:
                    break;
                case DliItem.ItemState.Ready:
                case DliItem.ItemState.Paused:
                    // In the checking list (a playlist's videos) the tick chooses a video; only a
                    // paused one is started from its row.
                    if (!CheckingMode || item.State == DliItem.ItemState.Paused)
                        actions.Add(ListItemActionType.StartButtonClicked);
                    break;
                case DliItem.ItemState.Failed:
                    if (!CheckingMode)
                        actions.Add(ListItemActionType.StartButtonClicked);
                    actions.Add(ListItemActionType.LearnMoreButtonClicked);
                    break;
                case DliItem.ItemState.Completed:
                    if (!item.IsMultiItem)
                        actions.Add(ListItemActionType.PlayButtonClicked);
                    actions.Add(ListItemActionType.OutputFolderButtonClicked);
                    break;
                default:
                    // Queued, downloading, converting, processing and any waiting state.
                    actions.Add(ListItemActionType.PauseButtonClicked);
                    if (!CheckingMode)
                        actions.Add(ListItemActionType.StopButtonClicked);
                    break;
            }
            // The checking list never offers Remove.
            if (!CheckingMode)
                actions.Add(ListItemActionType.RemoveButtonClicked);
            return actions;
        }

        private static bool OffersFormat(DliItem item)
        {
            // Only in these states can the user pick a format from the row.
            switch (item.State)
            {
                case DliItem.ItemState.Ready:
                case DliItem.ItemState.PreReady:
                case DliItem.ItemState.Paused:
                case DliItem.ItemState.Cancelled:
                case DliItem.ItemState.Failed:
                    return true;
                default:
                    return false;
            }
        }

        private RowLayout LayoutRow(int index, DliItem item)
        {
            RowLayout layout = new RowLayout();
            int rowHeight = RowHeight, lineHeight = LineHeight;
            // Rows are placed relative to topIndex, so rows above it would get a negative y;
            // OnPaint never draws them.
            Rectangle bounds = new Rectangle(0, (index - topIndex) * rowHeight, RowWidth, rowHeight);
            layout.Bounds = bounds;
            int x = bounds.Left + RowMargin, top = bounds.Top + RowMargin;
            if (CheckingMode)
            {
                // A 14 px check box is centered vertically and takes 22 px of width including its
                // gap.
                layout.Check = new Rectangle(x, bounds.Top + (rowHeight - 14) / 2, 14, 14);
                x += 22;
            }
            int thumbHeight = rowHeight - 2 * RowMargin;
            // The thumbnail keeps a 4:3 shape at the full inner height: a 60 px row gives 64 x 48.
            layout.Thumb = new Rectangle(x, top, thumbHeight * 4 / 3, thumbHeight);
            x = layout.Thumb.Right + 8;

            int right = bounds.Right - RowMargin;
            List<ListItemActionType> actions = RowActions(item);
            // Buttons are measured from the right edge leftwards with 10 px gaps, and each is
            // inserted at the front so Buttons stays in left-to-right order. The title gets
            // whatever width remains, never less than zero.
            for (int i = actions.Count - 1; i >= 0; i--)
            {
                string text = ButtonText(actions[i], item.State);
                int width = TextRenderer.MeasureText(text, linkFont).Width;
                layout.Buttons.Insert(0, new RowButton { Action = actions[i], Text = text, Bounds = new Rectangle(right - width, top, width, lineHeight) });
                right -= width + 10;
            }
            layout.Title = new Rectangle(x, top, Math.Max(0, right - x), lineHeight);

            int statusTop = top + lineHeight;
            int textRight = bounds.Right - RowMargin;
            float progress = item.Progress;
            // A bar is shown for running items, and for paused ones only once some progress
            // exists; history rows never show one.
            layout.ShowProgress = !HistoryMode && (IsRunning(item.State) || item.State == DliItem.ItemState.Paused && progress > 0f);
            // The item's own status text takes precedence over the generic state caption.
            string status = string.IsNullOrEmpty(item.Status) ? StateText(item.State) : item.Status;
            // The percentage is appended only for running items with progress in 0..100; for
            // example, 42.6 adds " 43%".
            if (DisplayProgressInStatus && IsRunning(item.State) && !(progress < 0f) && !(progress > 100f))
                status += string.Format(" {0:0}%", progress);
            layout.StatusText = status;
            int statusLeft = x;
            if (layout.ShowProgress)
            {
                // The 10 px bar is centered on the status line, and the status text starts 8 px
                // after it.
                layout.Progress = new Rectangle(x, statusTop + (lineHeight - 10) / 2, ProgressWidth, 10);
                statusLeft = layout.Progress.Right + 8;
            }
            layout.Status = new Rectangle(statusLeft, statusTop, Math.Max(0, textRight - statusLeft), lineHeight);

            int infoTop = statusTop + lineHeight;
            int infoLeft = x;
            if (OffersFormat(item))
            {
                string text = string.IsNullOrEmpty(item.SelectedFormat) ? "Select format" : item.SelectedFormat;
                // The format link is capped at half the text width, so a long format name cannot
                // push out the size shown after it.
                int width = Math.Min(TextRenderer.MeasureText(text, linkFont).Width, Math.Max(0, textRight - x) / 2);
                layout.Buttons.Add(new RowButton { Action = ListItemActionType.FormatButtonClicked, Text = text, Bounds = new Rectangle(x, infoTop, width, lineHeight) });
                infoLeft = x + width + 10;
                layout.InfoText = item.EstimatedSize;
            }
            else
            {
                // Without a format button, format and size share the info line, separated by three
                // spaces; either one is left out when it is empty.
                layout.InfoText = string.IsNullOrEmpty(item.SelectedFormat) ? item.EstimatedSize
                    : string.IsNullOrEmpty(item.EstimatedSize) ? item.SelectedFormat : item.SelectedFormat + "   " + item.EstimatedSize;
            }
            // A playlist also shows how many of its videos are ticked: "3 videos", "2 of 3 videos".
            if (item.IsMultiItem && item.VideoCount > 0)
            {
                string count = (item.CheckedVideoCount != item.VideoCount ? item.CheckedVideoCount + " " + AlnoZa.Resources.CommonData.Of + " " : "")
                    + item.VideoCount + " " + AlnoZa.Resources.CommonData.Videos;
                layout.InfoText = string.IsNullOrEmpty(layout.InfoText) ? count : count + "   " + layout.InfoText;
            }
            // The info text starts after the format button when the row has one.
            layout.Info = new Rectangle(infoLeft, infoTop, Math.Max(0, textRight - infoLeft), lineHeight);
            return layout;
        }

        private static bool IsItemEnabled(DliItem item)
        {
            return item.Enabled;
        }

        /// <summary>
        /// Whether a row's link button answers clicks. An item's Enabled locks the choices made on
        /// it (its tick and its format); play, output folder, pause, start and learn more still work.
        /// </summary>
        private bool IsButtonEnabled(DliItem item, ListItemActionType action)
        {
            // While the whole control is disabled, no button answers, including those the item's
            // own flag leaves alone.
            return Enabled && (action != ListItemActionType.FormatButtonClicked || IsItemEnabled(item));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!showItems)
                return;
            // Painting works on a snapshot, so changes made to the list in the background cannot
            // break the loop. Rows outside the clip rectangle are skipped, and the loop stops at
            // the first row below the view.
            List<DliItem> list = items.Snapshot();
            int rowHeight = RowHeight;
            for (int i = topIndex; i < list.Count; i++)
            {
                int y = (i - topIndex) * rowHeight;
                if (y >= ClientSize.Height)
                    break;
                if (y + rowHeight < e.ClipRectangle.Top || y > e.ClipRectangle.Bottom)
                    continue;
                DrawRow(e.Graphics, i, list[i]);
            }
        }

        private void DrawRow(Graphics g, int index, DliItem item)
        {
            RowLayout layout = LayoutRow(index, item);
            bool isSelected = IsSelected(item);
            bool enabled = IsItemEnabled(item) && Enabled;
            Color textColor = enabled ? ForeColor : SystemColors.GrayText;

            if (isSelected)
            {
                // The selection fill is stronger while the list or its edit box has focus, and
                // paler otherwise.
                using (Brush brush = new SolidBrush(Focused || IsEditing ? Color.FromArgb(204, 232, 255) : Color.FromArgb(229, 236, 245)))
                    g.FillRectangle(brush, layout.Bounds);
            }
            else if (ItemBackgroundImage != null)
            {
                g.DrawImage(ItemBackgroundImage, layout.Bounds);
            }
            using (Pen separator = new Pen(Color.FromArgb(225, 225, 225)))
                g.DrawLine(separator, layout.Bounds.Left, layout.Bounds.Bottom - 1, layout.Bounds.Right, layout.Bounds.Bottom - 1);
            if (index == focusedIndex && Focused)
                ControlPaint.DrawFocusRectangle(g, Rectangle.Inflate(layout.Bounds, -1, -1));

            if (CheckingMode)
                ControlPaint.DrawCheckBox(g, layout.Check, (item.Checked ? ButtonState.Checked : ButtonState.Normal)
                    | (checksEnabled && enabled ? 0 : ButtonState.Inactive));

            Image thumbnail = item.Thumbnail;
            if (thumbnail != null)
            {
                try
                {
                    g.DrawImage(thumbnail, layout.Thumb);
                }
                catch (InvalidOperationException)
                {
                    // The image is being replaced by the thread that loads it; the next repaint draws it.
                }
            }
            else
            {
                using (Brush brush = new SolidBrush(Color.FromArgb(240, 240, 240)))
                    g.FillRectangle(brush, layout.Thumb);
            }
            g.DrawRectangle(SystemPens.ControlDark, layout.Thumb);

            const TextFormatFlags flags = TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis
                | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;
            // The edited item's title is not drawn, so it cannot show under the edit box; items
            // without a title show their URL.
            if (item != editedItem)
                TextRenderer.DrawText(g, string.IsNullOrEmpty(item.Title) ? item.Url : item.Title, titleFont, layout.Title, textColor, flags);

            if (layout.ShowProgress)
            {
                // Progress is clamped to 0..100 for drawing, so 150 fills the bar and -5 leaves it
                // empty.
                float progress = Math.Max(0f, Math.Min(100f, item.Progress));
                Rectangle bar = layout.Progress;
                g.FillRectangle(Brushes.White, bar);
                // Converting fills orange, paused grey, and anything else green.
                Color fill = item.State == DliItem.ItemState.Converting ? Color.FromArgb(230, 150, 30)
                    : item.State == DliItem.ItemState.Paused ? Color.Silver : Color.FromArgb(60, 170, 60);
                using (Brush brush = new SolidBrush(fill))
                    g.FillRectangle(brush, bar.Left, bar.Top, (int)(bar.Width * progress / 100f), bar.Height);
                g.DrawRectangle(SystemPens.ControlDark, bar);
            }
            // Failed status text is red; all other status text is grey.
            Color statusColor = item.State == DliItem.ItemState.Failed ? Color.Firebrick : enabled ? SystemColors.GrayText : textColor;
            TextRenderer.DrawText(g, layout.StatusText, Font, layout.Status, statusColor, flags);
            if (!string.IsNullOrEmpty(layout.InfoText))
                TextRenderer.DrawText(g, layout.InfoText, Font, layout.Info, SystemColors.GrayText, flags);

            foreach (RowButton button in layout.Buttons)
            {
                // Pressed wins over hover, and both draw with the underlined font; disabled
                // buttons are grey whatever their state.
                bool hot = item == hoverItem && button.Action == hoverAction;
                bool pressed = item == pressedItem && button.Action == pressedAction;
                Color color = !IsButtonEnabled(item, button.Action) ? SystemColors.GrayText : pressed ? Color.DarkRed : hot ? Color.FromArgb(0, 102, 204) : Color.FromArgb(17, 88, 206);
                TextRenderer.DrawText(g, button.Text, hot || pressed ? linkFont : Font, button.Bounds, color, flags);
            }
        }

        #endregion

        #region mouse and keyboard

        private RowButton ButtonAt(RowLayout layout, Point point)
        {
            foreach (RowButton button in layout.Buttons)
            {
                if (button.Bounds.Contains(point))
                    return button;
            }
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Any click in the list commits a pending edit first and takes the focus.
            EndEdit(true);
            if (!Focused)
                Focus();
            int index = IndexAt(e.Location);
            if (index < 0)
            {
                if (e.Button == MouseButtons.Left && ModifierKeys == Keys.None && ClearSelection())
                    RaiseRowAction(ListItemActionType.SelectedStateChanged, null, null);
                return;
            }
            DliItem item = items[index];
            RowLayout layout = LayoutRow(index, item);
            if (e.Button == MouseButtons.Left)
            {
                RowButton button = ButtonAt(layout, e.Location);
                if (button != null)
                {
                    // A button press only records the button and repaints the row; the selection
                    // is left alone, and the action fires on mouse up.
                    pressedItem = item;
                    pressedAction = button.Action;
                    Invalidate(layout.Bounds);
                    return;
                }
                // The check box accepts clicks up to 3 px outside it. The view does not change
                // Checked; it reports the state the user asked for and leaves applying it to the
                // handler.
                if (CheckingMode && Rectangle.Inflate(layout.Check, 3, 3).Contains(e.Location))
                {
                    if (checksEnabled && IsItemEnabled(item))
                        RaiseRowAction(ListItemActionType.CheckClicked, item, !item.Checked);
                    Invalidate(layout.Bounds);
                    return;
                }
                // Shift extends from the anchor (adding to the selection when Ctrl is also held),
                // Ctrl toggles one row, and a plain click selects only that row. Click is raised
                // after the selection change in every case.
                if ((ModifierKeys & Keys.Shift) != 0 && anchorIndex >= 0)
                    SelectRange(anchorIndex, index, (ModifierKeys & Keys.Control) != 0);
                else if ((ModifierKeys & Keys.Control) != 0)
                    ToggleSelection(index);
                else
                    SelectOnly(index);
                RaiseRowAction(ListItemActionType.Click, item, null);
            }
            else if (e.Button == MouseButtons.Right)
            {
                // As in SelectItemAtPoint, a right click on a selected row keeps the
                // multi-selection and only moves focus.
                if (!IsSelected(item))
                    SelectOnly(index);
                else
                    SetFocusedIndex(index);
                RaiseRowAction(ListItemActionType.MouseRightButtonClicked, item, null);
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            DliItem item = pressedItem;
            ListItemActionType? action = pressedAction;
            // The press is cleared on every release, so releasing elsewhere cancels the click.
            pressedItem = null;
            pressedAction = null;
            if (item == null)
                return;
            Invalidate();
            int index = IndexAt(e.Location);
            // The action fires only when the release is over the same button of the same item and
            // that button is enabled. A press on a disabled button is recorded but never fires.
            if (index < 0 || items[index] != item)
                return;
            RowButton button = ButtonAt(LayoutRow(index, item), e.Location);
            if (button != null && button.Action == action && IsButtonEnabled(item, button.Action))
                RaiseRowAction(button.Action, item, null);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button != MouseButtons.Left)
                return;
            int index = IndexAt(e.Location);
            if (index < 0)
                return;
            DliItem item = items[index];
            RowLayout layout = LayoutRow(index, item);
            // Double clicks on buttons or on the check box are ignored, so they never open the
            // row.
            if (ButtonAt(layout, e.Location) != null || CheckingMode && Rectangle.Inflate(layout.Check, 3, 3).Contains(e.Location))
                return;
            // Ctrl+double click is reported as its own action, just as Ctrl+Enter is.
            RaiseRowAction((ModifierKeys & Keys.Control) != 0 ? ListItemActionType.DoubleClickCtrl : ListItemActionType.DoubleClick, item, null);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            DliItem item = null;
            ListItemActionType? action = null;
            int index = IndexAt(e.Location);
            if (index >= 0)
            {
                DliItem rowItem = items[index];
                RowButton button = ButtonAt(LayoutRow(index, rowItem), e.Location);
                // Only enabled buttons count as hover targets, so disabled ones get neither the
                // hand cursor nor the underline.
                if (button != null && IsButtonEnabled(rowItem, button.Action))
                {
                    item = rowItem;
                    action = button.Action;
                }
            }
            // The view repaints only when the hovered button changes, not on every mouse move.
            if (item != hoverItem || action != hoverAction)
            {
                hoverItem = item;
                hoverAction = action;
                Cursor = item != null ? Cursors.Hand : Cursors.Default;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (hoverItem != null)
            {
                hoverItem = null;
                hoverAction = null;
                Cursor = Cursors.Default;
                Invalidate();
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // Every wheel event scrolls three rows whatever its delta; a positive delta moves
            // toward the top.
            SetTopIndex(topIndex - Math.Sign(e.Delta) * 3);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            UpdateAccessibleText();
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Without this, these keys would be taken for dialog navigation and would never reach
            // OnKeyDown.
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.Home:
                case Keys.End:
                case Keys.Space:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled)
                return;
            int count = items.Count;
            if (count == 0)
                return;
            // With no focused row, navigation starts from row 0, except that Down goes to row 0
            // itself.
            int current = Math.Max(0, FocusedIndex);
            int target = -1;
            switch (e.KeyCode)
            {
                case Keys.Up: target = current - 1; break;
                case Keys.Down: target = FocusedIndex < 0 ? 0 : current + 1; break;
                // Page keys move by whole visible rows, and the target is clamped afterwards: with
                // 20 items, focus 18 and 5 visible rows, PageDown lands on 19.
                case Keys.PageUp: target = current - VisibleCount; break;
                case Keys.PageDown: target = current + VisibleCount; break;
                case Keys.Home: target = 0; break;
                case Keys.End: target = count - 1; break;
                case Keys.A:
                    if (e.Control)
                    {
                        SelectAll();
                        e.Handled = true;
                    }
                    return;
                case Keys.Space:
                    // Space asks to flip the focused row's tick through CheckClicked, under the
                    // same conditions as a click on the box.
                    if (CheckingMode && FocusedIndex >= 0 && checksEnabled && IsItemEnabled(items[current]))
                        RaiseRowAction(ListItemActionType.CheckClicked, items[current], !items[current].Checked);
                    Invalidate();
                    e.Handled = true;
                    return;
                case Keys.Enter:
                    // Enter is reported like a double click on the focused row.
                    if (FocusedIndex >= 0)
                        RaiseRowAction(e.Control ? ListItemActionType.DoubleClickCtrl : ListItemActionType.DoubleClick, items[current], null);
                    e.Handled = true;
                    return;
                case Keys.F2:
                    if (FocusedIndex >= 0)
                        BeginEdit(current);
                    e.Handled = true;
                    return;
                default:
                    return;
            }
            target = Math.Max(0, Math.Min(count - 1, target));
            // Shift selects from the anchor to the target, replacing the selection. Ctrl moves
            // only the focus and leaves the selection as it is. Plain keys select the target
            // alone.
            if (e.Shift && anchorIndex >= 0)
                SelectRange(anchorIndex, target, false);
            else if (e.Control)
                SetFocusedIndex(target);
            else
                SelectOnly(target);
            e.Handled = true;
        }

        #endregion

        #region title editing

        private void OnEditTitleRequested(object sender, EventArgs e)
        {
            // Requests can arrive on any thread; they are re-raised on the UI thread and dropped
            // when there is no window handle. A sender not in the list is ignored.
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                    BeginInvoke(new EventHandler(OnEditTitleRequested), sender, e);
                return;
            }
            int index = items.IndexOf(sender as DliItem);
            if (index >= 0)
                BeginEdit(index);
        }

        /// <summary>Opens an edit box over the title of the row; Enter keeps the new title, Escape drops it.</summary>
        private void BeginEdit(int index)
        {
            DliItem item = items[index];
            // There is no editing in the checking or history list, on disabled items, or while the
            // item is running or being opened.
            if (CheckingMode || HistoryMode || !IsItemEnabled(item) || IsRunning(item.State) || item.State == DliItem.ItemState.Opening)
                return;
            EnsureVisible(index);
            editedItem = item;
            Rectangle bounds = LayoutRow(index, item).Title;
            editBox.Font = titleFont;
            // The box starts 2 px left of the title area and is at least 60 px wide, even when the
            // buttons leave the title little room.
            editBox.Bounds = new Rectangle(bounds.Left - 2, bounds.Top, Math.Max(60, bounds.Width), bounds.Height);
            // A null title starts the edit empty.
            editBox.Text = item.Title ?? "";
            editBox.Visible = true;
            editBox.Focus();
            editBox.SelectAll();
            Invalidate();
        }

        private void EndEdit(bool keep)
        {
            if (!editBox.Visible)
                return;
            // The box is hidden before anything else, so a LostFocus raised by hiding it calls
            // EndEdit again and returns at the Visible check.
            DliItem item = editedItem;
            editedItem = null;
            editBox.Visible = false;
            string text = editBox.Text.Trim();
            // Only a non-empty trimmed title that differs from the current one is applied; it is
            // written to the item and reported as TitleChanged with the new text.
            if (keep && item != null && text.Length > 0 && text != item.Title)
            {
                item.Title = text;
                RaiseRowAction(ListItemActionType.TitleChanged, item, text);
            }
            Invalidate();
        }

        private void OnEditBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                // SuppressKeyPress keeps the key from reaching the text box, and focus returns to
                // the list once the edit ends.
                e.SuppressKeyPress = true;
                EndEdit(e.KeyCode == Keys.Enter);
                Focus();
            }
        }

        #endregion

        private void UpdateAccessibleText()
        {
            // Without Blind the accessible name is left untouched.
            if (!blind)
                return;
            int index = FocusedIndex;
            if (index < 0)
            {
                // With no focused row, the name summarizes the list, for example "3 items".
                AccessibleName = items.Count == 0 ? "Empty list" : items.Count + " items";
            }
            else
            {
                DliItem item = items[index];
                string status = string.IsNullOrEmpty(item.Status) ? StateText(item.State) : item.Status;
                // For example "My clip, Paused, item 2 of 5".
                AccessibleName = string.Format("{0}, {1}, item {2} of {3}", item.Title, status, index + 1, items.Count);
            }
            // Both notifications are sent, so screen readers re-read the name as a focus change.
            AccessibilityNotifyClients(AccessibleEvents.NameChange, -1);
            AccessibilityNotifyClients(AccessibleEvents.Focus, -1);
        }

        private void RaiseRowAction(ListItemActionType action, DliItem item, object param)
        {
            // Selection changes are frequent and are not logged.
            if (log != null && log.IsDebugEnabled && action != ListItemActionType.SelectedStateChanged)
                log.Debug("Dl2View row action: " + action);
            // The handler is copied to a local first, so a subscriber removed on another thread
            // between the check and the call cannot turn the call into a null call.
            EventHandler<RowActionEventArgs> handler = RowAction;
            if (handler != null)
                handler(this, new RowActionEventArgs(action, item, param));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The scroll range depends on the client size, and the repaint timer starts only once
            // there is a window to paint.
            UpdateScrollBar();
            repaintTimer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer is stopped before disposal, so no later tick invalidates a disposed
                // control.
                repaintTimer.Stop();
                repaintTimer.Dispose();
                titleFont.Dispose();
                linkFont.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
