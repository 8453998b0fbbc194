/*
 * Wraps one registry key of a chosen hive, opened lazily by the instance methods and kept open
 * until Close or the next Open, and adds static one-shot reads and writes under the current-user
 * or local-machine hive. Key paths lose leading and trailing backslashes. Instance reads fall back
 * to defaults when the key cannot be opened, while SetValue throws; the static calls catch every
 * error. All writes go through SetKeyValue, which picks the registry value kind from the value's
 * type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;

namespace AlnoZa.Utils
{
    /// <summary>
    /// One registry key, opened on demand, plus static one-call reads and writes. A missing key
    /// or value reads as the given default; nothing here throws for a key that is not there.
    /// </summary>
    public class Regedit
    {
        /// <summary>
        /// GetRoot maps any value outside these four to the current-user hive.
        /// </summary>
        public enum HKEY
        {
            HKEY_CLASSES_ROOT,
            HKEY_CURRENT_USER,
            HKEY_LOCAL_MACHINE,
            HKEY_USERS
        }

        private readonly HKEY hive;
        private readonly string keyPath;
        private readonly bool createIfMissing;
        /// <summary>
        /// Null until Open succeeds; the instance methods open it on first use and then reuse it,
        /// so the access mode comes from whichever call opened it first: a key opened by GetValue
        /// stays read-only until Open(true) reopens it.
        /// </summary>
        private RegistryKey key;

        public Regedit(string keyPath)
            : this(HKEY.HKEY_CURRENT_USER, keyPath, false)
        {
        }

        /// <summary>
        /// Same as the hive-first constructor with the first two arguments swapped.
        /// </summary>
        public Regedit(string keyPath, HKEY hive, bool createIfMissing)
            : this(hive, keyPath, createIfMissing)
        {
        }

        public Regedit(HKEY hive, string keyPath, bool createIfMissing)
        {
            this.hive = hive;
            this.keyPath = NormalizePath(keyPath);
            this.createIfMissing = createIfMissing;
        }

        /// <summary>
        /// Opens the key, creating it first when the object was made to create it. Returns false
        /// when the key is missing or cannot be opened with the asked access.
        /// </summary>
        public bool Open(bool writable)
        {
            // Closing first lets Open switch the same object between read-only and writable
            // access.
            Close();
            try
            {
                RegistryKey root = GetRoot(hive);
                key = root.OpenSubKey(keyPath, writable);
                if (key == null && createIfMissing)
                    key = root.CreateSubKey(keyPath);
            }
            catch (Exception)
            {
                // Missing rights or other registry errors leave the key unopened, so the result is
                // false instead of an exception.
                key = null;
            }
            return key != null;
        }

        public void Close()
        {
            if (key != null)
            {
                key.Close();
                key = null;
            }
        }

        public object GetValue(string name, object defaultValue)
        {
            if (key == null && !Open(false))
                return defaultValue;
            return key.GetValue(name, defaultValue);
        }

        public void SetValue(string name, object value)
        {
            if (key == null && !Open(true))
                throw new InvalidOperationException("Registry key cannot be opened: " + keyPath);
            SetKeyValue(key, name, value);
        }

        public bool IsValueExists(string name)
        {
            if (key == null && !Open(false))
                return false;
            // Any stored value, including an empty string, reads back as non-null, so only an
            // absent value gives false.
            return key.GetValue(name) != null;
        }

        public void DeleteValue(string name, bool throwOnMissingValue)
        {
            if (key == null && !Open(true))
            {
                // Only the case of a key that cannot be opened is handled here; a missing value in
                // an open key is left to RegistryKey.DeleteValue with the same flag.
                if (throwOnMissingValue)
                    throw new ArgumentException("Registry key cannot be opened: " + keyPath);
                return;
            }
            key.DeleteValue(name, throwOnMissingValue);
        }

        public IList<string> GetSubkeyNames()
        {
            if (key == null && !Open(false))
                return new List<string>();
            return new List<string>(key.GetSubKeyNames());
        }

        public static string ReadString(bool localMachine, string keyPath, string name, string defaultValue)
        {
            object value = ReadValue(localMachine, keyPath, name);
            // Every value kind is returned through ToString, so a DWORD 1 reads as "1".
            return value != null ? value.ToString() : defaultValue;
        }

        public static int ReadInt(bool localMachine, string keyPath, string name, int defaultValue)
        {
            object value = ReadValue(localMachine, keyPath, name);
            // A DWORD comes back as int; anything else, such as the string "42", is parsed from
            // its text, and text that doesn't parse gives the default.
            if (value is int)
                return (int)value;
            int result;
            if (value != null && int.TryParse(value.ToString(), out result))
                return result;
            return defaultValue;
        }

        /// <summary>
        /// Writes one value, creating the key when needed. Failures are swallowed, as a setting
        /// that cannot be stored must not stop the program.
        /// </summary>
        public static void WriteValue(bool localMachine, string keyPath, string name, object value)
        {
            try
            {
                // CreateSubKey opens the key when it exists and creates the missing path
                // otherwise.
                using (RegistryKey key = GetRoot(localMachine ? HKEY.HKEY_LOCAL_MACHINE : HKEY.HKEY_CURRENT_USER).CreateSubKey(NormalizePath(keyPath)))
                {
                    if (key != null)
                        SetKeyValue(key, name, value);
                }
            }
            catch (Exception)
            {
            }
        }

        private static object ReadValue(bool localMachine, string keyPath, string name)
        {
            try
            {
                using (RegistryKey key = GetRoot(localMachine ? HKEY.HKEY_LOCAL_MACHINE : HKEY.HKEY_CURRENT_USER).OpenSubKey(NormalizePath(keyPath), false))
                {
                    return key != null ? key.GetValue(name) : null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static void SetKeyValue(RegistryKey key, string name, object value)
        {
            // Stores bool as DWORD 1 or 0, int and enums as DWORD, long as QWORD, and everything
            // else as an invariant-culture string, with null written as an empty string.
            if (value is bool)
                key.SetValue(name, (bool)value ? 1 : 0, RegistryValueKind.DWord);
            else if (value is int)
                key.SetValue(name, value, RegistryValueKind.DWord);
            else if (value is long)
                key.SetValue(name, value, RegistryValueKind.QWord);
            else if (value is Enum)
                key.SetValue(name, Convert.ToInt32(value), RegistryValueKind.DWord);
            else
                key.SetValue(name, value == null ? "" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture), RegistryValueKind.String);
        }

        private static RegistryKey GetRoot(HKEY hive)
        {
            switch (hive)
            {
                case HKEY.HKEY_CLASSES_ROOT: return Registry.ClassesRoot;
                case HKEY.HKEY_LOCAL_MACHINE: return Registry.LocalMachine;
                case HKEY.HKEY_USERS: return Registry.Users;
                default: return Registry.CurrentUser;
            }
        }

        private static string NormalizePath(string keyPath)
        {
            // Null becomes an empty path, and \Software\App\ becomes Software\App, as OpenSubKey
            // takes paths relative to the hive.
            return (keyPath ?? "").Trim('\\');
        }
    }
}
