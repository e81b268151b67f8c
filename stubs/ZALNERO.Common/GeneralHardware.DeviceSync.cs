// Stands in for the ZALNERO.Common.GeneralHardware.DeviceSync library: the patient and session
// contracts of the instrument's device sync.
namespace ZALNERO.Common.GeneralHardware.DeviceSync
{
    using System;
    using System.Collections.Generic;

    public delegate void DataTransferDelegate();

    public interface IDeviceSync
    {
        event DataTransferDelegate DataTransferEvent;

        IPatientList PatientList { get; }

        ICombinedProtocolList CombinedProtocolList { get; }

        void NotifyDataTransferEvent();
    }

    public interface IPatientList
    {
        IEnumerable<IPatient> Clients { get; }

        bool ListChanged { get; set; }

        IPatient this[int index] { get; }

        void Load();

        void Save();

        IPatient NewPatient(Guid guid, string firstName, string lastName, string address, string zip, DateTime birthDate, string phone, string id, bool? isFemale);

        IPatient NewPatient(Guid guid, string firstName, string lastName, string address, string zip, DateTime birthDate, string phone, string id);

        void RemovePatient(IPatient patient);

        void Swap(int patient1Index, int patient2Index);

        void DeleteSessions();
    }

    public interface IPatient : IComparable<IPatient>, IComparable
    {
        Guid UniqueId { get; set; }

        string FirstName { get; set; }

        string LastName { get; set; }

        string Address { get; set; }

        string Zip { get; set; }

        DateTime BirthDate { get; set; }

        string Telephone { get; set; }

        string Id { get; set; }

        bool? IsFemale { get; }

        bool HasData { get; }

        bool HasIdentification { get; }

        bool ChangesSaved { get; }

        IList<ICombinedSession> CombinedSessions { get; }

        IEnumerable<IXmlSession> XmlSessions { get; }

        void RemoveCombinedSessions(IEnumerable<ICombinedSession> combinedSessions);

        void DeleteAllSessions();

        void LoadInfo();
    }

    public interface IXmlSession
    {
        ModuleId ModuleId { get; }

        string ProtocolName { get; set; }

        DateTime CreateDate { get; }

        Side Side { get; }

        string Result { get; }

        string[] TestNames { get; }

        string[] TestData { get; }

        byte[] Data { get; }

        void ClearCache();
    }

    public interface ICombinedProtocolList
    {
    }

    public interface ICombinedSession
    {
    }

    /// <summary>
    /// The module that recorded a session.
    /// </summary>
    public enum ModuleId
    {
        Spirit
    }

    /// <summary>
    /// The ear of a session; the project names no value.
    /// </summary>
    public enum Side
    {
    }
}
