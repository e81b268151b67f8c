// Stands in for the instrument's clinic objects and diagnostic exports (see FolderInstrument.cs).
namespace Stubs.Instrument
{
    using System;
    using System.IO;
    using System.Linq;

    using CommonInterfaceDefs.SpiritII;

    using Ixtador.Spirit.ClinicInformation.Interface;

    using ZALNERO.Common.GeneralHardware.Auxiliary;

    public partial class FolderInstrument : IInstrument, INotify, IDeviceDiagnosticExports
    {
        /// <summary>
        /// The file, beside the instrument's file system, with one line per configuration update.
        /// </summary>
        private const string ConfigurationUpdatedFile = "ConfigurationUpdated.txt";

        /// <summary>
        /// Deletes each named folder under the root folder.
        /// </summary>
        public void DeleteSoundFileFolders(string[] names)
        {
            var root = this.fileHandler.GetFolderPath(DirectoryLocation.Root);

            foreach (var name in names)
            {
                this.fileHandler.DeleteDirectory(root + name);
            }
        }

        public void NotifyConfigurationUpdated()
        {
            File.AppendAllText(Path.Combine(this.folder, ConfigurationUpdatedFile), DateTime.Now.ToString("o") + Environment.NewLine);
        }

        /// <summary>
        /// The folder \SD\Logs when it exists, and the files directly in \SD.
        /// </summary>
        public string GetDeviceDiagnostics()
        {
            var export = new DiagnosticExport();

            if (this.fileHandler.GetDirectoryNames(@"\SD").Contains("Logs", StringComparer.OrdinalIgnoreCase))
            {
                export.ExportDirectories.Add(@"\SD\Logs");
            }

            export.ExportFiles.AddRange(this.fileHandler.GetFileNames(@"\SD").Select(name => @"\SD\" + name));
            var response = new DeviceDiagnosticsResponse();
            response.DiagnosticExports.Add(export);
            return response.Serialize();
        }
    }
}
