// Stands in for the instrument's own device sync and its support requests: the instrument keeps its
// patients as folders First_Last_Id_Guid under \SD\Data\ and has a device sync only when that
// folder exists; the support requests tell which methods the instrument's classes have.
namespace Stubs.Instrument
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using ZALNERO.Common.GeneralHardware;
    using ZALNERO.Common.GeneralHardware.Auxiliary;
    using ZALNERO.Common.GeneralHardware.DeviceSync;

    public partial class FolderInstrument : ISupportRequest
    {
        private FolderDeviceSync deviceSync;

        /// <summary>
        /// True when the instrument's class for T has more than overload public methods of the name.
        /// </summary>
        public bool HasMethod<T>(string name, int overload)
        {
            var type = typeof(FolderInstrument).Assembly.GetTypes().FirstOrDefault(t => t.Namespace == typeof(FolderInstrument).Namespace && typeof(T).IsAssignableFrom(t));
            return type != null && type.GetMethods().Count(method => method.Name == name) > overload;
        }

        /// <summary>
        /// The device sync over \SD\Data\, or null when the instrument's folder has no SD\Data.
        /// </summary>
        private IDeviceSync GetDeviceSync()
        {
            var sd = Path.DirectorySeparatorChar + "SD";

            if (!this.fileHandler.GetDirectoryNames(sd).Any(name => string.Equals(name, "Data", StringComparison.OrdinalIgnoreCase)))
            {
                return null;
            }

            return this.deviceSync ?? (this.deviceSync = new FolderDeviceSync(this.fileHandler));
        }
    }

    /// <summary>
    /// The instrument's device sync and patient list. The patient folders keep no sex, so the list
    /// lacks the newer NewPatient overload that takes isFemale.
    /// </summary>
    public class FolderDeviceSync : IDeviceSync, IPatientList
    {
        private readonly IFileHandler files;
        private readonly string root;

        public FolderDeviceSync(IFileHandler files)
        {
            this.files = files;
            this.root = files.GetFolderPath(DirectoryLocation.LocalUserDataPath);
        }

        public event DataTransferDelegate DataTransferEvent = () => { };

        public IPatientList PatientList => this;

        public ICombinedProtocolList CombinedProtocolList => null;

        /// <summary>
        /// The patients of the folders, read on each call.
        /// </summary>
        public IEnumerable<IPatient> Clients => this.files.GetDirectoryNames(this.root).Select(FolderPatient.FromFolderName).Where(patient => patient != null).ToList();

        /// <summary>
        /// Set by NewPatient and RemovePatient, cleared by Load.
        /// </summary>
        public bool ListChanged { get; set; }

        public IPatient this[int index] => this.Clients.ElementAt(index);

        public void NotifyDataTransferEvent()
        {
            this.DataTransferEvent();
        }

        /// <summary>
        /// The folders are read on each call of Clients, so loading only clears ListChanged.
        /// </summary>
        public void Load()
        {
            this.ListChanged = false;
        }

        /// <summary>
        /// Each patient's folder is written when the patient is made.
        /// </summary>
        public void Save()
        {
        }

        public IPatient NewPatient(Guid guid, string firstName, string lastName, string address, string zip, DateTime birthDate, string phone, string id)
        {
            var patient = new FolderPatient { UniqueId = guid, FirstName = firstName, LastName = lastName, Address = address, Zip = zip, BirthDate = birthDate, Telephone = phone, Id = id };
            this.files.CreateDirectory(this.root + FolderPatient.FolderNameOf(patient));
            this.ListChanged = true;
            return patient;
        }

        IPatient IPatientList.NewPatient(Guid guid, string firstName, string lastName, string address, string zip, DateTime birthDate, string phone, string id, bool? isFemale)
        {
            throw new NotSupportedException("The instrument keeps no sex with its patients");
        }

        public void RemovePatient(IPatient patient)
        {
            this.files.DeleteDirectory(this.root + FolderPatient.FolderNameOf(patient));
            this.ListChanged = true;
        }

        /// <summary>
        /// The folders have no order to change.
        /// </summary>
        public void Swap(int patient1Index, int patient2Index)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Deletes the session files (*.xml) of every patient.
        /// </summary>
        public void DeleteSessions()
        {
            foreach (var folder in this.files.GetDirectoryNames(this.root).Select(name => this.root + name + Path.DirectorySeparatorChar))
            {
                foreach (var session in this.files.GetFileNames(folder, "*.xml"))
                {
                    this.files.DeleteFile(folder + session);
                }
            }
        }
    }

    /// <summary>
    /// A patient of the instrument. Its folder keeps the names, the id and the guid; the project
    /// reads nothing else from the instrument's patients.
    /// </summary>
    public class FolderPatient : IPatient
    {
        public Guid UniqueId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Address { get; set; }

        public string Zip { get; set; }

        public DateTime BirthDate { get; set; }

        public string Telephone { get; set; }

        public string Id { get; set; }

        public bool? IsFemale => null;

        public bool HasData => throw new NotSupportedException();

        public bool HasIdentification => throw new NotSupportedException();

        public bool ChangesSaved => true;

        public IList<ICombinedSession> CombinedSessions => throw new NotSupportedException();

        public IEnumerable<IXmlSession> XmlSessions => throw new NotSupportedException();

        public static string FolderNameOf(IPatient patient) => $"{patient.FirstName}_{patient.LastName}_{patient.Id}_{patient.UniqueId}";

        /// <summary>
        /// The patient of a folder named First_Last_Id[_Guid], or null for other names.
        /// </summary>
        public static FolderPatient FromFolderName(string name)
        {
            var parts = name.Split('_');
            Guid guid;

            if (parts.Length < 3)
            {
                return null;
            }

            return new FolderPatient { FirstName = parts[0], LastName = parts[1], Id = parts[2], UniqueId = parts.Length > 3 && Guid.TryParse(parts[3], out guid) ? guid : Guid.Empty };
        }

        public void RemoveCombinedSessions(IEnumerable<ICombinedSession> combinedSessions)
        {
            throw new NotSupportedException();
        }

        public void DeleteAllSessions()
        {
            throw new NotSupportedException();
        }

        public void LoadInfo()
        {
        }

        public int CompareTo(IPatient other)
        {
            throw new NotSupportedException();
        }

        public int CompareTo(object obj)
        {
            throw new NotSupportedException();
        }
    }
}
