using System;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Hides stored passwords: the text's UTF-8 bytes are mixed with the key's bytes and written
    /// as Base64. It keeps a password from being read at a glance in the settings; it is not
    /// encryption.
    /// </summary>
    public static class ecdc
    {
        /// <summary>
        /// encode true turns a password into its stored form; false turns the stored form back.
        /// Empty input, or a stored form that is not valid, gives "".
        /// </summary>
        public static string make(string text, string key, bool encode)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            byte[] keyBytes = Encoding.UTF8.GetBytes(string.IsNullOrEmpty(key) ? "ecdc" : key);
            try
            {
                byte[] data = encode ? Encoding.UTF8.GetBytes(text) : Convert.FromBase64String(text);
                for (int i = 0; i < data.Length; i++)
                    data[i] ^= (byte)(keyBytes[i % keyBytes.Length] + i);
                return encode ? Convert.ToBase64String(data) : new UTF8Encoding(false, true).GetString(data);
            }
            catch (FormatException)
            {
                return "";
            }
            catch (ArgumentException)
            {
                return "";
            }
        }
    }
}
