using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace ShelbyConfigData
{
    /// <summary>
    /// The instrument configuration (the DevSettings XML). A new instance holds every nested
    /// object and empty lists.
    /// </summary>
    [Serializable]
    [XmlRoot("GsiAudConfiguration", Namespace = "", IsNullable = false)]
    public class GsiAudConfiguration : NotifyBase
    {
        private static XmlSerializer serializer;

        private AudTestProtocolType audTestProtocol = new AudTestProtocolType();
        private DeviceSettingsType deviceSettings = new DeviceSettingsType();
        private FacilityType facility = new FacilityType();
        private SecurityType security = new SecurityType();

        public AudTestProtocolType AudTestProtocol { get => audTestProtocol; set => Set(ref audTestProtocol, value); }
        public DeviceSettingsType DeviceSettings { get => deviceSettings; set => Set(ref deviceSettings, value); }
        public FacilityType Facility { get => facility; set => Set(ref facility, value); }
        public SecurityType Security { get => security; set => Set(ref security, value); }

        private static XmlSerializer Serializer
        {
            get
            {
                // Creating an XmlSerializer is costly, so one instance is built on first use and
                // reused.
                if (serializer == null)
                {
                    serializer = new XmlSerializer(typeof(GsiAudConfiguration));
                }

                return serializer;
            }
        }

        /// <summary>
        /// Serializes to UTF-8 XML text.
        /// </summary>
        public string Serialize()
        {
            return Serialize(Encoding.UTF8);
        }

        /// <summary>
        /// Serializes to XML text whose declaration names the given encoding. The text is read
        /// back through the byte order mark, so it carries none and parses again.
        /// </summary>
        public string Serialize(Encoding encoding)
        {
            using (MemoryStream memStream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = encoding };
                using (XmlWriter xmlWriter = XmlWriter.Create(memStream, settings))
                {
                    Serializer.Serialize(xmlWriter, this);
                }

                // Rewind so the reader returns the serialized text from the start.
                memStream.Seek(0, SeekOrigin.Begin);
                using (StreamReader reader = new StreamReader(memStream, encoding, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Non-throwing form: returns false on failure, and obj is then null.
        /// </summary>
        public static bool Deserialize(string xml, out GsiAudConfiguration obj)
        {
            obj = null;
            try
            {
                using (StringReader stringReader = new StringReader(xml))
                {
                    obj = (GsiAudConfiguration)Serializer.Deserialize(XmlReader.Create(stringReader));
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a configuration file; returns false on failure, and obj is then null.
        /// </summary>
        public static bool LoadFromFile(string fileName, out GsiAudConfiguration obj)
        {
            obj = null;
            try
            {
                return Deserialize(File.ReadAllText(fileName), out obj);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
