using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ConfigBase.Device;
using ConfigBase.Events;
using ConfigBase.Helpers;
using NLog;

namespace ConfigBase.Logging
{
    /// <summary>
    /// Gathers the PC log files and the instrument's diagnostic export files into one zip, to save
    /// or to send by e-mail. PC files are stored under their file names, instrument files under
    /// "Device\" and their device path.
    /// </summary>
    public class ConfigBaseLog
    {
        private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(ConfigBaseLog));

        /// <summary>
        /// Adds the files of the log folder (GsiLogger.LogDirectory), except the archive itself.
        /// A missing folder or an unreadable file marks the result unsuccessful.
        /// </summary>
        public void SavePcLogFiles(string zipFilePath, MessageEventArgs args, ref Dictionary<string, byte[]> files)
        {
            log.Info("SavePcLogFiles method");
            var directory = GsiLogger.Instance.LogDirectory;
            if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
            {
                Fail(args, "No PC log folder");
                return;
            }

            foreach (var path in Directory.GetFiles(directory))
            {
                if (string.Equals(Path.GetFullPath(path), Path.GetFullPath(zipFilePath), StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                try
                {
                    // The logger keeps its file open for writing, so the file is shared.
                    using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    using (var ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        files[Path.GetFileName(path)] = ms.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    log.Warn(ex, "Unable to read PC log file " + path);
                    Fail(args, ex.Message);
                }
            }
        }

        /// <summary>
        /// Adds the instrument's diagnostic export files. A file the instrument does not give
        /// marks the result unsuccessful.
        /// </summary>
        public void SaveDeviceLogFiles(IDeviceConnection device, string zipFilePath, MessageEventArgs args, ref Dictionary<string, byte[]> files)
        {
            log.Info("SaveDeviceLogFiles method");
            var names = device.GetExportFileNames();
            var deviceFiles = device.GetDeviceFiles(names);
            foreach (var file in deviceFiles)
            {
                files["Device\\" + file.Key.TrimStart('\\', '/')] = file.Value;
            }

            if (deviceFiles.Count < names.Distinct().Count())
            {
                Fail(args, "Not every instrument log file could be read");
            }
        }

        /// <summary>
        /// Writes the files into an unencrypted zip at zipFilePath.
        /// </summary>
        public void CreateIONICZipFile(string zipFilePath, Dictionary<string, byte[]> files)
        {
            log.Info("CreateIONICZipFile method");
            ZipHelper.CreateZipFile(zipFilePath, files, null);
        }

        /// <summary>
        /// Gathers the PC and instrument log files into the zip at zipFilePath and opens a new
        /// e-mail with it attached in the user's mail program. Throws when no mail program can
        /// take it; the user cancelling the e-mail is no failure.
        /// </summary>
        public void EmailLogFiles(IDeviceConnection device, string zipFilePath, MessageEventArgs args)
        {
            log.Info("EmailLogFiles method");
            var files = new Dictionary<string, byte[]>();
            SavePcLogFiles(zipFilePath, args, ref files);
            SaveDeviceLogFiles(device, zipFilePath, args, ref files);
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(zipFilePath)));
            CreateIONICZipFile(zipFilePath, files);

            var attachment = new MapiFileDesc { position = -1, path = Path.GetFullPath(zipFilePath), name = Path.GetFileName(zipFilePath) };
            var message = new MapiMessage { subject = Path.GetFileNameWithoutExtension(zipFilePath), fileCount = 1 };
            message.files = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MapiFileDesc)));
            try
            {
                Marshal.StructureToPtr(attachment, message.files, false);
                var result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MapiLogonUi | MapiDialog, 0);
                Marshal.DestroyStructure(message.files, typeof(MapiFileDesc));
                if (result != 0 && result != MapiUserAbort)
                {
                    throw new InvalidOperationException("MAPISendMail failed with error " + result);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(message.files);
            }
        }

        private static void Fail(MessageEventArgs args, string message)
        {
            args.Successful = false;
            args.Message = message;
        }

        #region Simple MAPI

        private const int MapiLogonUi = 0x1;
        private const int MapiDialog = 0x8;
        private const int MapiUserAbort = 1;

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }

        #endregion
    }
}
