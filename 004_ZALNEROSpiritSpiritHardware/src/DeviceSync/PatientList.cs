/*
 * Keeps an in-memory list of Patient objects that mirrors the patient directories under the local
 * user data folder. Clients reloads from disk whenever ListChanged is set. The flag starts true,
 * is cleared by Load and is set again by RemovePatient, so the first read always scans the folder.
 * NewPatient creates its directory at once, which is why Save does nothing; Swap and SaveClients
 * throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.GeneralHardware.DeviceSync;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    internal class PatientList : IPatientList
    {
        private readonly IFileHandler fileHandler;
        private readonly string path;
        private readonly List<IPatient> clients = new List<IPatient>();

        public PatientList(IFileHandler fileHandler)
        {
            this.fileHandler = fileHandler;
            path = fileHandler.GetFolderPath(DirectoryLocation.LocalUserDataPath);
            ListChanged = true;
        }


        public void Load()
        {
            clients.Clear();
            clients.AddRange(ReadClients());
            ListChanged = false;
        }

        public void Save()
        {
            // do nothing, clients saves themselves
        }

        /// <summary>
        /// Only the GUID, names and id reach the Patient; address, zip, birth date, phone and
        /// isFemale are dropped. The new patient is added without setting ListChanged.
        /// </summary>
        public IPatient NewPatient(Guid guid, string firstName, string lastName, string address, string zip,
            DateTime birthDate, string phone, string id, bool? isFemale)
        {
            var client = new Patient(path, guid, firstName, lastName, id, fileHandler);
            clients.Add(client);
            client.Save();
            return client;
        }

        public IPatient NewPatient(Guid guid, string firstName, string lastName, string address, string zip,
            DateTime birthDate, string phone, string id)
        {
            return NewPatient(guid, firstName, lastName, address, zip, birthDate, phone, id, null);
        }

        /// <summary>
        /// The directory is deleted only for Patient instances. Setting ListChanged makes the next
        /// Clients read rescan the disk.
        /// </summary>
        public void RemovePatient(IPatient patient)
        {
            clients.Remove(patient);
            (patient as Patient)?.Delete();
            ListChanged = true;
        }

        public void Swap(int patient1Index, int patient2Index)
        {
            throw new System.NotSupportedException();
        }

        public IPatient this[int index] => clients[index];

        public bool ListChanged { get; set; }

        /// <summary>
        /// Deletes every Patient directory and empties the list, but leaves ListChanged as it was.
        /// </summary>
        public void DeleteSessions()
        {
            foreach (var c in clients.OfType<Patient>())
            {
                c.Delete();
            }
            clients.Clear();
        }

        public void SaveClients(IEnumerable<IPatient> clientsToSave)
        {
            throw new System.NotSupportedException();
        }

        public IEnumerable<IPatient> Clients
        {
            get
            {
                if (ListChanged)
                    Load();
                return clients;
            }
        }

        /// <summary>
        /// Each returned name is appended to path, so path must end with a separator. Names that
        /// split into fewer than three parts are skipped, while a non-GUID fourth part makes the
        /// Patient constructor throw out of Load.
        /// </summary>
        private IEnumerable<IPatient> ReadClients()
        {
            var paths = fileHandler.GetDirectoryNames(path).ToList();
            foreach (var s in paths)
            {
                var ids = Patient.GetIdsFromPath(path + s);
                if (ids != null)
                    yield return new Patient(path + s, ids, fileHandler);
            }
        }
    }
}
