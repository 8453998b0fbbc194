/*
 * Shows the download history in a resizable window and lets the user search, remove, clear,
 * export, redownload, play or locate downloaded items. ShowHistory stores the caller's list and a
 * PropsProvider, sorts the list, sets the day-header flags and loads it into dl2View. The same
 * list object is then changed in place by the remove and clear handlers and filtered by the search
 * box. The provider supplies and receives the saved height and location and the SaveCover and
 * output folder settings, so ShowHistory must run before the form is shown or closed. Closing only
 * hides the form, so one instance is reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.YouTubeResources;
using AlnoZa.TroubleShooter;
using ItemSorting;
using VideoDownloader;

namespace FreeAllDownload
{
  public partial class HistoryForm : LocalizableForm
  {
    /// <summary>
    /// Passed to MonitorFromWindow so that a window lying off every monitor still resolves to the
    /// nearest one instead of none.
    /// </summary>
    private const uint MONITOR_DEFAULTTONEAREST = 2;

    private Form owner;
    /// <summary>
    /// Holds the caller's list itself rather than a copy, so removals and clears made here also
    /// change the caller's list.
    /// </summary>
    private IList<DliItem> historyItems = null;
    private IList<DliItem> itemsToRemove = null;
    /// <summary>
    /// isFiltering and stopFiltering are shared between calls of FilterHistoryItems so that a newer
    /// call can end an earlier loop.
    /// </summary>
    private bool isFiltering;
    private bool stopFiltering;
    /// <summary>
    /// Set by ShowHistory and read by Shown, FormClosing, RemoveItems and OutputFolder_LinkClicked.
    /// </summary>
    private PropsProvider provider;

    /// <summary>
    /// Raised with one item URL at a time.
    /// </summary>
    public event VoidStringDelegate RedownloadActionClick;
    public event VoidDelegate ExportHistory;
    public event VoidDelegate ClearHistory;

    public IList<DliItem> HistoryItems {
      get { return historyItems; }
    }

    public IList<DliItem> ItemsToRemove {
      get { return itemsToRemove; }
    }

    protected override void WndProc(ref Message m)
    {
      switch (m.Msg) {
        // 0x24 is WM_GETMINMAXINFO; it is handled here instead of by the base class so the
        // maximized and tracking limits set below apply.
        case 0x24:
          WmGetMinMaxInfo(m.HWnd, m.LParam);
          break;
        default:
          base.WndProc(ref m);
          break;
      }
    }

    /// <summary>
    /// Fixes the width at Main.MaximizedModeMaxWidth, since the minimum and maximum track widths
    /// are equal, so only the height can be resized, between 385 and 1280. The maximized height is
    /// the primary screen height minus 36, e.g. 1080 gives 1044.
    /// </summary>
    private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
    {
      // Copies the native structure into a managed value so its fields can be edited.
      MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
      IntPtr monitor = WinApiGraphics.MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST);
      if (monitor != IntPtr.Zero)
      {
        // GetMonitorInfo fills monitorInfo, but the limits below come from the Main values and the
        // primary screen, not from this monitor's bounds.
        WinApiGraphics.MONITORINFO monitorInfo = new WinApiGraphics.MONITORINFO();
        WinApiGraphics.GetMonitorInfo(monitor, ref monitorInfo);
        mmi.ptMaxSize.X = Main.MaximizedModeMaxWidth;
        mmi.ptMaxSize.Y = Screen.PrimaryScreen.Bounds.Height - 36;
        mmi.ptMaxPosition.X = Main.MaximizedModeLeft;
        mmi.ptMaxPosition.Y = 0;
        mmi.ptMinTrackSize = new POINT(Main.MaximizedModeMaxWidth, 385);
        mmi.ptMaxTrackSize = new POINT(Main.MaximizedModeMaxWidth, 1280);
      }
      // The edited structure must be written back to lParam, or Windows keeps its own limits.
      Marshal.StructureToPtr(mmi, lParam, true);
    }

    public void ShowHistory(IList<DliItem> historyItems, PropsProvider provider)
    {
      this.provider = provider;
      this.historyItems = historyItems;
      // The view is emptied before the empty check, so an empty history leaves no old rows behind.
      dl2View.Items.Clear();
      // An empty or null history leaves the form hidden.
      if (this.historyItems == null || this.historyItems.Count == 0)
      {
        return;
      }
      // Must come before SetItems so the header flags are set before the rows are painted; it also
      // sorts the caller's list in place.
      ProcessDates(historyItems);
      dl2View.SetItems(historyItems);
      PlaceClearHistoryLink();
      Show(owner);
    }

    /// <summary>
    /// Sorts newest first and marks the first item of each calendar day, so the date header is
    /// painted once per day. For 5th 10:00, 5th 08:00 and 4th 22:00 the flags are true, false,
    /// true. The list must be a List&lt;DliItem&gt;, and every UserData must be a DliItemInfo.
    /// </summary>
    private void ProcessDates(IList<DliItem> historyItems)
    {
      if (historyItems == null || historyItems.Count < 1)
      {
        return;
      }
      ItemComparer comparer = new ItemComparer();
      comparer.SortOrder = System.Windows.Forms.SortOrder.Descending;
      comparer.SortType = MediaFormatHelper.SortType.ByDownloadDate;
      (historyItems as List<DliItem>).Sort(comparer); 
      // prevDate starts at the first item's date, and the IndexOf test below flags that first item
      // regardless.
      DateTime prevDate = (historyItems[0].UserData as DliItemInfo).DownloadDate;
      DateTime currDate;
      foreach (DliItem item in historyItems) {
 			  currDate=(item.UserData as DliItemInfo).DownloadDate;
        (item.UserData as DliItemInfo).DownloadDateShouldBePainted =
          historyItems.IndexOf(item) == 0 || prevDate.Date != currDate.Date;
        prevDate = currDate;
      }
    }

    private void SearchTextBox_TextChanged(object sender, EventArgs e)
    {
      FilterHistoryItems();
      searchTextBox.Focus();
    }

    /// <summary>
    /// Raises RedownloadActionClick once for each selected item's URL; nothing happens if no
    /// handler is attached.
    /// </summary>
    private void MenuItem_RedownloadClick(object sender, EventArgs e)
    {
      foreach (DliItem item in dl2View.SelectedItems)
      {
        if (RedownloadActionClick != null)
        {
          RedownloadActionClick(item.Url);
          continue;
        }
      }
    }

    private void MenuItem_RemoveFromListClick(object sender, EventArgs e)
    {
      // Selected items are copied first, so RemoveItems does not change dl2View.SelectedItems
      // while that collection is being enumerated.
      IList<DliItem> itemsToRemove = new List<DliItem>();
      foreach (DliItem item in dl2View.SelectedItems)
      { 
        itemsToRemove.Add(item);
      }
      RemoveItems(itemsToRemove);
    }

    /// <summary>
    /// Subscribers clear the stored history; only the view is emptied here.
    /// </summary>
    private void MenuItem_ClearClick(object sender, EventArgs e)
    {
      if (ClearHistory != null)
      {
        ClearHistory();
      }
      // Empties the caller's list as well, since historyItems is the same object.
      historyItems.Clear();
      // ShowItems(false) and ShowItems(true) wrap each bulk change to the view, as they also do in
      // RemoveItems and FilterHistoryItems, and Refresh(true) repaints once the change is done.
      dl2View.ShowItems(false);
      dl2View.Items.Clear();
      dl2View.ShowItems(true);
      dl2View.Refresh(true);
    }

    private void MenuItem_ExportClick(object sender, EventArgs e)
    {
      if (ExportHistory != null)
      {
        ExportHistory();
      }
    }

    /// <summary>
    /// A null argument removes every item currently shown. The removed items are added to
    /// ItemsToRemove so callers can read them afterwards.
    /// </summary>
    private void RemoveItems(IList<DliItem> itemsToRemove)
    { 
      if (itemsToRemove == null)
      {
        itemsToRemove = new List<DliItem>();
        foreach (DliItem itm in dl2View.Items) {
          itemsToRemove.Add(itm);
        }        
      }
      foreach (DliItem item in itemsToRemove) this.itemsToRemove.Add(item);
      int focusedItemIndex = -1;
      // Selection is restored near the last removed item only when more than one item was removed.
      if (itemsToRemove.Count > 1)
      {
        // The index is taken before removal, so afterwards it points at the row after the last
        // removed one. Removing B and D from A to E gives 3; A, C and E remain, so the value is
        // clamped to 2 and E is selected.
        focusedItemIndex = dl2View.Items.IndexOf(itemsToRemove[itemsToRemove.Count - 1]);
      }
      dl2View.ShowItems(false);
      foreach (DliItem item in itemsToRemove)
      {
        // Each item leaves both the view and the shared history list.
        dl2View.Items.Remove(item, true);
        historyItems.Remove(item);    
        // Artwork is deleted with the entry unless the SaveCover preference is on.
        if (!provider.getBool(Main.PreferenceKeys.SaveCover.ToString()))
        {
          DownloadHelpers.ClearItemArtworks(item);
        }
      }
      // Dates are reprocessed because removing the first item of a day would otherwise leave the
      // next item of that day without its header.
      ProcessDates(historyItems);
      dl2View.SetItems(historyItems);
      dl2View.ShowItems(true);
      dl2View.Refresh(true);
      if (dl2View.Focused && dl2View.FocusedIndex >= 0){
        dl2View.SelectItem(dl2View.Items[dl2View.FocusedIndex]);
      } else if (dl2View.Items.Count!=0 && focusedItemIndex>=0){
          // Clamps the index after the list shrinks: with 3 items left, index 4 becomes 2.
          if (focusedItemIndex>=dl2View.Items.Count){
            focusedItemIndex=dl2View.Items.Count-1;
          }
          dl2View.SelectItem(dl2View.Items[focusedItemIndex]);
      }
    }

    private void Dl2View_RowAction(object sender, Dl2View.RowActionEventArgs e)
    {     
      switch (e.ActionType) {
        // Learn-more clicks are ignored here.
        case ListItemActionType.LearnMoreButtonClicked:
          break;
        case ListItemActionType.RemoveButtonClicked:
          // A single row is wrapped in a list so that it follows the same path as menu removal.
          RemoveItems(new List<DliItem>(new DliItem[] {e.Item}));
          break;
        case ListItemActionType.OutputFolderButtonClicked:
          DliItem localitem=e.Item;
          DliItemInfo ii = null;
          // When no item info can be obtained, no folder is opened.
          if (DownloadHelpers.TryGetItemInfo(localitem, out ii))
          {
            FileUtils.OpenContainingFolder(ii.OutputFileNameAfterDownloading);
          }
          break;
        case ListItemActionType.PlayButtonClicked:
          // Play acts only on single items, and their UserData is read as a DliItemInfo.
          if (!e.Item.IsMultiItem) {
            string pathToOpen = (e.Item.UserData as DliItemInfo).OutputFileNameAfterDownloading;
            DownloadHelpers.OpenFileMaximized(pathToOpen);
          }
          break;
      }
    }

    private void HistoryForm_Resize(object sender, EventArgs e)
    {
      // Layout is skipped while minimized, when ClientSize does not describe the usable area.
      if (WindowState != FormWindowState.Minimized) {
        dl2View.Height = ClientSize.Height - dl2View.Top;
        dl2View.Refresh();
      }
    }

    private void HistoryForm_Shown(object sender, EventArgs e)
    {
      // A saved height below the minimum, or none saved, falls back to MinimumSize.Height.
      int savedHeight = provider.getInt(Main.PreferenceKeys.HistoryFormHeight.ToString());
      Height = savedHeight > MinimumSize.Height ? savedHeight : MinimumSize.Height;
      // Stretches the view from its top edge down to the bottom of the client area.
      dl2View.Height = ClientSize.Height - dl2View.Top;
      int x = -1;
      int y = -1;
      // x and y start at -1. If they are not replaced, the point (-1,-1) lies outside the primary
      // screen, whose bounds start at 0,0, so the offset from the owner is used instead.
      FormattingFunctions.ParseSizeString(provider.getString(Main.PreferenceKeys.HistoryFormLocation.ToString()), ref x, ref y);
      Rectangle screen = Screen.PrimaryScreen.Bounds;
      // A saved position outside the primary screen is replaced by the default offset from the
      // owner.
      if (!screen.Contains(new Point(x, y))) {
        x = owner.Left + 50;
        y = owner.Top + 120;
      }
      Location = new Point(x, y);
      // After ProcessDates this first row is the newest download.
      if (dl2View.Items.Count != 0) {
        dl2View.SelectItem(dl2View.Items[0]);
      }
      dl2View.Refresh();
    }
     
    public override void SetCulture(string culture)
    {
      // Passes the current UI culture name to the view and places the link again, because
      // translated text can change the link's width.
      dl2View.OnCultureChanged(Thread.CurrentThread.CurrentUICulture.Name);
      PlaceClearHistoryLink();
    }

    protected override void Dispose(bool disposing)
    {
      // Designer components are released only on an explicit dispose, not from a finalizer.
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls inside SuspendLayout and ResumeLayout, applies the localized resources,
    /// and connects the menu, link, view, search box and form events to the handlers in this class.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new DesignerResources(typeof(HistoryForm));
      this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.redownloadMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
      this.removefromListToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
      this.exportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.label1 = new System.Windows.Forms.Label();
      this.panel1 = new System.Windows.Forms.Panel();
      this.label2 = new System.Windows.Forms.Label();
      this.clearHistoryLink = new System.Windows.Forms.LinkLabel();
      this.dl2View = new AlnoZa.Controls.Dl2View();
      this.searchTextBox = new AlnoZa.Controls.SearchTextBox();

      this.contextMenu.SuspendLayout();
      this.panel1.SuspendLayout();
      this.SuspendLayout();

      resources.ApplyResources(this.contextMenu, "C");
      this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.redownloadMenuItem,
        this.toolStripMenuItem1,
        this.removefromListToolStripMenuItem,
        this.clearToolStripMenuItem,
        this.toolStripMenuItem2,
        this.exportToolStripMenuItem});
      this.contextMenu.Name = "C";
      this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.C_Opening);
       
      resources.ApplyResources(this.redownloadMenuItem, "redownloadMenuItem");
      this.redownloadMenuItem.Name = "redownloadMenuItem";
      this.redownloadMenuItem.Click += new System.EventHandler(this.MenuItem_RedownloadClick);

      resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
      this.toolStripMenuItem1.Name = "toolStripMenuItem1";

      resources.ApplyResources(this.removefromListToolStripMenuItem, "removefromListToolStripMenuItem");
      this.removefromListToolStripMenuItem.Name = "removefromListToolStripMenuItem";
      this.removefromListToolStripMenuItem.Click += new System.EventHandler(this.MenuItem_RemoveFromListClick);

      resources.ApplyResources(this.clearToolStripMenuItem, "clearToolStripMenuItem");
      this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
      this.clearToolStripMenuItem.Click += new System.EventHandler(this.MenuItem_ClearClick);

      resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
      this.toolStripMenuItem2.Name = "toolStripMenuItem2";

      resources.ApplyResources(this.exportToolStripMenuItem, "exportToolStripMenuItem");
      this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
      this.exportToolStripMenuItem.Click += new System.EventHandler(this.MenuItem_ExportClick);

      resources.ApplyResources(this.label1, "label1");
      this.label1.BackColor = System.Drawing.Color.FromArgb(156, 194, 239);
      this.label1.Name = "label1";
       
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.BackColor = System.Drawing.Color.FromArgb(235, 239, 249);
      this.panel1.Controls.Add(this.label2);
      this.panel1.Name = "panel1";

      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
       
      resources.ApplyResources(this.clearHistoryLink, "clearHistoryLink");
      this.clearHistoryLink.ActiveLinkColor = System.Drawing.Color.FromArgb(17, 88, 206);
      this.clearHistoryLink.BackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
      this.clearHistoryLink.LinkColor =  System.Drawing.Color.FromArgb(17, 88, 206);
      this.clearHistoryLink.Name = "clearHistoryLink";
      this.clearHistoryLink.TabStop = true;
      this.clearHistoryLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ClearHistory_LinkClicked);

      resources.ApplyResources(this.dl2View, "dl2View");
      this.dl2View.BackColor = System.Drawing.SystemColors.Window;
      this.dl2View.Blind = false;
      this.dl2View.CheckingMode = false;
      this.dl2View.ContextMenuStrip = this.contextMenu;
      this.dl2View.DisplayProgressInStatus = true;
      this.dl2View.HistoryMode = false;
      this.dl2View.ItemBackgroundImage = null;
      this.dl2View.Name = "dl2View";
      this.dl2View.Position = 0F;
      this.dl2View.RefreshUpdateOnItemCountChanged = true;
      this.dl2View.TabStop = false;
      this.dl2View.RowAction += new System.EventHandler<AlnoZa.Controls.Dl2View.RowActionEventArgs>(this.Dl2View_RowAction);

      resources.ApplyResources(this.searchTextBox, "searchTextBox");
      this.searchTextBox.BackColor = System.Drawing.Color.White;
      this.searchTextBox.Name = "searchTextBox";
      this.searchTextBox.TextChanged += new System.EventHandler(this.SearchTextBox_TextChanged);

      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.BackColor = System.Drawing.Color.White;
      this.Controls.Add(this.clearHistoryLink);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.dl2View);
      this.Controls.Add(this.searchTextBox);
      this.KeyPreview = true;
      this.Name = "HistoryForm";
      this.ShowInTaskbar = false;
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HistoryForm_FormClosing);
      this.Shown += new System.EventHandler(this.HistoryForm_Shown);
      this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.HistoryForm_KeyUp);
      this.Resize += new System.EventHandler(this.HistoryForm_Resize);
      
      this.contextMenu.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    /// <summary>
    /// Matches titles that contain the search text, ignoring case; empty text keeps every item. A
    /// second call made while one is running sets stopFiltering, which ends the running loop early.
    /// </summary>
    private void FilterHistoryItems()
    {
      // A call made while isFiltering is still true signals the running loop to stop. Both flags
      // are reset at the end of every run.
      if (isFiltering)
      {
        stopFiltering = true;
      }
      lock (searchTextBox)
      {
        List<DliItem> filteredItems = new List<DliItem>();
        isFiltering = true;
        // Filtering always starts from the full historyItems list, not from the view, so deleting
        // the search text restores every item. For example, "Cat" matches the title "my cats".
        foreach (DliItem item in historyItems)
        {
          if (item.Title.ToLower().IndexOf(searchTextBox.Text.ToLower()) >= 0)
          {
            filteredItems.Add(item);
          }
          if (stopFiltering)
          {
            break;
          }
        }
        dl2View.ShowItems(false);
        // The filtered list is sorted and flagged again, so day headers reflect only the matching
        // items.
        ProcessDates(filteredItems);
        dl2View.SetItems(filteredItems);
        dl2View.ShowItems(true);
        dl2View.Refresh(true);
        isFiltering = false;
        stopFiltering = false;
      }
    }

    private void ClearHistory_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      // Behaves the same as the Clear menu item: subscribers clear the stored history and the view
      // is emptied here.
      if (ClearHistory != null)
      {
        ClearHistory();
      }
      historyItems.Clear();
      dl2View.ShowItems(false);
      dl2View.Items.Clear();
      dl2View.ShowItems(true);
      dl2View.Refresh(true);
    }

    private void OutputFolder_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
      string outputFolder = provider.getString(Defs.PN.OutputFolder.ToString());
      // Falls back to the user's video folder when the saved output folder does not exist.
      if (!Directory.Exists(outputFolder))
      {
        outputFolder = FileUtils.GetMyVideoFolderPath();
      }
      ProcessStartInfo startInfo = new ProcessStartInfo(outputFolder);
      Process.Start(startInfo);
    }

    /// <summary>
    /// Close goes through HistoryForm_FormClosing, so Escape hides the form.
    /// </summary>
    private void HistoryForm_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Escape) {
        Close();
        // Close is cancelled by FormClosing, so the form stays alive and this result can still be
        // set afterwards.
        this.DialogResult = DialogResult.Cancel;
      }
    }

    /// <summary>
    /// Closing never destroys the form: it is cancelled and the form is hidden, so the same
    /// instance can be shown again. When the owner or the program closes, the form closes too.
    /// </summary>
    private void HistoryForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // The location is saved as "Left;Top", for example "120;80", which HistoryForm_Shown parses
      // back into x and y.
      provider.set(Main.PreferenceKeys.HistoryFormHeight.ToString(), Height);
      provider.set(Main.PreferenceKeys.HistoryFormLocation.ToString(), String.Format("{0};{1}", Left, Top));
      // For these reasons the close is allowed to proceed, so the form does not block owner
      // closing, application exit or shutdown.
      if (e.CloseReason == CloseReason.FormOwnerClosing || e.CloseReason == CloseReason.ApplicationExitCall || e.CloseReason == CloseReason.WindowsShutDown) return;
      e.Cancel = true; 
      Hide();
    }

    /// <summary>
    /// Selects the row under the cursor before the menu opens, so the menu acts on the clicked row.
    /// </summary>
    private void C_Opening(object sender, CancelEventArgs e)
    {
      dl2View.SelectItemAtPoint(WinApi.GetCursorPos());
    }

    /// <summary>
    /// Keeps the link 20 pixels from the right edge after layout or text changes.
    /// </summary>
    private void PlaceClearHistoryLink()
    {
      clearHistoryLink.Left = ClientSize.Width - clearHistoryLink.Width - 20;
    }

    /// <summary>
    /// Holds the designer components that are released in Dispose.
    /// </summary>
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// The list control that shows the history rows, their day headers and the per-row buttons.
    /// </summary>
    private AlnoZa.Controls.Dl2View dl2View;
    private ContextMenuStrip contextMenu;
    private ToolStripMenuItem redownloadMenuItem;
    private ToolStripSeparator toolStripMenuItem1;
    private ToolStripMenuItem removefromListToolStripMenuItem;
    private ToolStripMenuItem clearToolStripMenuItem;
    private Label label1;

    private Panel panel1;
    private LinkLabel clearHistoryLink;
    private Label label2;

    private SearchTextBox searchTextBox;
    private ToolStripSeparator toolStripMenuItem2;
    private ToolStripMenuItem exportToolStripMenuItem;
  }
}
