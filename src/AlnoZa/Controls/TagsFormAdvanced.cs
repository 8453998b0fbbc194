/*
 * Edits the tags of a batch of files on copies, one per list entry. Each time the selection
 * changes, the fields of the old entry are written back to its copy and the new entry's copy is
 * loaded. On OK the copies' tag fields are copied onto the caller's objects by index, and the
 * playlist options go into a new state object. Update can fill the shown entry from recognised
 * tags while the dialog is open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.Controls
{
    /// <summary>
    /// The tags editor: lists the files about to be converted and lets the user edit the tags of
    /// each (title, artist, album, genre, year, track, comment, cover picture) and, for a
    /// playlist, the options that apply to all of its files. The files' tags change only on OK.
    /// </summary>
    public class TagsFormAdvanced : Form
    {
        private readonly ListBox filesList;
        private readonly TextBox titleBox, artistBox, albumBox, genreBox, yearBox, commentBox;
        private readonly NumericUpDown trackBox;
        private readonly CheckBox attachPictureBox, autoNumberBox, useYearBox, useTitleBox;
        private readonly GroupBox playlistGroup;
        private readonly Button okButton;
        /// <summary>
        /// Copies of the caller's infos, in the same order as the list entries; the fields are
        /// stored into these, and they reach the caller only on OK.
        /// </summary>
        private readonly List<ConversionInfo> edited = new List<ConversionInfo>();
        /// <summary>
        /// Index in edited whose values the fields show, or -1 when none; StoreFile writes the
        /// fields back to this index before it changes.
        /// </summary>
        private int shownIndex = -1;

        public TagsFormAdvanced()
        {
            Text = "Tags";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(560, 360);

            filesList = new ListBox { Location = new Point(12, 12), Size = new Size(200, 300), IntegralHeight = false };
            // Selecting another entry stores the fields into the previous copy before loading the
            // new one.
            filesList.SelectedIndexChanged += (s, e) => ShowFile(filesList.SelectedIndex);
            Controls.Add(filesList);

            // Each row is 28 px below the one before. Title is at 12, the Track row at 152,
            // Comment at 180 and the picture box at 208, so the group starts at 236 and ends at
            // 320, just above the buttons at 324.
            int y = 12;
            titleBox = AddField("Title:", ref y);
            artistBox = AddField("Artist:", ref y);
            albumBox = AddField("Album:", ref y);
            genreBox = AddField("Genre:", ref y);
            yearBox = AddField("Year:", ref y);
            Controls.Add(new Label { Location = new Point(224, y + 3), Size = new Size(70, 18), Text = "Track:" });
            trackBox = new NumericUpDown { Location = new Point(300, y), Size = new Size(70, 20), Minimum = 0, Maximum = 9999 };
            Controls.Add(trackBox);
            y += 28;
            commentBox = AddField("Comment:", ref y);
            attachPictureBox = new CheckBox { Location = new Point(300, y), Size = new Size(248, 20), Text = "Attach the cover picture" };
            Controls.Add(attachPictureBox);
            y += 28;

            playlistGroup = new GroupBox { Location = new Point(224, y), Size = new Size(324, 84), Text = "All files of the playlist" };
            autoNumberBox = new CheckBox { Location = new Point(10, 18), Size = new Size(300, 20), Text = "Number the tracks automatically" };
            useYearBox = new CheckBox { Location = new Point(10, 38), Size = new Size(300, 20), Text = "Write the current year" };
            useTitleBox = new CheckBox { Location = new Point(10, 58), Size = new Size(300, 20), Text = "Use the video title as title" };
            playlistGroup.Controls.AddRange(new Control[] { autoNumberBox, useYearBox, useTitleBox });
            Controls.Add(playlistGroup);

            okButton = new Button { Location = new Point(384, 324), Size = new Size(80, 26), Text = "OK", DialogResult = DialogResult.OK };
            Button cancelButton = new Button { Location = new Point(468, 324), Size = new Size(80, 26), Text = "Cancel", DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// Adds a caption and a text box on row y and moves y down to the next row.
        /// </summary>
        private TextBox AddField(string caption, ref int y)
        {
            Controls.Add(new Label { Location = new Point(224, y + 3), Size = new Size(70, 18), Text = caption });
            TextBox box = new TextBox { Location = new Point(300, y), Size = new Size(248, 20) };
            Controls.Add(box);
            y += 28;
            return box;
        }

        /// <summary>
        /// Shows the editor for the given files. On OK the edited tags are written into
        /// <paramref name="infos"/> and <paramref name="newState"/> holds the playlist options
        /// (null when <paramref name="state"/> is null, i.e. not a playlist); returns whether OK was chosen.
        /// </summary>
        /// <param name="convertOnOk">The files are converted after OK: the button says so.</param>
        public bool ShowModal(IWin32Window owner, IList<ConversionInfo> infos, out TagsFormStateData newState, TagsFormStateData state, bool convertOnOk)
        {
            // Set first, so Cancel and the non-playlist case both leave it null.
            newState = null;
            okButton.Text = convertOnOk ? "Convert" : "OK";
            edited.Clear();
            filesList.Items.Clear();
            // Cleared before the first selection, so ShowFile's StoreFile does not write the text
            // left from an earlier call into the new copies.
            shownIndex = -1;
            foreach (ConversionInfo info in infos)
            {
                // Edits go into copies, so Cancel leaves the caller's objects untouched.
                edited.Add(new ConversionInfo(info));
                filesList.Items.Add(string.IsNullOrEmpty(info.Title) ? "(no title)" : info.Title);
            }
            playlistGroup.Visible = state != null;
            if (state != null)
            {
                autoNumberBox.Checked = state.AutoNumberTracks;
                useYearBox.Checked = state.UseYear;
                useTitleBox.Checked = state.UseTitle;
            }
            // The list was just cleared, so setting index 0 changes the selection and ShowFile(0)
            // runs; an empty list goes through ShowFile(-1), which disables the fields.
            if (filesList.Items.Count > 0)
                filesList.SelectedIndex = 0;
            else
                ShowFile(-1);

            if (ShowDialog(owner) != DialogResult.OK)
                return false;

            // The shown file's last edits are still only in the controls, so they are stored
            // before copying.
            StoreFile();
            // Pairs files by position and stops at the shorter list; only the tag fields are
            // copied, and every other property of the caller's objects is left as it was.
            for (int i = 0; i < infos.Count && i < edited.Count; i++)
            {
                ConversionInfo target = infos[i], source = edited[i];
                target.Title = source.Title;
                target.Artist = source.Artist;
                target.Album = source.Album;
                target.Genre = source.Genre;
                target.Year = source.Year;
                target.Track = source.Track;
                target.Comment = source.Comment;
                target.AttachPicture = source.AttachPicture;
                target.ArtworkFileName = source.ArtworkFileName;
            }
            if (state != null)
            {
                // A copy, so the caller's state is unchanged; only the three playlist options are
                // overwritten.
                newState = new TagsFormStateData(state);
                newState.AutoNumberTracks = autoNumberBox.Checked;
                newState.UseYear = useYearBox.Checked;
                newState.UseTitle = useTitleBox.Checked;
            }
            return true;
        }

        /// <summary>Puts recognised tags into the fields of the file shown; they are kept if the user confirms.</summary>
        public void Update(TagsInfo tags)
        {
            // Does nothing when no file is shown. Empty tag values leave their field as it is, and
            // the comment is never touched.
            if (tags == null || shownIndex < 0)
                return;
            if (!string.IsNullOrEmpty(tags.Title)) titleBox.Text = tags.Title;
            if (!string.IsNullOrEmpty(tags.Artist)) artistBox.Text = tags.Artist;
            if (!string.IsNullOrEmpty(tags.Album)) albumBox.Text = tags.Album;
            if (!string.IsNullOrEmpty(tags.Genre)) genreBox.Text = tags.Genre;
            if (!string.IsNullOrEmpty(tags.Year)) yearBox.Text = tags.Year;
            // A track above the NumericUpDown maximum is capped, e.g. 12000 becomes 9999.
            if (tags.Track > 0) trackBox.Value = Math.Min(trackBox.Maximum, tags.Track);
            if (!string.IsNullOrEmpty(tags.ArtworkFileName))
            {
                // No field shows the artwork file, so it goes straight into the shown copy;
                // checking the box makes sure it is attached.
                edited[shownIndex].ArtworkFileName = tags.ArtworkFileName;
                attachPictureBox.Checked = true;
            }
        }

        private void ShowFile(int index)
        {
            // Stores the current file first, so switching entries never loses edits.
            StoreFile();
            shownIndex = index;
            bool any = index >= 0 && index < edited.Count;
            // For an out-of-range index the fields keep their old text but are disabled, and
            // StoreFile ignores them.
            foreach (Control control in new Control[] { titleBox, artistBox, albumBox, genreBox, yearBox, commentBox, trackBox, attachPictureBox })
                control.Enabled = any;
            if (!any)
                return;
            ConversionInfo info = edited[index];
            titleBox.Text = info.Title ?? "";
            artistBox.Text = info.Artist ?? "";
            albumBox.Text = info.Album ?? "";
            genreBox.Text = info.Genre ?? "";
            yearBox.Text = info.Year ?? "";
            commentBox.Text = info.Comment ?? "";
            // NumericUpDown throws when Value is outside Minimum..Maximum, so the track is clamped
            // first, e.g. -1 becomes 0.
            trackBox.Value = Math.Max(trackBox.Minimum, Math.Min(trackBox.Maximum, info.Track));
            attachPictureBox.Checked = info.AttachPicture;
        }

        private void StoreFile()
        {
            if (shownIndex < 0 || shownIndex >= edited.Count)
                return;
            ConversionInfo info = edited[shownIndex];
            info.Title = titleBox.Text;
            info.Artist = artistBox.Text;
            info.Album = albumBox.Text;
            info.Genre = genreBox.Text;
            info.Year = yearBox.Text;
            info.Comment = commentBox.Text;
            info.Track = (int)trackBox.Value;
            info.AttachPicture = attachPictureBox.Checked;
            // The list entry follows a changed, non-empty title; an emptied title keeps the old
            // caption.
            if (shownIndex < filesList.Items.Count && !string.IsNullOrEmpty(info.Title) && (string)filesList.Items[shownIndex] != info.Title)
                filesList.Items[shownIndex] = info.Title;
        }
    }
}
