using System.Collections.Generic;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Named values a tag recognizer fills in. FindEntry never returns null: a name that was not
    /// filled gives an entry whose value is null.
    /// </summary>
    public class DictHelper
    {
        public class Entry
        {
            private readonly string value;

            public Entry(string key, string value)
            {
                Key = key;
                this.value = value;
            }

            public string Key { get; private set; }

            public string GetValue()
            {
                return value;
            }
        }

        private readonly Dictionary<string, string> entries = new Dictionary<string, string>();

        public int Count
        {
            get { return entries.Count; }
        }

        public void SetValue(string key, string value)
        {
            entries[key] = value;
        }

        public Entry FindEntry(string key)
        {
            string value;
            entries.TryGetValue(key, out value);
            return new Entry(key, value);
        }

        public void Clear()
        {
            entries.Clear();
        }
    }
}
