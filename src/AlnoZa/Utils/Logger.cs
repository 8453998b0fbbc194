using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Hands out named logs that all write to one file, "&lt;program&gt;.log" in the logs folder of
    /// the program's data folder. The level is the one the options store under the Logger key:
    /// 0 writes nothing, 1 errors, 2 warnings, 3 information, 4 debug and 5 everything.
    /// </summary>
    public static class Logger
    {
        public const int LevelNone = 0;
        public const int LevelError = 1;
        public const int LevelWarning = 2;
        public const int LevelInfo = 3;
        public const int LevelDebug = 4;
        public const int LevelTrace = 5;

        private static readonly object fileLock = new object();
        private static int level = -1;
        private static string logFilePath;

        /// <summary>
        /// The current level. Until it is set, it is read once from the registry (default 5).
        /// </summary>
        public static int Level
        {
            get
            {
                if (level < 0)
                    level = Regedit.ReadInt(false, Programs.DVS_REG_ROOT + "Logger", "LogLevel", LevelTrace);
                return level;
            }
            set { level = value; }
        }

        /// <summary>
        /// The file every log writes to. Set it to write elsewhere.
        /// </summary>
        public static string LogFilePath
        {
            get
            {
                if (logFilePath == null)
                {
                    Assembly entry = Assembly.GetEntryAssembly();
                    string name = entry != null ? entry.GetName().Name : AppDomain.CurrentDomain.FriendlyName;
                    logFilePath = Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.AppData, Programs.LogsSubDirName), FileUtils.MakeSafeName(name) + ".log");
                }
                return logFilePath;
            }
            set { logFilePath = value; }
        }

        public static ILogWriter GetLogger(string name)
        {
            return new FileLogWriter(name);
        }

        internal static void Write(int messageLevel, string name, string message)
        {
            if (messageLevel > Level)
                return;
            string levelName;
            switch (messageLevel)
            {
                case LevelError: levelName = "ERROR"; break;
                case LevelWarning: levelName = "WARN"; break;
                case LevelInfo: levelName = "INFO"; break;
                case LevelDebug: levelName = "DEBUG"; break;
                default: levelName = "TRACE"; break;
            }
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2} {3}: {4}{5}",
                DateTime.Now, Thread.CurrentThread.ManagedThreadId, levelName, name, message, Environment.NewLine);
            lock (fileLock)
            {
                try
                {
                    string path = LogFilePath;
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.AppendAllText(path, line, Encoding.UTF8);
                }
                catch (Exception)
                {
                    // A log that cannot be written must not stop the program.
                }
            }
        }

        private class FileLogWriter : ILogWriter
        {
            private readonly string name;

            public FileLogWriter(string name)
            {
                this.name = name ?? "";
            }

            public bool IsTraceEnabled { get { return Level >= LevelTrace; } }
            public bool IsDebugEnabled { get { return Level >= LevelDebug; } }
            public bool IsInfoEnabled { get { return Level >= LevelInfo; } }
            public bool IsWarningEnabled { get { return Level >= LevelWarning; } }
            public bool IsErrorEnabled { get { return Level >= LevelError; } }

            public void Trace(string message) { Write(LevelTrace, name, message); }
            public void Debug(string message) { Write(LevelDebug, name, message); }
            public void Info(string message) { Write(LevelInfo, name, message); }
            public void Warning(string message) { Write(LevelWarning, name, message); }
            public void Error(string message) { Write(LevelError, name, message); }
        }
    }
}
