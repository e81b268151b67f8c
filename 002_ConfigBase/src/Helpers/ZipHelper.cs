using System.Collections.Generic;
using System.IO;
using ConfigBase.Logging;
using Ionic.Zip;
using NLog;

namespace ConfigBase.Helpers
{
    /// <summary>
    /// Writes and reads zip archives of named byte arrays, such as configuration archives.
    /// </summary>
    public static class ZipHelper
    {
        private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(ZipHelper));

        /// <summary>
        /// Replaces the archive at path with one entry per file; a null array gives an empty entry.
        /// With a password the entries are encrypted; null leaves them plain.
        /// </summary>
        public static void CreateZipFile(string path, Dictionary<string, byte[]> files, string password)
        {
            log.Info("CreateZipFile method");
            using (var zip = new ZipFile())
            {
                if (password != null)
                {
                    zip.Password = password;
                    zip.Encryption = EncryptionAlgorithm.PkzipWeak;
                }

                foreach (var file in files)
                {
                    zip.AddEntry(file.Key, file.Value ?? new byte[0]);
                }

                zip.Save(path);
            }
        }

        /// <summary>
        /// The archive's files by entry name. A wrong or missing password for encrypted entries
        /// throws BadPasswordException.
        /// </summary>
        public static Dictionary<string, byte[]> UnzipFile(string path, string password)
        {
            log.Info("UnzipFile method");
            var files = new Dictionary<string, byte[]>();
            using (var zip = ZipFile.Read(path))
            {
                foreach (var entry in zip.Entries)
                {
                    if (entry.IsDirectory)
                    {
                        continue;
                    }

                    using (var ms = new MemoryStream())
                    {
                        entry.ExtractWithPassword(ms, password);
                        files.Add(entry.FileName, ms.ToArray());
                    }
                }
            }

            return files;
        }
    }
}
