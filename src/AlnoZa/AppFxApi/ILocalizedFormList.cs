namespace AlnoZa.AppFxApi
{
    /// <summary>
    /// The program's open forms that follow its user interface language.
    /// </summary>
    public interface ILocalizedFormList
    {
        /// <summary>The culture name in use, such as "en-US".</summary>
        string CurrentCulture { get; }

        /// <summary>Switches every listed form to the culture.</summary>
        void ApplyCultureForAll(string cultureName);

        /// <summary>Stores the culture in use, so the next start uses it.</summary>
        void WriteCurrentCulture();
    }
}
