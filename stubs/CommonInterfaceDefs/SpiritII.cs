// Stands in for the CommonInterfaceDefs.SpiritII library: the instrument's diagnostic exports
// contract and its response document.
namespace CommonInterfaceDefs.SpiritII
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Tells which of the instrument's files make up its diagnostics.
    /// </summary>
    public interface IDeviceDiagnosticExports
    {
        /// <summary>
        /// A serialized DeviceDiagnosticsResponse.
        /// </summary>
        string GetDeviceDiagnostics();
    }

    public class DeviceDiagnosticsResponse
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(DeviceDiagnosticsResponse));

        public List<DiagnosticExport> DiagnosticExports { get; set; } = new List<DiagnosticExport>();

        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                Serializer.Serialize(writer, this);
                return writer.ToString();
            }
        }

        /// <summary>
        /// False, with a null response, when the text is no response document.
        /// </summary>
        public static bool Deserialize(string xml, out DeviceDiagnosticsResponse response)
        {
            try
            {
                using (var reader = new StringReader(xml))
                {
                    response = (DeviceDiagnosticsResponse)Serializer.Deserialize(reader);
                    return true;
                }
            }
            catch (Exception)
            {
                response = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Device paths of folders whose files are exported, and of single files.
    /// </summary>
    public class DiagnosticExport
    {
        public List<string> ExportDirectories { get; set; } = new List<string>();

        public List<string> ExportFiles { get; set; } = new List<string>();
    }
}

// Stands in for the CommonInterfaceDefs.SpiritII.Security library: the password hash the
// instrument stores for its users.
namespace CommonInterfaceDefs.SpiritII.Security
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    public static class PasswordHelper
    {
        /// <summary>
        /// The SHA-256 hash of the password's UTF-8 bytes, in Base64.
        /// </summary>
        public static string Encrypt(string password)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password)));
            }
        }
    }
}
