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
}
