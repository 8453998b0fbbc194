using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;

namespace AlnoZa.Utils
{
    /// <summary>
    /// The program's settings: a dictionary of named values with typed getters. A setting
    /// registered with addStorableValue is one that is saved: it starts from the value the reader
    /// (if any) has saved, or else from its default, and WriteTo/ReadFrom store and load all of
    /// them in a registry key. Other values live in memory only. Values read under another type
    /// than they were stored with are converted ("1" reads as true and as 1).
    /// </summary>
    public class PropsProvider : IPropsCache, IPropsSaveToHelper
    {
        private readonly object syncRoot = new object();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<string, object> defaults = new Dictionary<string, object>();
        private readonly List<string> storableKeys = new List<string>();
        private readonly IPropsReader reader;

        public PropsProvider()
            : this((IPropsReader)null)
        {
        }

        public PropsProvider(IPropsReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// The names of the saved settings, in the order they were registered.
        /// </summary>
        public IList<string> StorableKeys
        {
            get
            {
                lock (syncRoot)
                    return storableKeys.ToArray();
            }
        }

        public void addStorableValue(string key, object defaultValue)
        {
            lock (syncRoot)
            {
                if (!storableKeys.Contains(key))
                    storableKeys.Add(key);
                defaults[key] = defaultValue;
                if (values.ContainsKey(key))
                    return;
                object saved = reader != null ? reader.ReadValue(key) : null;
                values[key] = saved != null ? ConvertLike(saved, defaultValue) : defaultValue;
            }
        }

        public void set(string key, object value)
        {
            lock (syncRoot)
                values[key] = value;
        }

        public void set(string key, string value)
        {
            set(key, (object)value);
        }

        public void set(string key, int value)
        {
            set(key, (object)value);
        }

        public bool containsKey(string key)
        {
            lock (syncRoot)
                return values.ContainsKey(key);
        }

        public bool getBool(string key)
        {
            return get(key, false);
        }

        public int getInt(string key)
        {
            return get(key, 0);
        }

        /// <summary>
        /// The value as text; "" when it is not set.
        /// </summary>
        public string getString(string key)
        {
            return get(key, "") ?? "";
        }

        /// <summary>
        /// The value as the settings file writes it: invariant culture, dates round-trip.
        /// </summary>
        public string getAsString(string key)
        {
            object value;
            lock (syncRoot)
                values.TryGetValue(key, out value);
            return ToStoredString(value);
        }

        /// <summary>
        /// The value under the given type's name of the key, or "" when it is not set.
        /// </summary>
        public string SafeGet(object key)
        {
            return key == null ? "" : getString(key.ToString());
        }

        public T get<T>(string key)
        {
            return get(key, default(T));
        }

        /// <summary>
        /// The value converted to T, or defaultValue when it is not set or cannot be converted.
        /// </summary>
        public T get<T>(string key, T defaultValue)
        {
            object value;
            lock (syncRoot)
            {
                if (!values.TryGetValue(key, out value))
                    return defaultValue;
            }
            if (value is T)
                return (T)value;
            object converted = Convert(value, typeof(T));
            return converted != null ? (T)converted : defaultValue;
        }

        public T Get<T>(string key, T defaultValue)
        {
            return get(key, defaultValue);
        }

        public bool GetBool(string key)
        {
            return getBool(key);
        }

        public int GetInt(string key)
        {
            return getInt(key);
        }

        public string GetString(string key)
        {
            return getString(key);
        }

        public bool ContainsKey(string key)
        {
            return containsKey(key);
        }

        internal Dictionary<string, object> CopyValues()
        {
            lock (syncRoot)
                return new Dictionary<string, object>(values);
        }

        /// <summary>
        /// Loads every saved setting that the key holds a value for.
        /// </summary>
        public void ReadFrom(RegistryKey key)
        {
            foreach (string name in StorableKeys)
            {
                object saved = key.GetValue(name);
                if (saved == null)
                    continue;
                lock (syncRoot)
                    values[name] = ConvertLike(saved, defaults[name]);
            }
        }

        /// <summary>
        /// Writes every saved setting that has a value into the key.
        /// </summary>
        public void WriteTo(RegistryKey key)
        {
            foreach (string name in StorableKeys)
            {
                object value;
                lock (syncRoot)
                {
                    if (!values.TryGetValue(name, out value) || value == null)
                        continue;
                }
                if (value is DateTime)
                    value = ToStoredString(value);
                Regedit.SetKeyValue(key, name, value);
            }
        }

        private static object ConvertLike(object value, object model)
        {
            if (model == null || value.GetType() == model.GetType())
                return value;
            return Convert(value, model.GetType()) ?? value;
        }

        private static string ToStoredString(object value)
        {
            if (value == null)
                return "";
            if (value is DateTime)
                return ((DateTime)value).ToString("o", CultureInfo.InvariantCulture);
            if (value is bool)
                return (bool)value ? "1" : "0";
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts between the types settings are kept in; null when it cannot.
        /// </summary>
        private static object Convert(object value, Type type)
        {
            if (value == null)
                return null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                if (target == typeof(string))
                    return ToStoredString(value);
                string text = value as string;
                if (target == typeof(bool))
                {
                    if (text != null)
                    {
                        double number;
                        if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                            return number != 0;
                        return FormattingFunctions.IsTrueValue(text);
                    }
                    return System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
                }
                if (target.IsEnum)
                {
                    if (text != null)
                    {
                        long number;
                        if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                            return Enum.Parse(target, text, true);
                        return Enum.ToObject(target, number);
                    }
                    return Enum.ToObject(target, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                if (target == typeof(DateTime))
                {
                    if (text != null)
                        return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    return new DateTime(System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                if (value is bool)
                    value = (bool)value ? 1 : 0;
                else if (value is Enum)
                    value = System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
                return System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// A copy of all the values a settings store holds at the moment it is made.
    /// </summary>
    public class PropsBuffer
    {
        private readonly Dictionary<string, object> values;

        public PropsBuffer(PropsProvider provider)
        {
            values = provider.CopyValues();
        }
    }

    /// <summary>
    /// Reads saved settings from a registry key, for PropsProvider's constructor.
    /// </summary>
    public class RegistryPropsReader : IPropsReader
    {
        private readonly RegistryKey key;

        public RegistryPropsReader(RegistryKey key)
        {
            this.key = key;
        }

        public object ReadValue(string name)
        {
            return key == null ? null : key.GetValue(name);
        }
    }
}
