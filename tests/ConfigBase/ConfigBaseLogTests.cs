/*
 * Checks that ConfigBaseLog collects PC log files and instrument log files into one dictionary,
 * passed by ref through both save calls, and that CreateIONICZipFile writes that dictionary to a
 * single zip. The instrument is a folder named by an environment variable and opened through
 * Connection. In the zip, PC logs keep their bare names and instrument files sit under a Device/
 * prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ConfigBase.Events;
using ConfigBase.Helpers;
using ConfigBase.Logging;
using Stubs.Instrument;
using Xunit;

namespace Tests.ConfigBase
{
    [Collection("Instrument")]
    public class ConfigBaseLogTests : InstrumentFolderTest
    {
        [Fact]
        public void PcAndInstrumentLogFilesGoIntoOneZip()
        {
            var pcLogs = Path.Combine(this.Folder, "PC");
            var instrumentLogs = Path.Combine(this.Folder, "Instrument", "SD", "Logs");
            Directory.CreateDirectory(pcLogs);
            Directory.CreateDirectory(instrumentLogs);
            File.WriteAllText(Path.Combine(pcLogs, "ASP.log"), "pc");
            File.WriteAllText(Path.Combine(instrumentLogs, "app.log"), "instrument");
            Environment.SetEnvironmentVariable(FolderInstrument.FolderSetting, Path.Combine(this.Folder, "Instrument"));
            // Points logging at the PC folder; the assertions below expect ASP.log from there to
            // be collected.
            GsiLogger.Instance.InitializeLogging(string.Empty, string.Empty, pcLogs);
            var zip = Path.Combine(pcLogs, "Logs.zip");
            var args = new MessageEventArgs { Successful = true };
            var files = new Dictionary<string, byte[]>();
            var log = new ConfigBaseLog();

            log.SavePcLogFiles(zip, args, ref files);
            using (var device = new Connection(new Handler(true), false))
            {
                Assert.True(device.IsOpen);
                log.SaveDeviceLogFiles(device, zip, args, ref files);
            }

            log.CreateIONICZipFile(zip, files);

            Assert.True(args.Successful);
            var back = ZipHelper.UnzipFile(zip, null);
            Assert.Equal(2, back.Count);
            Assert.Equal("pc", Encoding.UTF8.GetString(back["ASP.log"]));
            // The instrument file keeps its path below the instrument folder, with forward
            // slashes, under Device/.
            Assert.Equal("instrument", Encoding.UTF8.GetString(back["Device/SD/Logs/app.log"]));
        }
    }
}
