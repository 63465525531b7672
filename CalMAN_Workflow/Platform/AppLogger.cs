/*
 * Maps each logging category to an NLog level and writes messages and exceptions through one
 * logger named "CalUI". The logger is built once, by the static field's initializer, and if no
 * NLog configuration is loaded by then, it first installs a file rule.
 */
using System;
using NLog;

namespace CalMAN_Workflow
{
    /// <summary>
    /// What a log message is about; each maps to a log level.
    /// </summary>
    public enum LoggingCategory
    {
        Error,
        Internals,
        Developer,
        Debug_Checkpoint
    }

    /// <summary>
    /// The program's log, written through NLog (file CalUI.log beside the program unless an
    /// NLog.config says otherwise).
    /// </summary>
    public static class AppLogger
    {
        private static readonly Logger logger = CreateLogger();

        private static Logger CreateLogger()
        {
            // An existing configuration, such as one from NLog.config, is kept. Only when there is
            // none is a rule added sending Debug through Fatal to the file.
            if (LogManager.Configuration == null)
            {
                var config = new NLog.Config.LoggingConfiguration();
                var file = new NLog.Targets.FileTarget("file") { FileName = "${basedir}/CalUI.log" };
                config.AddRule(LogLevel.Debug, LogLevel.Fatal, file);
                LogManager.Configuration = config;
            }
            return LogManager.GetLogger("CalUI");
        }

        public static void LogMessage(LoggingCategory category, string message)
        {
            LogLevel level;
            // Internals logs at Info; Developer and Debug_Checkpoint fall to Debug.
            switch (category)
            {
                case LoggingCategory.Error:
                    level = LogLevel.Error;
                    break;
                case LoggingCategory.Internals:
                    level = LogLevel.Info;
                    break;
                default:
                    level = LogLevel.Debug;
                    break;
            }
            // The category prefixes the text, e.g. "[Internals] started".
            logger.Log(level, "[" + category + "] " + message);
        }

        public static void WriteExceptionMessage(Exception exception)
        {
            // A null exception is logged with an empty message instead of being dereferenced.
            logger.Error(exception, exception == null ? string.Empty : exception.Message);
        }
    }
}
