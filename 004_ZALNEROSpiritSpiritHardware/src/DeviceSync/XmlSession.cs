/*
 * Describes one session file from its name alone: a number, optionally followed by a dot and a
 * ModuleId name. Test contents are not parsed; only the raw bytes are exposed through Data, and
 * the members that would need parsing throw.
 */
using System;
using System.IO;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.GeneralHardware.DeviceSync;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    internal class XmlSession : IXmlSession
    {
        private readonly string filename;
        private readonly IFileHandler fileHandler;
        private readonly ModuleId moduleId;

        /// <summary>
        /// "123.xml" gives ModuleId.Spirit and "123.Spirit.xml" parses the module name. The number
        /// is read as a Windows file time and shifted back eight hours. A non-numeric part throws
        /// FormatException and an unknown module name throws ArgumentException, which
        /// Patient.ReadXmlSessions catches. Three or more dot-separated parts leave CreateDate and
        /// moduleId at their defaults.
        /// </summary>
        public XmlSession(string filename, IFileHandler fileHandler)
        {
            this.filename = filename;
            this.fileHandler = fileHandler;
            var nameparts = Path.GetFileNameWithoutExtension(filename).Split('.');
            if (nameparts.Length == 1)
            {
                CreateDate = DateTime.FromFileTimeUtc(Convert.ToInt64(nameparts[0])).AddHours(-8);
                moduleId = ModuleId.Spirit;
            }
            else if (nameparts.Length == 2)
            {
                CreateDate = DateTime.FromFileTimeUtc(Convert.ToInt64(nameparts[0])).AddHours(-8);
                moduleId = (ModuleId) Enum.Parse(typeof(ModuleId), nameparts[1]);
            }
        }


        #region Implementation of IXmlSession

        public ModuleId ModuleId => moduleId;

        public string ProtocolName { get; set; }

        public DateTime CreateDate { get; private set; }

        /// <summary>
        /// Side, TestNames and TestData all throw NotSupportedException.
        /// </summary>
        public Side Side
        {
            get { throw new NotSupportedException(); }
        }

        public string Result => "";

        public string[] TestNames
        {
            get { throw new NotSupportedException(); }
        }

        public string[] TestData
        {
            get { throw new NotSupportedException(); }
        }

        public void ClearCache()
        {
        }

        /// <summary>
        /// Re-reads the whole file on each access and returns a new buffer every time.
        /// </summary>
        public byte[] Data
        {
            get
            {
                var stream = new MemoryStream(fileHandler.GetFile(filename));
                var buffer = new byte[stream.Length];
                stream.Read(buffer, 0, (int) stream.Length);
                return buffer;
            }
        }

        #endregion
    }
}
