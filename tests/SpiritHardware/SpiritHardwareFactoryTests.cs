/*
 * Tests SpiritHardwareFactory.CreateHardware against the folder instrument. Connected AudioStarPro
 * hardware lists its serial, moves files in and out of SD/APP, keeps a clock and sets the
 * instrument's PC control mode, which goes back to Independent on disconnect. Without the folder
 * setting nothing is detected or served. Fit100 hands out a licence that never reports licensed,
 * and id 0x2001 is refused.
 */
using System;
using System.IO;
using System.Text;
using Stubs.Instrument;
using Xunit;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.License;
using ZALNERO.Common.License.Enumerators;
using ZALNERO.Common.UsbCommunication;
using ZALNERO.Spirit.SpiritHardware;
using RemoteMode = ZALNERO.Common.InterfaceRemoteControl.PcControlMode;

namespace Tests.SpiritHardware
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another; these tests rely on the
    /// process-wide folder setting, which one of them clears.
    /// </summary>
    [Collection("Instrument")]
    public class SpiritHardwareFactoryTests : InstrumentFolderTest
    {
        [Fact]
        public void ConnectedInstrumentServesFilesClockAndControlMode()
        {
            Directory.CreateDirectory(Path.Combine(this.Folder, "SD", "APP"));
            File.WriteAllText(Path.Combine(this.Folder, "SD", "APP", "In.txt"), "in");
            var hardware = SpiritHardwareFactory.CreateHardware(AudioStarPro);

            Assert.True(hardware.Connect(0));
            Assert.True(hardware.Connected);
            Assert.Equal(new[] { hardware.Serial }, hardware.DetectedHardware);

            var files = hardware.GetInterface<IFileHandler>();
            // The AppData path maps to SD/APP and is used as a prefix, with the file name appended
            // directly.
            var appData = files.GetFolderPath(DirectoryLocation.AppData);
            Assert.Equal("in", Encoding.UTF8.GetString(files.GetFile(appData + "In.txt")));
            files.SetFile(appData + "Back.txt", Encoding.UTF8.GetBytes("back"));
            Assert.Equal("back", File.ReadAllText(Path.Combine(this.Folder, "SD", "APP", "Back.txt")));

            var clock = hardware.GetInterface<IRealTimeClock>();
            clock.DateTime = new DateTime(2001, 2, 3, 4, 5, 6);
            // The clock keeps running after it is set, so the value read back only has to fall
            // within the following minute.
            Assert.InRange(clock.DateTime, new DateTime(2001, 2, 3, 4, 5, 6), new DateTime(2001, 2, 3, 4, 6, 6));

            // The cast reaches the stub instrument behind the USB communication, so the mode can
            // be read on the device side.
            var instrument = ((UsbCommunication)hardware.GetInterface<ICommunicationControl>().Communication).Instrument;
            Assert.Equal(RemoteMode.Pc, instrument.PcControlMode);
            hardware.GetInterface<IPcControlMode>().PcControlMode = PcControlMode.RemoteControlled;
            Assert.Equal(RemoteMode.RemoteControlled, instrument.PcControlMode);

            hardware.Disconnect();
            Assert.Equal(RemoteMode.Independent, instrument.PcControlMode);
            Assert.False(hardware.Connected);
        }

        [Fact]
        public void WithoutInstrumentConnectFails()
        {
            Environment.SetEnvironmentVariable(FolderInstrument.FolderSetting, null);
            var hardware = SpiritHardwareFactory.CreateHardware(AudioStarPro);

            Assert.Empty(hardware.DetectedHardware);
            Assert.False(hardware.Connect(0));
            Assert.Null(hardware.GetInterface<IFileHandler>());
        }

        [Fact]
        public void EvrovexHandsOutTheDisconnectedLicenceOnly()
        {
            var license = SpiritHardwareFactory.CreateHardware(HardwareId.Fit100).GetInterface<ILicense>();

            Assert.False(license.IsLicensed(default(Types), default(Types)));
            // SetLicenseKey reports success, yet the licence still answers false.
            Assert.True(license.SetLicenseKey("key"));
            Assert.False(license.IsLicensed(default(Types), default(Types)));
            Assert.Null(SpiritHardwareFactory.CreateHardware(AudioStarPro).GetInterface<ILicense>());
        }

        [Fact]
        public void UnknownCompanyIsRefused()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => SpiritHardwareFactory.CreateHardware(0x2001));
        }
    }
}
