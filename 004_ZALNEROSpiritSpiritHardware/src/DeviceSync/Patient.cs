/*
 * Represents a patient as one directory whose name joins first name, last name, id and GUID with
 * underscores, with every disk access going through the injected IFileHandler. The public
 * constructors either parse an existing directory name or build a new one from cleaned fields.
 * Sessions are the directory's .xml files, read on first use and then cached. Several IPatient
 * members return fixed values or do nothing, since only the directory name carries patient data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.GeneralHardware.DeviceSync;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    internal class Patient : IPatient
    {
        private readonly IFileHandler fileHandler;
        private readonly string path;
        private List<IXmlSession> xmlSessions;

        /// <summary>
        /// Address, zip, birth date and telephone are never stored in the directory name. They
        /// therefore keep these defaults after loading, with the birth date at DateTime's default
        /// value.
        /// </summary>
        private Patient(IFileHandler fileHandler)
        {
            this.fileHandler = fileHandler;
            Address = "";
            Zip = "";
            BirthDate = new DateTime();
            Telephone = "";
        }

        /// <summary>
        /// Expects the array from GetIdsFromPath. A fourth part that is not a GUID string makes new
        /// Guid throw FormatException, and parts beyond the fourth are ignored.
        /// </summary>
        public Patient(string path, string[] ids, IFileHandler fileHandler) : this(fileHandler)
        {
            this.path = path;
            FirstName = ids[0];
            LastName = ids[1];
            Id = ids[2];
            UniqueId = new Guid(ids[3]);
        }

        /// <summary>
        /// The name is built by plain concatenation, so rootpath must already end with a separator.
        /// An empty GUID leaves a trailing underscore, which GetIdsFromPath maps back to
        /// Guid.Empty.
        /// </summary>
        public Patient(string rootpath, Guid guid, string firstName, string lastName, string id,
            IFileHandler fileHandler) : this(fileHandler)
        {
            // \p{P} includes the underscore, so cleaning keeps the separator out of every field.
            // For example, "ab_c-2" becomes "abc" as a name and "abc2" as an id.
            firstName = CleanName(firstName);
            lastName = CleanName(lastName);
            id = CleanId(id);

            path = rootpath +
                   $"{firstName}_{lastName}_{id}_{(guid == Guid.Empty ? string.Empty : guid.ToString())}";

            UniqueId = guid;
            FirstName = firstName;
            LastName = lastName;
            Id = id;
        }

        public Guid UniqueId { get; set; }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string Zip { get; set; }
        public DateTime BirthDate { get; set; }
        public string Telephone { get; set; }
        public string Id { get; set; }
        public bool? IsFemale => null;
        public bool HasData => fileHandler.GetFileNames(path).Length != 0;
        public bool HasIdentification => false;

        public IList<ICombinedSession> CombinedSessions => new ICombinedSession[0];

        public void RemoveCombinedSessions(IEnumerable<ICombinedSession> combinedSessions)
        {
        }

        public void DeleteAllSessions()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Filled on first enumeration and never refreshed, so .xml files added to the directory
        /// afterwards are not seen.
        /// </summary>
        public IEnumerable<IXmlSession> XmlSessions => xmlSessions ?? (xmlSessions = ReadXmlSessions().ToList());

        public bool ChangesSaved => true;

        public void LoadInfo()
        {
            // do nothing
        }

        /// <summary>
        /// Orders patients by last name, then first name, birth date and GUID, and returns 0 only
        /// when all four are equal.
        /// </summary>
        public int CompareTo(IPatient other)
        {
            int val;
            if ((val = LastName.CompareTo(other.LastName)) != 0) return val;
            if ((val = FirstName.CompareTo(other.FirstName)) != 0) return val;
            if ((val = BirthDate.CompareTo(other.BirthDate)) != 0) return val;
            if ((val = UniqueId.CompareTo(other.UniqueId)) != 0) return val;
            return val;
        }

        /// <summary>
        /// Anything that is not an IPatient, including null, sorts as -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var clientInfo = obj as IPatient;
            if (clientInfo == null)
                return -1;
            return CompareTo(clientInfo);
        }

        /// <summary>
        /// "ab_cd_12" is padded to four parts with a null last part, and "ab_cd_12_" has an empty
        /// fourth part; both become the Guid.Empty string. A name with fewer than three parts
        /// returns null.
        /// </summary>
        public static string[] GetIdsFromPath(string path)
        {
            var ids = Path.GetFileName(path).Split('_');
            if (ids.Length < 3) return null;
            if (ids.Length == 3)
                Array.Resize(ref ids, 4);

            if (ids[3] == null || ids[3] == "")
                ids[3] = Guid.Empty.ToString();

            return ids;
        }

        internal void Save()
        {
            fileHandler.CreateDirectory(path);
        }

        internal void Delete()
        {
            fileHandler.DeleteDirectory(path);
        }


        /// <summary>
        /// The try covers only the constructor because C# forbids yield return inside a try with a
        /// catch. A file whose name does not parse is skipped without notice.
        /// </summary>
        private IEnumerable<IXmlSession> ReadXmlSessions()
        {
            foreach (var filename in fileHandler.GetFileNames(path, "*.xml"))
            {
                XmlSession fs;
                try
                {
                    fs = new XmlSession(path + "\\" + filename, fileHandler);
                }
                catch (Exception)
                {
                    continue;
                }

                yield return fs;
            }
        }

        private string CleanName(string input)
        {
            return CleanString(input, @"[\p{P}\d]+");
        }

        private string CleanId(string input)
        {
            return CleanString(input, @"[\p{P}]+");
        }

        private string CleanString(string input, string pattern)
        {
            var rgx = new Regex(pattern);
            return rgx.Replace(input, "");
        }
    }
}
