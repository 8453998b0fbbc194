namespace AlnoZa.Utils
{
    /// <summary>
    /// A list entry that shows one text and carries another: Name is the value kept, Value the
    /// text shown.
    /// </summary>
    public class NamedStr
    {
        public NamedStr(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            return Value;
        }
    }
}
