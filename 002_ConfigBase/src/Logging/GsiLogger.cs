using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace ConfigBase.Logging
{
    /// <summary>
    /// The program's logging: hands out NLog loggers and knows the folder of the PC log files.
    /// </summary>
    public sealed class GsiLogger
    {
        private static readonly GsiLogger instance = new GsiLogger();

        private GsiLogger()
        {
        }

        public static GsiLogger Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The folder of the PC log files, as given to InitializeLogging; null before.
        /// </summary>
        internal string LogDirectory { get; private set; }

        public Logger GetLogger(Type type)
        {
            return LogManager.GetLogger(type.FullName);
        }

        /// <summary>
        /// Records the log folder. When NLog has no configuration yet and a log file name is given,
        /// lines go to logFileName.log in logDirectory; an empty name keeps the configuration in force.
        /// </summary>
        public void InitializeLogging(string logFileName, string configFile, string logDirectory)
        {
            LogDirectory = logDirectory;

            if (!string.IsNullOrEmpty(logFileName) && LogManager.Configuration == null)
            {
                Directory.CreateDirectory(logDirectory);
                var configuration = new LoggingConfiguration();
                configuration.AddRule(LogLevel.Debug, LogLevel.Fatal, new FileTarget("logfile")
                {
                    FileName = Path.Combine(logDirectory, logFileName + ".log"),
                    Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}"
                });
                LogManager.Configuration = configuration;
            }

            GetLogger(typeof(GsiLogger)).Info("InitializeLogging method");
        }

        /// <summary>
        /// Writes out what is buffered and closes the log files.
        /// </summary>
        public void ShutdownLogger()
        {
            LogManager.Shutdown();
        }
    }
}
