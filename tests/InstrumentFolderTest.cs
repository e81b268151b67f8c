/*
 * Base for tests that need an instrument folder. Each test instance creates a fresh temp folder
 * and points the FolderInstrument setting variable at it. Dispose restores the earlier value and
 * deletes the folder.
 */
using System;
using System.IO;
using Stubs.Instrument;
using Xunit;
using ZALNERO.Common.GeneralHardware;

namespace Tests
{
    /// <summary>
    /// Makes a temp instrument folder and points SPIRIT_INSTRUMENT_DIR at it while a test runs.
    /// </summary>
    public abstract class InstrumentFolderTest : IDisposable
    {
        protected const int AudioStarPro = 0x4008;
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read by the field initializer, which runs before the constructor overwrites the
        /// variable, so Dispose can put the earlier value back.
        /// </summary>
        private readonly string savedSetting = Environment.GetEnvironmentVariable(FolderInstrument.FolderSetting);

        protected InstrumentFolderTest()
        {
            Directory.CreateDirectory(this.Folder);
            Environment.SetEnvironmentVariable(FolderInstrument.FolderSetting, this.Folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(FolderInstrument.FolderSetting, this.savedSetting);
            Directory.Delete(this.Folder, true);
        }

        protected string InFolder(params string[] parts) => Path.Combine(this.Folder, Path.Combine(parts));

        protected static IGeneralHardware Connected(IGeneralHardware hardware)
        {
            // Connects with argument 0 and fails the test if that returns false.
            Assert.True(hardware.Connect(0));
            return hardware;
        }
    }
}
