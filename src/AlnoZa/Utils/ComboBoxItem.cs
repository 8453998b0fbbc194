namespace AlnoZa.Utils
{
    /// <summary>
    /// An entry of a combo box: the object it stands for and the text shown for it.
    /// </summary>
    public class ComboBoxItem<T>
    {
        public ComboBoxItem(T value, string text)
        {
            Value = value;
            Text = text;
        }

        public T Value { get; set; }

        public string Text { get; set; }

        public override string ToString()
        {
            return Text ?? "";
        }
    }
}
