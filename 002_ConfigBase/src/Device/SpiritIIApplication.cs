/*
 * Reads the device's application descriptor, an XML document stored as CurrentApplication.txt
 * under \SD\APP, through a supplied IFileHandler. GetApplications parses it into a
 * ShelbyApplications object and keeps that object in static fields for as long as the same handler
 * is passed in. GetCurrentApplicationPath builds on it by reducing the CurrentApplication entry to
 * its directory, and it remembers the last good path across calls. ShelbyApplications does the XML
 * conversion both ways through one lazily created XmlSerializer that every instance shares.
 */
using System;
using ConfigBase.Logging;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.XmlTools;
using NLog;
using System.IO;
using System.Xml;

namespace ConfigBase.Device
{
    /// <summary>
    /// Class for parsing CurrentApplication.txt
    /// </summary>
    public class SpiritIIApplication
    {
        private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(SpiritIIApplication));
        protected static readonly string ApplicationsFile = "CurrentApplication.txt";

        /// <summary>
        /// Starts empty and is changed only when a directory is found, so later failures return the
        /// last good path.
        /// </summary>
        private static string currentApplicationPath = string.Empty;
        private static ShelbyApplications applications = null;
        /// <summary>
        /// Compared by reference, so each new handler object causes the file to be read again.
        /// </summary>
        private static IFileHandler applicationsFileHandler = null;

        /// <summary>
        /// Gets just the path to the current application
        /// </summary>
        public static string GetCurrentApplicationPath(IFileHandler fh)
        {
            // For example, a CurrentApplication of \SD\APP\Tool\run.exe gives \SD\APP\Tool. An
            // invalid path that makes GetDirectoryName throw is logged here, and the method
            // returns the previous value.
            try
            {
                // this will open CurrentApplication.txt on Spirit II device
                currentApplicationPath = System.IO.Path.GetDirectoryName(GetApplications(fh).CurrentApplication) ?? currentApplicationPath;
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed to determine current application path");
            }

            return currentApplicationPath;
        }

        /// <summary>
        /// Gets applications information from CurrentApplication.txt
        /// </summary>
        public static ShelbyApplications GetApplications(IFileHandler fh)
        {
            // Only a successful read is cached, and only for the file handler it came from.
            if (applications == null || applicationsFileHandler != fh)
            {
                try
                {
                    string base_path = @"\SD\APP";
                    // Gives \SD\APP\CurrentApplication.txt; the file is parsed as XML despite its
                    // .txt extension.
                    string appFilePath = Path.Combine(base_path, ApplicationsFile);
                    byte[] dataFile = fh.GetFile(appFilePath);
                    // An empty or missing file gives an object with a null CurrentApplication;
                    // GetCurrentApplicationPath then keeps its last path.
                    if (dataFile == null || dataFile.Length == 0)
                    {
                        log.Warn("Unable to read current application from application file");
                        // The fresh object is not cached, so the next call tries the file again.
                        return new ShelbyApplications();
                    }

                    XmlDocument appXmlDoc = new XmlDocument();
  
                    // The bytes are copied into a stream and rewound to the start so that
                    // XmlDocument.Load can read them from the beginning.
                    using (MemoryStream mstrm = new MemoryStream())
                    {
                        mstrm.Write(dataFile, 0, dataFile.Length);
                        mstrm.Position = 0;
                        appXmlDoc.Load(mstrm);
                        // Parsing into XmlDocument first makes malformed XML fail here, and the
                        // catch below then returns an empty object.
                        applications = ShelbyApplications.Deserialize(appXmlDoc.OuterXml);
                        // The handler is stored only after deserialization succeeds, so a failed
                        // parse leaves any earlier cache and handler in place.
                        applicationsFileHandler = fh;
                    }

                }
                catch (Exception ex)
                {
                    log.Error(ex, "Failed GetApplications ");
                    return new ShelbyApplications();
                }
            }

            return applications;
        }
    }

    /// <summary>
    /// Represents applications information from XML file on Spirit II device
    /// </summary>
    public class ShelbyApplications
    {
        /// <summary>
        /// Created on first use by the Serializer property and then reused, because building an
        /// XmlSerializer for a type is costly.
        /// </summary>
        private static System.Xml.Serialization.XmlSerializer serializer;

        public string CurrentApplication { get; set; }

        private static System.Xml.Serialization.XmlSerializer Serializer
        {
            get
            {
                if (serializer == null)
                {
                    serializer = new System.Xml.Serialization.XmlSerializer(typeof(ShelbyApplications));
                }

                return serializer;
            }
        }

        public string Serialize()
        {
            System.IO.StreamReader reader = null;
            System.IO.MemoryStream memStream = null;
            try
            {
                memStream = new System.IO.MemoryStream();
                // The output is indented and its XML declaration states UTF-8, which is also the
                // encoding the StreamReader detects when it reads the stream back.
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings {Indent = true, Encoding = System.Text.Encoding.UTF8};
                XmlWriter xmlWriter = System.Xml.XmlWriter.Create(memStream, settings);
                Serializer.Serialize(xmlWriter, this);
                // Rewinds the stream after writing, so that ReadToEnd returns the whole document
                // and not an empty string.
                memStream.Seek(0, SeekOrigin.Begin);
                reader = new StreamReader(memStream);
                return reader.ReadToEnd();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dispose();
                }

                if (memStream != null)
                {
                    memStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns false instead of throwing, and the caught exception is passed back; for example,
        /// a null xml makes the StringReader constructor throw ArgumentNullException, which ends up
        /// in exception.
        /// </summary>
        public static bool Deserialize(string xml, out ShelbyApplications obj, out Exception exception)
        {
            exception = null;
            obj = null;
            try
            {
                obj = Deserialize(xml);
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }

        public static ShelbyApplications Deserialize(string xml)
        {
            System.IO.StringReader stringReader = null;
            try
            {
                stringReader = new StringReader(xml);
                // Any XML error from the reader or the serializer propagates to the caller, while
                // the finally block still disposes the StringReader.
                return (ShelbyApplications)Serializer.Deserialize(XmlReader.Create(stringReader));
            }
            finally
            {
                if (stringReader != null)
                {
                    stringReader.Dispose();
                }
            }
        }
    }
}
