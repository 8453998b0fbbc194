/*
 * Lets the user reorder and remove the entries of a list shown in a ListBox. ShowModal keeps a
 * copy of the list it is given. On OK it returns the entries in their shown order; otherwise it
 * returns that copy. Reset puts the copy back and then raises the event, so a handler that calls
 * UpdatePopularList has the final say over what is shown.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFxApi;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Edits the "Popular" menu: the user reorders and removes its entries. "Reset to default"
    /// brings back the list the dialog was opened with and raises <see cref="ResetToDefaultClick"/>
    /// so the host can supply its default list through <see cref="UpdatePopularList"/>.
    /// </summary>
    public class ConfigurePopularListForm : DialogFormBase
    {
        private readonly ListBox itemsList;
        private readonly Button upButton, downButton, removeButton;
        /// <summary>
        /// Copy of the list given to ShowModal; Reset restores it and Cancel returns it.
        /// </summary>
        private List<MediaFormatHelper.PopularListItem> originalItems = new List<MediaFormatHelper.PopularListItem>();

        /// <summary>
        /// Raised after the list has been reset to the copy.
        /// </summary>
        public event VoidDelegate ResetToDefaultClick;

        public ConfigurePopularListForm(Form owner)
            : base(owner)
        {
            Text = "Configure popular list";
            // Each entry is shown by its Title property.
            itemsList = AddControl(new ListBox { Size = new Size(396, 240), DisplayMember = "Title", IntegralHeight = false });
            upButton = new Button { Text = "Up", AutoSize = true };
            downButton = new Button { Text = "Down", AutoSize = true };
            removeButton = new Button { Text = "Remove", AutoSize = true };
            Button resetButton = new Button { Text = "Reset to default", AutoSize = true };
            AddControl(new FlowLayoutPanel { AutoSize = true }).Controls.AddRange(new Control[] { upButton, downButton, removeButton, resetButton });
            upButton.Click += (s, e) => MoveSelected(-1);
            downButton.Click += (s, e) => MoveSelected(1);
            removeButton.Click += OnRemoveClick;
            resetButton.Click += OnResetClick;
            itemsList.SelectedIndexChanged += (s, e) => UpdateButtons();
            AddButton("OK", DialogResult.OK);
            AddButton("Cancel", DialogResult.Cancel);
        }

        /// <summary>Shows the dialog; returns the edited list on OK, the given list (as a new List) otherwise.</summary>
        public IList<MediaFormatHelper.PopularListItem> ShowModal(IList<MediaFormatHelper.PopularListItem> items)
        {
            // Copied, so later changes to the caller's list do not change what Reset restores;
            // null becomes an empty list.
            originalItems = items != null ? new List<MediaFormatHelper.PopularListItem>(items) : new List<MediaFormatHelper.PopularListItem>();
            UpdatePopularList(originalItems);
            if (RunModal() != DialogResult.OK)
                return new List<MediaFormatHelper.PopularListItem>(originalItems);
            List<MediaFormatHelper.PopularListItem> result = new List<MediaFormatHelper.PopularListItem>();
            // The result follows the order shown, which is the order the user arranged.
            foreach (MediaFormatHelper.PopularListItem item in itemsList.Items)
                result.Add(item);
            return result;
        }

        /// <summary>Replaces the entries shown.</summary>
        public void UpdatePopularList(IList<MediaFormatHelper.PopularListItem> items)
        {
            itemsList.BeginUpdate();
            itemsList.Items.Clear();
            // Null entries are skipped. Afterwards the first entry is selected and the buttons
            // match the new selection.
            if (items != null)
            {
                foreach (MediaFormatHelper.PopularListItem item in items)
                {
                    if (item != null)
                        itemsList.Items.Add(item);
                }
            }
            itemsList.EndUpdate();
            if (itemsList.Items.Count > 0)
                itemsList.SelectedIndex = 0;
            UpdateButtons();
        }

        private void MoveSelected(int offset)
        {
            int index = itemsList.SelectedIndex;
            // Example: with 4 entries and the last (3) selected, Down gives target 4, which is not
            // below the count, so nothing moves.
            int target = index + offset;
            if (index < 0 || target < 0 || target >= itemsList.Items.Count)
                return;
            object item = itemsList.Items[index];
            itemsList.Items.RemoveAt(index);
            itemsList.Items.Insert(target, item);
            // Keeps the moved entry selected; the selection change also refreshes the buttons.
            itemsList.SelectedIndex = target;
        }

        private void OnRemoveClick(object sender, EventArgs e)
        {
            int index = itemsList.SelectedIndex;
            if (index < 0)
                return;
            itemsList.Items.RemoveAt(index);
            if (itemsList.Items.Count > 0)
                itemsList.SelectedIndex = Math.Min(index, itemsList.Items.Count - 1);
            UpdateButtons();
        }

        private void OnResetClick(object sender, EventArgs e)
        {
            // The list is reset before the event, so a handler that supplies its own list replaces
            // this one.
            UpdatePopularList(originalItems);
            // Copied to a local before the null check, so the delegate tested is the one called.
            VoidDelegate handler = ResetToDefaultClick;
            if (handler != null)
                handler();
        }

        private void UpdateButtons()
        {
            int index = itemsList.SelectedIndex;
            upButton.Enabled = index > 0;
            // Down is disabled on the last entry, Up on the first, and all three are disabled with
            // no selection.
            downButton.Enabled = index >= 0 && index < itemsList.Items.Count - 1;
            removeButton.Enabled = index >= 0;
        }
    }
}
