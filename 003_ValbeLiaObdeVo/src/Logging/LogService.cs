using System;
using System.Diagnostics;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace ValbeLia.ObdeVo.Logging
{
    /// <summary>
    /// Sets up the logging of the program.
    /// </summary>
    public static class LogService
    {
        /// <summary>
        /// Makes NLog write into the file <paramref name="logFileName"/>.log in
        /// <paramref name="logDirectory"/>, which is created when missing. Runs at the program's
        /// start, so a failure is traced and not thrown.
        /// </summary>
        public static void ConfigureLogging(string logDirectory, string logFileName)
        {
            try
            {
                Directory.CreateDirectory(logDirectory);

                var fileTarget = new FileTarget("logfile")
                {
                    FileName = Path.Combine(logDirectory, logFileName + ".log"),
                    Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}",
                };

                var configuration = new LoggingConfiguration();
                configuration.AddRule(LogLevel.Debug, LogLevel.Fatal, fileTarget);
                LogManager.Configuration = configuration;

                LogManager.GetCurrentClassLogger().Info("ConfigureLogging method");
            }
            catch (Exception exception)
            {
                Trace.WriteLine("ConfigureLogging failed: " + exception.Message);
            }
        }
    }
}
