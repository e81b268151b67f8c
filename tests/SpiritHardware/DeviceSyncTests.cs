/*
 * Tests the folder-based DeviceSync over a connected instrument's file handler, which keeps each
 * patient in an SD/Data folder named from first name, last name, id and unique id joined by
 * underscores. A FolderSync built with an instrument IDeviceSync relays that sync's data-transfer
 * events and shares its patient list. One built from the file handler alone saves and loads
 * patients with their session files.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.GeneralHardware.DeviceSync;
using ZALNERO.Spirit.SpiritHardware;
using ZALNERO.Spirit.SpiritHardware.DeviceSync;
using FolderSync = ZALNERO.Spirit.SpiritHardware.DeviceSync.DeviceSync;

namespace Tests.SpiritHardware
{
    [Collection("Instrument")]
    public class DeviceSyncTests : InstrumentFolderTest
    {
        public DeviceSyncTests()
        {
            // xUnit builds a new instance for each test, so SD/Data exists before every test
            // creates patient folders in it.
            Directory.CreateDirectory(this.InFolder("SD", "Data"));
        }

        [Fact]
        public void FolderSyncRelaysTheInstrumentSyncAndSharesItsPatients()
        {
            var hardware = Connected(SpiritHardwareFactory.CreateHardware(AudioStarPro));
            var instrumentSync = hardware.GetInterface<IDeviceSync>();
            var sync = new FolderSync(hardware.GetInterface<IFileHandler>(), instrumentSync);
            var transfers = 0;
            sync.DataTransferEvent += () => transfers++;

            // The event is raised on the instrument sync, not on the folder sync, so a count of
            // one shows the relay.
            instrumentSync.NotifyDataTransferEvent();
            var patient = sync.PatientList.NewPatient(Guid.NewGuid(), "Ann", "Lee", "", "", DateTime.Today, "", "17", true);

            Assert.Equal(1, transfers);
            Assert.True(Directory.Exists(this.InFolder("SD", "Data", "Ann_Lee_17_" + patient.UniqueId)));
            Assert.Equal(patient.UniqueId, Assert.Single(instrumentSync.PatientList.Clients).UniqueId);
        }

        [Fact]
        public void PatientWithSessionsSurvivesSaveAndLoad()
        {
            var files = Connected(SpiritHardwareFactory.CreateHardware(AudioStarPro)).GetInterface<IFileHandler>();
            var list = new FolderSync(files).PatientList;
            var guid = Guid.NewGuid();
            list.NewPatient(guid, "Ann-1", "Lee", "", "", DateTime.Today, "", "A/7");
            // The expected folder drops "-1" from the first name and "/" from the id, so "Ann-1"
            // and "A/7" give Ann_Lee_A7_ plus the guid; GetFolderPath's result is used as a prefix
            // with no separator added.
            var folder = files.GetFolderPath(DirectoryLocation.LocalUserDataPath) + "Ann_Lee_A7_" + guid + @"\";
            // File time is the count of 100-nanosecond ticks since 1601 in UTC; session files
            // named by it give their creation date back on load, as the date check below expects.
            var time = new DateTime(2020, 1, 2, 12, 0, 0, DateTimeKind.Utc).ToFileTimeUtc();
            // Two names start with the file time and one does not; only those two are expected
            // back as Spirit sessions with unchanged data.
            foreach (var name in new[] { time + ".xml", time + ".Spirit.xml", "notes.xml" })
            {
                files.SetFile(folder + name, Encoding.UTF8.GetBytes("<Session/>"));
            }

            // A second FolderSync loads from the same file handler, so every value checked below
            // has come through the saved files.
            list.Save();
            var loaded = new FolderSync(files).PatientList;
            loaded.Load();

            var patient = loaded[0];
            Assert.Equal(new object[] { "Ann", "Lee", "A7", guid }, new object[] { patient.FirstName, patient.LastName, patient.Id, patient.UniqueId });
            var sessions = patient.XmlSessions.ToList();
            Assert.Equal(2, sessions.Count);
            Assert.All(sessions, session => Assert.Equal(ModuleId.Spirit, session.ModuleId));
            Assert.All(sessions, session => Assert.Equal(new DateTime(2020, 1, 2), session.CreateDate.Date));
            Assert.All(sessions, session => Assert.Equal("<Session/>", Encoding.UTF8.GetString(session.Data)));
        }

        [Fact]
        public void RemovingAPatientRemovesItsFolder()
        {
            var list = new FolderSync(Connected(SpiritHardwareFactory.CreateHardware(AudioStarPro)).GetInterface<IFileHandler>()).PatientList;
            var kept = list.NewPatient(Guid.NewGuid(), "Ann", "Lee", "", "", DateTime.Today, "", "1");
            // The second patient is removed right after it is created, so only the first patient's
            // folder and list entry remain.
            list.RemovePatient(list.NewPatient(Guid.NewGuid(), "Bob", "Ray", "", "", DateTime.Today, "", "2"));

            Assert.Equal(new[] { "Ann_Lee_1_" + kept.UniqueId }, Directory.GetDirectories(this.InFolder("SD", "Data")).Select(Path.GetFileName));
            Assert.Equal(kept.UniqueId, Assert.Single(list.Clients).UniqueId);
        }

        [Fact]
        public void EvrovexWrapsAnInstrumentSyncWithoutTheNewerNewPatientAndStandsInWithoutOne()
        {
            var evrovex = Connected(SpiritHardwareFactory.CreateHardware(HardwareId.Fit100));
            var sync = evrovex.GetInterface<IDeviceSync>();
            var patient = sync.PatientList.NewPatient(Guid.NewGuid(), "Ann", "Lee", "", "", DateTime.Today, "", "1", true);

            // For Fit100 the served IDeviceSync is the compatibility wrapper, and creating a
            // patient through it still makes the folder.
            Assert.IsType<DeviceSyncCompatibilityWrapper>(sync);
            Assert.True(Directory.Exists(this.InFolder("SD", "Data", "Ann_Lee_1_" + patient.UniqueId)));

            // With SD/Data deleted and the hardware connected again, NewPatient gives null and the
            // list stays empty; AudioStarPro hardware serves no IDeviceSync at all.
            Directory.Delete(this.InFolder("SD", "Data"), true);
            evrovex.Disconnect();
            var disconnected = Connected(evrovex).GetInterface<IDeviceSync>().PatientList;

            Assert.Null(disconnected.NewPatient(Guid.NewGuid(), "Ann", "Lee", "", "", DateTime.Today, "", "1", true));
            Assert.Empty(disconnected.Clients);
            Assert.Null(Connected(SpiritHardwareFactory.CreateHardware(AudioStarPro)).GetInterface<IDeviceSync>());
        }
    }
}
