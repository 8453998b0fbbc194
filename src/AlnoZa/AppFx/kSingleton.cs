using AlnoZa.Utils;

namespace AlnoZa.AppFx
{
    /// <summary>
    /// The program's one settings store, for code that has no reference to the main window. The
    /// main window (DvsMain) sets it when it is created.
    /// </summary>
    public static class kSingleton
    {
        public static PropsProvider settingsProvider;
    }
}
