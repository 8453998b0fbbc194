using System;
using System.Collections.Generic;
using System.IO;

namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// The program's properties kept in memory, filled by the program at start.
    /// </summary>
    public class PropMan : IPropMan
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public string this[string key]
        {
            get
            {
                object value = GetObject(key);
                return value == null ? null : value.ToString();
            }
            set { SetObject(key, value); }
        }

        public bool ContainsKey(string key)
        {
            lock (values)
                return values.ContainsKey(key);
        }

        public object GetObject(string key)
        {
            object value;
            lock (values)
                return values.TryGetValue(key, out value) ? value : null;
        }

        public void SetObject(string key, object value)
        {
            lock (values)
                values[key] = value;
        }

        /// <summary>
        /// Adds the properties of a key=value file (one a line; blank lines and lines starting
        /// with '#' are skipped). A missing file adds none.
        /// </summary>
        public void Load(string path)
        {
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                if (separator > 0 && !line.TrimStart().StartsWith("#"))
                    SetObject(line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim());
            }
        }

        public object GetCodeObject(string key)
        {
            string typeName = this[key];
            if (string.IsNullOrEmpty(typeName))
                return null;

            Type type = Type.GetType(typeName, false);
            return type == null ? null : Activator.CreateInstance(type);
        }
    }
}
