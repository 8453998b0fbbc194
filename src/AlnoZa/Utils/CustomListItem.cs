using System.Collections.Generic;

namespace AlnoZa.Utils
{
    /// <summary>
    /// One line of text of a <see cref="CustomListItem{T}"/>.
    /// </summary>
    public class CustomListItemRow
    {
        public CustomListItemRow(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// An entry of a list or combo box that shows several rows of text (a name, then details) for
    /// the object it stands for.
    /// </summary>
    public class CustomListItem<T> where T : CustomListItemRow
    {
        private readonly List<T> rows = new List<T>();

        public CustomListItem(object obj, params T[] rows)
        {
            Object = obj;
            this.rows.AddRange(rows);
        }

        /// <summary>The object the entry stands for.</summary>
        public object Object { get; set; }

        public IList<T> Rows
        {
            get { return rows; }
        }

        public T this[int index]
        {
            get { return rows[index]; }
        }

        public override string ToString()
        {
            return rows.Count > 0 ? rows[0].Text : "";
        }
    }
}
