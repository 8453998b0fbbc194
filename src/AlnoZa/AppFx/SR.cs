using System.Collections.Generic;

namespace AlnoZa.AppFx.Resources
{
    /// <summary>
    /// The framework's own texts, by name.
    /// </summary>
    public static class SR
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            { "SelectFormat", "Select format" }
        };

        /// <summary>
        /// The text called name; the name itself when there is none.
        /// </summary>
        public static string GetString(string name)
        {
            string text;
            return Texts.TryGetValue(name, out text) ? text : name;
        }
    }
}
