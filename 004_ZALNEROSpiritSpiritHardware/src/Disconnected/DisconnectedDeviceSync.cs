/*
 * Placeholder sync object that acts as its own empty patient list. Reads give null or an empty
 * sequence, and load, save, remove, swap and delete do nothing. Creating a patient returns null.
 * Only the data transfer event does real work, firing when NotifyDataTransferEvent is called.
 */
using System.Collections.Generic;
using ZALNERO.Common.GeneralHardware.DeviceSync;

namespace ZALNERO.Spirit.SpiritHardware.Disconnected
{
    internal class DisconnectedDeviceSync : IDeviceSync, IPatientList
    {
        public IPatientList PatientList => this;

        public ICombinedProtocolList CombinedProtocolList => null;

        public void NotifyDataTransferEvent()
        {
            DataTransferEvent();
        }

        /// <summary>
        /// Starts with an empty handler, so NotifyDataTransferEvent can invoke it without a null
        /// check.
        /// </summary>
        public event DataTransferDelegate DataTransferEvent = () => { };

        public void Load()
        {
        }

        public void Save()
        {
        }

        public IPatient NewPatient(System.Guid guid, string firstName, string lastName, string address, string zip, System.DateTime birthDate, string phone, string id, bool? isFemale)
        {
            return null;
        }

        /// <summary>
        /// The eight-argument overload forwards with isFemale set to null, so it also returns null.
        /// </summary>
        public IPatient NewPatient(System.Guid guid, string firstName, string lastName, string address, string zip, System.DateTime birthDate, string phone, string id)
        {
            return NewPatient(guid, firstName, lastName, address, zip, birthDate, phone, id, null);
        }

        public void RemovePatient(IPatient patient)
        {
        }

        public void Swap(int patient1Index, int patient2Index)
        {
        }

        public IPatient this[int index] => null;

        /// <summary>
        /// Only stored; nothing in this class reads or sets it.
        /// </summary>
        public bool ListChanged { get; set; }

        public void DeleteSessions()
        {
        }

        public void SaveClients(IEnumerable<IPatient> clients)
        {
        }

        public IEnumerable<IPatient> Clients
        {
            // yield break makes Clients an empty sequence rather than null.
            get { yield break; }
        }
    }
}
