using System.Windows.Forms;

namespace AlnoZa.Controls
{
    /// <summary>
    /// The text box of a list filter: the owner filters on TextChanged; Escape clears the text.
    /// </summary>
    public class SearchTextBox : TextBox
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape && TextLength > 0)
            {
                Clear();
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
