using System;
using System.Configuration;
using System.IO;

namespace Evmeria.Orpheus.Service.Logging
{
    public enum EventLogEntryType
    {
        Error,
        Information
    }

    /// <summary>
    /// Appends one line per message to the log file named by the LogFile setting of the config in
    /// use.
    /// </summary>
    public static class LogWriter
    {
        private static readonly object fileLock = new object();

        public static void Log(string message, string source, EventLogEntryType type)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["LogFile"]);
            lock (fileLock)
            {
                File.AppendAllText(file, string.Format("{0} {1} {2}: {3}{4}", DateTime.Now, type, source, message, Environment.NewLine));
            }
        }

        public static void LogInfomationMsg(string message, string source)
        {
            Log(message, source, EventLogEntryType.Information);
        }
    }
}
