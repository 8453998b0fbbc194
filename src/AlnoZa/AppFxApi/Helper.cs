using System;

namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// Conversions for the enum T.
    /// </summary>
    public static class Helper<T> where T : struct
    {
        /// <summary>
        /// The value that text names (case ignored); an ArgumentException when it names none.
        /// </summary>
        public static T StringToEnum(string text)
        {
            return (T)Enum.Parse(typeof(T), text, true);
        }
    }
}
