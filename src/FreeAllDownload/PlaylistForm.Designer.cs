using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;

namespace FreeAllDownload
{
    using StringTable = global::StringTable.StringTable;
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        /// <summary>
        /// Builds menus, controls and handlers; layout suspended so all resources apply before one
        /// layout pass.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new DesignerResources(typeof(PlaylistForm));
            this.listContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.separator1 = new System.Windows.Forms.ToolStripSeparator();
            this.sortMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.sortByIdMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sortByTitleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sortByDurationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.separator2 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.separator3 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenuItem5 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuItem6 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuItem7 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuItem8 = new System.Windows.Forms.ToolStripMenuItem();
            this.separator4 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenuItem9 = new System.Windows.Forms.ToolStripMenuItem();
            this.separator5 = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenuItem10 = new System.Windows.Forms.ToolStripMenuItem();
            this.tagsSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.tagsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.separator6 = new System.Windows.Forms.ToolStripSeparator();
            this.checkAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.checkAvailableMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuItem11 = new System.Windows.Forms.ToolStripMenuItem();
            this.uncheckAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.separator7 = new System.Windows.Forms.ToolStripSeparator();
            this.checkVisibleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.uncheckVisibleMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.separator8 = new System.Windows.Forms.ToolStripSeparator();
            this.invertSelectionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateTimer = new System.Windows.Forms.Timer(this.components);
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.exportSaveDialog = new System.Windows.Forms.SaveFileDialog();
            this.selectAllCheckBox = new System.Windows.Forms.CheckBox();
            this.statusLabel = new System.Windows.Forms.Label();
            this.sizeLabel = new System.Windows.Forms.Label();
            this.closeButton = new System.Windows.Forms.Button();
            this.downloadView = new AlnoZa.Controls.Dl2View();
            this.searchBox = new AlnoZa.Controls.SearchTextBox();
            this.itemListView = new AlnoZa.Controls.SkinListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            // The names the code gives the list menu's items (UpdateContextMenuState enables them by
            // these names). Two of them stand for no item of the menu.
            this.menuCopyTitles = this.contextMenuItem1;
            this.menuCopyUrl = this.contextMenuItem2;
            this.helpMenuItem = this.contextMenuItem4;
            this.menuDelete = this.contextMenuItem6;
            this.menuClearList = this.contextMenuItem7;
            this.menuOpenItemFolder = this.contextMenuItem8;
            this.menuGoToCurrent = this.contextMenuItem9;
            this.menuDownloadFailedAgain = this.contextMenuItem10;
            this.menuCheckNotOnDisk = this.contextMenuItem11;
            this.menuCheckAll = this.checkAllMenuItem;
            this.menuCheckAvailable = this.checkAvailableMenuItem;
            this.menuUncheckAll = this.uncheckAllMenuItem;
            this.menuCheckSelected = this.checkVisibleMenuItem;
            this.menuUncheckSelected = this.uncheckVisibleMenuItem;
            this.menuInvertChecks = this.invertSelectionMenuItem;
            this.menuExportUrls = new System.Windows.Forms.ToolStripMenuItem();
            this.menuOpenFile = new System.Windows.Forms.ToolStripMenuItem();
            this.listContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // listContextMenu
            // 
            this.listContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.contextMenuItem1,
                this.contextMenuItem2,
                this.contextMenuItem3,
                this.separator1,
                this.sortMenu,
                this.separator2,
                this.contextMenuItem4,
                this.separator3,
                this.contextMenuItem5,
                this.contextMenuItem6,
                this.contextMenuItem7,
                this.contextMenuItem8,
                this.separator4,
                this.contextMenuItem9,
                this.separator5,
                this.contextMenuItem10,
                this.tagsSeparator,
                this.tagsMenuItem,
                this.separator6,
                this.checkAllMenuItem,
                this.checkAvailableMenuItem,
                this.contextMenuItem11,
                this.uncheckAllMenuItem,
                this.separator7,
                this.checkVisibleMenuItem,
                this.uncheckVisibleMenuItem,
                this.separator8,
                this.invertSelectionMenuItem});
            this.listContextMenu.Name = StringTable.Get(44736);
            resources.ApplyResources(this.listContextMenu, StringTable.Get(44766));
            this.listContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.UpdateContextMenuState);
            // 
            // contextMenuItem1
            // 
            this.contextMenuItem1.Name = StringTable.Get(44796);
            resources.ApplyResources(this.contextMenuItem1, StringTable.Get(44824));
            this.contextMenuItem1.Click += new System.EventHandler(this.CopySelectedTitles);
            // 
            // contextMenuItem2
            // 
            this.contextMenuItem2.Name = StringTable.Get(44852);
            resources.ApplyResources(this.contextMenuItem2, StringTable.Get(44876));
            this.contextMenuItem2.Click += new System.EventHandler(this.CopySelectedUrls);
            // 
            // contextMenuItem3
            // 
            this.contextMenuItem3.Name = StringTable.Get(44900);
            resources.ApplyResources(this.contextMenuItem3, StringTable.Get(44924));
            this.contextMenuItem3.Click += new System.EventHandler(this.OpenSelectedUrlsInBrowser);
            // 
            // separator1
            // 
            this.separator1.Name = StringTable.Get(44948);
            resources.ApplyResources(this.separator1, StringTable.Get(44988));
            // 
            // sortMenu
            // 
            this.sortMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.sortByIdMenuItem,
                this.sortByTitleMenuItem,
                this.sortByDurationMenuItem,
                this.downloadMenuItem,
                this.downloadAllMenuItem});
            this.sortMenu.Name = StringTable.Get(45028);
            resources.ApplyResources(this.sortMenu, StringTable.Get(45050));
            this.sortMenu.DropDownOpening += new System.EventHandler(this.OnSortMenuOpening);
            // 
            // sortByIdMenuItem
            // 
            this.sortByIdMenuItem.Name = StringTable.Get(45072);
            resources.ApplyResources(this.sortByIdMenuItem, StringTable.Get(45112));
            this.sortByIdMenuItem.Click += new System.EventHandler(this.OnSortById);
            // 
            // sortByTitleMenuItem
            // 
            this.sortByTitleMenuItem.Name = StringTable.Get(45152);
            resources.ApplyResources(this.sortByTitleMenuItem, StringTable.Get(45194));
            this.sortByTitleMenuItem.Click += new System.EventHandler(this.OnSortByTitle);
            // 
            // sortByDurationMenuItem
            // 
            this.sortByDurationMenuItem.Name = StringTable.Get(45236);
            resources.ApplyResources(this.sortByDurationMenuItem, StringTable.Get(45284));
            this.sortByDurationMenuItem.Click += new System.EventHandler(this.OnSortByDuration);
            // 
            // downloadMenuItem
            // 
            this.downloadMenuItem.Name = StringTable.Get(45332);
            resources.ApplyResources(this.downloadMenuItem, StringTable.Get(45372));
            this.downloadMenuItem.Click += new System.EventHandler(this.OnSortBySize);
            // 
            // downloadAllMenuItem
            // 
            this.downloadAllMenuItem.Name = StringTable.Get(45412);
            resources.ApplyResources(this.downloadAllMenuItem, StringTable.Get(45452));
            this.downloadAllMenuItem.Click += new System.EventHandler(this.OnSortByUploadDate);
            // 
            // separator2
            // 
            this.separator2.Name = StringTable.Get(45492);
            resources.ApplyResources(this.separator2, StringTable.Get(45540));
            // 
            // contextMenuItem4
            // 
            this.contextMenuItem4.Name = StringTable.Get(45588);
            resources.ApplyResources(this.contextMenuItem4, StringTable.Get(45606));
            this.contextMenuItem4.Click += new System.EventHandler(this.ExportUrlsToFile);
            // 
            // separator3
            // 
            this.separator3.Name = StringTable.Get(45624);
            resources.ApplyResources(this.separator3, StringTable.Get(45666));
            // 
            // contextMenuItem5
            // 
            this.contextMenuItem5.Name = StringTable.Get(45708);
            resources.ApplyResources(this.contextMenuItem5, StringTable.Get(45738));
            this.contextMenuItem5.Click += new System.EventHandler(this.SendSelectedUrls);
            // 
            // contextMenuItem6
            // 
            this.contextMenuItem6.Name = StringTable.Get(45768);
            resources.ApplyResources(this.contextMenuItem6, StringTable.Get(45818));
            this.contextMenuItem6.Click += new System.EventHandler(this.RemoveSelectedItems);
            // 
            // contextMenuItem7
            // 
            resources.ApplyResources(this.contextMenuItem7, StringTable.Get(45868));
            this.contextMenuItem7.Name = StringTable.Get(45890);
            this.contextMenuItem7.Click += new System.EventHandler(this.ClearAndReloadItems);
            // 
            // contextMenuItem8
            // 
            resources.ApplyResources(this.contextMenuItem8, StringTable.Get(45912));
            this.contextMenuItem8.Name = StringTable.Get(45940);
            this.contextMenuItem8.Click += new System.EventHandler(this.OpenSelectedItem);
            // 
            // separator4
            // 
            this.separator4.Name = StringTable.Get(45968);
            resources.ApplyResources(this.separator4, StringTable.Get(46016));
            // 
            // contextMenuItem9
            // 
            this.contextMenuItem9.Name = StringTable.Get(46064);
            resources.ApplyResources(this.contextMenuItem9, StringTable.Get(46094));
            this.contextMenuItem9.Click += new System.EventHandler(this.ScrollToCurrent);
            // 
            // separator5
            // 
            this.separator5.Name = StringTable.Get(46124);
            resources.ApplyResources(this.separator5, StringTable.Get(46168));
            // 
            // contextMenuItem10
            // 
            this.contextMenuItem10.Name = StringTable.Get(46212);
            resources.ApplyResources(this.contextMenuItem10, StringTable.Get(46252));
            this.contextMenuItem10.Click += new System.EventHandler(this.SendItemUrls);
            // 
            // tagsSeparator
            // 
            this.tagsSeparator.Name = StringTable.Get(46292);
            resources.ApplyResources(this.tagsSeparator, StringTable.Get(46328));
            // 
            // tagsMenuItem
            // 
            this.tagsMenuItem.Name = StringTable.Get(46364);
            resources.ApplyResources(this.tagsMenuItem, StringTable.Get(46382));
            this.tagsMenuItem.Click += new System.EventHandler(this.NotifyItemsSelected);
            // 
            // separator6
            // 
            this.separator6.Name = StringTable.Get(46400);
            resources.ApplyResources(this.separator6, StringTable.Get(46440));
            // 
            // checkAllMenuItem
            // 
            this.checkAllMenuItem.Name = StringTable.Get(46480);
            resources.ApplyResources(this.checkAllMenuItem, StringTable.Get(46508));
            this.checkAllMenuItem.Click += new System.EventHandler(this.OnMenuCheckAll);
            // 
            // checkAvailableMenuItem
            // 
            this.checkAvailableMenuItem.Name = StringTable.Get(46536);
            resources.ApplyResources(this.checkAvailableMenuItem, StringTable.Get(46574));
            this.checkAvailableMenuItem.Click += new System.EventHandler(this.CheckAllAvailableItems);
            // 
            // contextMenuItem11
            // 
            this.contextMenuItem11.Name = StringTable.Get(46612);
            resources.ApplyResources(this.contextMenuItem11, StringTable.Get(46660));
            this.contextMenuItem11.Click += new System.EventHandler(this.ApplyFileNames);
            // 
            // uncheckAllMenuItem
            // 
            this.uncheckAllMenuItem.Name = StringTable.Get(46708);
            resources.ApplyResources(this.uncheckAllMenuItem, StringTable.Get(46738));
            this.uncheckAllMenuItem.Click += new System.EventHandler(this.OnMenuUncheckAll);
            // 
            // separator7
            // 
            this.separator7.Name = StringTable.Get(46768);
            resources.ApplyResources(this.separator7, StringTable.Get(46812));
            // 
            // checkVisibleMenuItem
            // 
            this.checkVisibleMenuItem.Name = StringTable.Get(46856);
            resources.ApplyResources(this.checkVisibleMenuItem, StringTable.Get(46900));
            this.checkVisibleMenuItem.Click += new System.EventHandler(this.OnCheckVisibleClicked);
            // 
            // uncheckVisibleMenuItem
            // 
            this.uncheckVisibleMenuItem.Name = StringTable.Get(46944);
            resources.ApplyResources(this.uncheckVisibleMenuItem, StringTable.Get(46992));
            this.uncheckVisibleMenuItem.Click += new System.EventHandler(this.OnUncheckVisibleClicked);
            // 
            // separator8
            // 
            this.separator8.Name = StringTable.Get(47040);
            resources.ApplyResources(this.separator8, StringTable.Get(47098));
            // 
            // invertSelectionMenuItem
            // 
            this.invertSelectionMenuItem.Name = StringTable.Get(47156);
            resources.ApplyResources(this.invertSelectionMenuItem, StringTable.Get(47196));
            this.invertSelectionMenuItem.Click += new System.EventHandler(this.InvertSelection);
            // 
            // updateTimer
            // 
            this.updateTimer.Tick += new System.EventHandler(this.OnPlaylistLoad);
            // 
            // contextMenu
            // 
            this.contextMenu.Name = StringTable.Get(47236);
            resources.ApplyResources(this.contextMenu, StringTable.Get(47268));
            this.contextMenu.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.OnMenuDropDownClosing);
            // 
            // saveFileDialog
            // 
            this.exportSaveDialog.DefaultExt = StringTable.Get(47300);
            // 
            // selectAllCheckBox
            // 
            resources.ApplyResources(this.selectAllCheckBox, StringTable.Get(47310));
            this.selectAllCheckBox.Name = StringTable.Get(47338);
            this.selectAllCheckBox.UseVisualStyleBackColor = true;
            this.selectAllCheckBox.Click += new System.EventHandler(this.OnPlaylistSelectAllClicked);
            // 
            // statusLabel
            // 
            resources.ApplyResources(this.statusLabel, StringTable.Get(47366));
            this.statusLabel.Name = StringTable.Get(47400);
            // 
            // sizeLabel
            // 
            resources.ApplyResources(this.sizeLabel, StringTable.Get(47434));
            this.sizeLabel.BackColor = System.Drawing.Color.FromArgb(211, 211, 212);
            this.sizeLabel.Name = StringTable.Get(47466);
            // 
            // closeButton
            // 
            resources.ApplyResources(this.closeButton, StringTable.Get(47498));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Name = StringTable.Get(47518);
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.OnConfirmClicked);
            // 
            // downloadView
            // 
            resources.ApplyResources(this.downloadView, StringTable.Get(47538));
            this.downloadView.BackColor = System.Drawing.Color.White;
            this.downloadView.Blind = false;
            this.downloadView.CheckingMode = true;
            this.downloadView.ContextMenuStrip = this.listContextMenu;
            this.downloadView.DisplayProgressInStatus = true;
            this.downloadView.ForeColor = System.Drawing.Color.Black;
            this.downloadView.HistoryMode = false;
            this.downloadView.ItemBackgroundImage = (System.Drawing.Image)resources.GetObject(StringTable.Get(47560));
            this.downloadView.Name = StringTable.Get(47622);
            this.downloadView.Position = 0f;
            this.downloadView.RefreshUpdateOnItemCountChanged = true;
            this.downloadView.TabStop = false;
            this.downloadView.RowAction += new System.EventHandler<AlnoZa.Controls.Dl2View.RowActionEventArgs>(this.OnRowAction);
            // 
            // searchBox
            // 
            resources.ApplyResources(this.searchBox, StringTable.Get(47644));
            this.searchBox.BackColor = System.Drawing.Color.White;
            this.searchBox.Name = StringTable.Get(47666);
            // 
            // itemListView
            // 
            resources.ApplyResources(this.itemListView, StringTable.Get(47688));
            this.itemListView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.itemListView.CheckBoxes = true;
            this.itemListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader2,
                this.columnHeader3,
                this.columnHeader4});
            this.itemListView.ContextMenuStrip = this.listContextMenu;
            this.itemListView.DrawBackgroundImage = true;
            this.itemListView.FullRowSelect = true;
            this.itemListView.Name = StringTable.Get(47708);
            this.itemListView.UseCompatibleStateImageBehavior = false;
            this.itemListView.View = System.Windows.Forms.View.Details;
            this.itemListView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.OnColumnClick);
            this.itemListView.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.OnListItemCheck);
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, StringTable.Get(47728));
            // 
            // columnHeader2
            // 
            resources.ApplyResources(this.columnHeader2, StringTable.Get(47754));
            // 
            // columnHeader3
            // 
            resources.ApplyResources(this.columnHeader3, StringTable.Get(47786));
            // 
            // columnHeader4
            // 
            resources.ApplyResources(this.columnHeader4, StringTable.Get(47810));
            // 
            // PlaylistForm
            // 
            this.AcceptButton = this.closeButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.closeButton;
            resources.ApplyResources(this, StringTable.Get(47838));
            this.Controls.Add(this.itemListView);
            this.Controls.Add(this.searchBox);
            this.Controls.Add(this.selectAllCheckBox);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.sizeLabel);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.downloadView);
            this.Name = StringTable.Get(47852);
            this.ShowInTaskbar = false;
            this.Activated += new System.EventHandler(this.OnFormActivated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.Load += new System.EventHandler(this.OnResizeLayout);
            this.Shown += new System.EventHandler(this.OnRefreshTimerTick);
            this.listContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ContextMenuStrip listContextMenu;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItem8;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItem9;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItem10;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItem11;
        private System.Windows.Forms.ToolStripSeparator separator1;
        private System.Windows.Forms.ToolStripSeparator separator2;
        private System.Windows.Forms.ToolStripSeparator separator3;
        private System.Windows.Forms.ToolStripSeparator separator4;
        private System.Windows.Forms.ToolStripSeparator separator5;
        private System.Windows.Forms.ToolStripSeparator separator6;
        private System.Windows.Forms.ToolStripSeparator separator7;
        private System.Windows.Forms.ToolStripSeparator separator8;
        private System.Windows.Forms.ToolStripMenuItem sortByIdMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sortByTitleMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sortByDurationMenuItem;
        private System.Windows.Forms.ToolStripMenuItem checkAllMenuItem;
        private System.Windows.Forms.ToolStripMenuItem checkAvailableMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uncheckAllMenuItem;
        private System.Windows.Forms.ToolStripMenuItem checkVisibleMenuItem;
        private System.Windows.Forms.ToolStripMenuItem uncheckVisibleMenuItem;
        private System.Windows.Forms.ToolStripMenuItem invertSelectionMenuItem;
        private System.Windows.Forms.Button closeButton;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        // "Go to the current video" and "tick videos not on disk yet" of the list menu, and the
        // "select format" item of the format menu (made by CreateShowAllFormatsItem).
        private System.Windows.Forms.ToolStripMenuItem menuGoToCurrent;
        private System.Windows.Forms.ToolStripMenuItem menuCheckNotOnDisk;
        private System.Windows.Forms.ToolStripMenuItem showAllFormatsMenuItem;
    }
}
