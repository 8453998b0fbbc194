using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;

namespace FreeAllDownload
{
  public partial class HistoryForm : LocalizableForm
  {
    /// <summary>
    /// The history window of owner; ShowHistory fills and shows it.
    /// </summary>
    public HistoryForm(Form owner)
    {
      this.owner = owner;
      itemsToRemove = new List<DliItem>();
      InitializeComponent();
      ApplyLayout();
    }

    /// <summary>
    /// HistoryForm.resx is not in the project, so the texts and places its resources held are set
    /// here: a title band with the clear link, the search box under it, a thin line, then the list.
    /// </summary>
    private void ApplyLayout()
    {
      SuspendLayout();
      Text = "History";
      StartPosition = FormStartPosition.Manual;
      ClientSize = new Size(600, 420);
      MinimumSize = new Size(420, 385);
      panel1.SetBounds(0, 0, ClientSize.Width, 36);
      panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      label2.Text = "Downloaded videos";
      label2.SetBounds(12, 10, 300, 18);
      clearHistoryLink.Text = "Clear history";
      clearHistoryLink.AutoSize = true;
      clearHistoryLink.Top = 10;
      clearHistoryLink.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      searchTextBox.SetBounds(12, 44, 260, searchTextBox.Height);
      label1.SetBounds(0, 72, ClientSize.Width, 1);
      label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      dl2View.SetBounds(0, 73, ClientSize.Width, ClientSize.Height - 73);
      dl2View.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
      redownloadMenuItem.Text = "Download again";
      removefromListToolStripMenuItem.Text = "Remove from history";
      clearToolStripMenuItem.Text = "Clear history";
      exportToolStripMenuItem.Text = "Export the list...";
      PlaceClearHistoryLink();
      ResumeLayout(false);
    }
  }
}
