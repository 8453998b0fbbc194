namespace AlnoZa.Utils
{
    /// <summary>
    /// A store of named values that a parser fills.
    /// </summary>
    public interface IPropsCache
    {
        void set(string key, string value);

        void set(string key, int value);
    }

    /// <summary>
    /// Where a settings store takes the saved value of a setting from when the setting is
    /// registered. ReadValue gives null for a setting never saved.
    /// </summary>
    public interface IPropsReader
    {
        object ReadValue(string key);
    }

    /// <summary>
    /// Registers a setting that is saved and loaded, with its default value.
    /// </summary>
    public interface IPropsSaveToHelper
    {
        void addStorableValue(string key, object defaultValue);
    }
}
