/*
 * Checks that LogService.ConfigureLogging accepts null arguments without throwing and, given a
 * folder and a name, sends NLog output to a file named after the name in that folder, creating the
 * folder.
 */
using System;
using System.IO;
using NLog;
using ValbeLia.ObdeVo.Logging;
using Xunit;

namespace Tests.ObdeVo
{
    public class LogServiceTests
    {
        [Fact]
        public void LogLinesLandInTheNamedFolder()
        {
            // The program calls this from a static constructor: a bad folder must not throw.
            LogService.ConfigureLogging(null, null);

            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "Logs");
            LogService.ConfigureLogging(folder, "ASP");
            LogManager.GetLogger("LogServiceTests").Info("written after ConfigureLogging");
            // Flushes before reading so buffered lines reach the file.
            LogManager.Flush();

            // Opened with ReadWrite sharing because the logger may still hold the file open.
            using (var reader = new StreamReader(new FileStream(Path.Combine(folder, "ASP.log"),
                FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("written after ConfigureLogging", reader.ReadToEnd());
            }
        }
    }
}
