namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// The program's own properties (its title, paths, option flags, the extender to load), read
    /// by key.
    /// </summary>
    public interface IPropMan
    {
        /// <summary>The value of key as text, or null when there is none.</summary>
        string this[string key] { get; }

        bool ContainsKey(string key);

        object GetObject(string key);

        /// <summary>
        /// A new object of the type whose name the property key holds, or null when the key or
        /// the type is missing.
        /// </summary>
        object GetCodeObject(string key);
    }
}
