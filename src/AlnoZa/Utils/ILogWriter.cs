namespace AlnoZa.Utils
{
    /// <summary>
    /// A named log with levels. The Is*Enabled flags let callers skip building a message that
    /// would not be written.
    /// </summary>
    public interface ILogWriter
    {
        bool IsTraceEnabled { get; }
        bool IsDebugEnabled { get; }
        bool IsInfoEnabled { get; }
        bool IsWarningEnabled { get; }
        bool IsErrorEnabled { get; }

        void Trace(string message);
        void Debug(string message);
        void Info(string message);
        void Warning(string message);
        void Error(string message);
    }
}
