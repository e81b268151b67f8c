/*
 * Forwards every IPatientList member unchanged to the list passed to the constructor. Reads,
 * saves, removals, swaps and the ListChanged flag all go straight through. The one exception is
 * the nine-argument NewPatient, which calls the eight-argument form instead.
 */
using System;
using System.Collections.Generic;
using ZALNERO.Common.GeneralHardware.DeviceSync;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    public class PatientList1Wrapper : IPatientList
    {
        private readonly IPatientList master;

        public PatientList1Wrapper(IPatientList master)
        {
            this.master = master;
        }

        #region Implementation of IPatientList

        public void Load()
        {
            master.Load();
        }

        public void Save()
        {
            master.Save();
        }

        /// <summary>
        /// Discards isFemale and forwards the remaining arguments through the eight-argument
        /// overload below.
        /// </summary>
        public IPatient NewPatient(Guid guid, string firstName, string lastName, string address, string zip,
            DateTime birthDate, string phone, string id, bool? isFemale)
        {
            return NewPatient(guid, firstName, lastName, address, zip, birthDate, phone, id);
        }

        public IPatient NewPatient(Guid guid, string firstName, string lastName, string address, string zip,
            DateTime birthDate, string phone, string id)
        {
            return master.NewPatient(guid, firstName, lastName, address, zip, birthDate, phone, id);
        }

        public void RemovePatient(IPatient patient)
        {
            master.RemovePatient(patient);
        }

        public void Swap(int patient1Index, int patient2Index)
        {
            master.Swap(patient1Index, patient2Index);
        }

        public IPatient this[int index] => master[index];

        public bool ListChanged
        {
            get { return master.ListChanged; }
            set { master.ListChanged = value; }
        }

        public void DeleteSessions()
        {
            master.DeleteSessions();
        }

        public IEnumerable<IPatient> Clients => master.Clients;

        #endregion
    }
}
