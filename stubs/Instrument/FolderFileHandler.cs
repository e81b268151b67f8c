// Stands in for the instrument's file system: device paths (\SD\APP\x, either separator, any
// case) are mapped into the instrument's folder, never outside it.
namespace Stubs.Instrument
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;

    using ZALNERO.Common.GeneralHardware.Auxiliary;

    public class FolderFileHandler : IFileHandler
    {
        private readonly string folder;

        public FolderFileHandler(string folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// Root is \SD\User\, AppData \SD\APP\, Image \SD\Image\ and LocalUserDataPath \SD\Data\,
        /// written with this system's separator.
        /// </summary>
        public string GetFolderPath(DirectoryLocation location)
        {
            var names = new[] { "User", "APP", "Image", "Data" };
            var separator = Path.DirectorySeparatorChar;
            return $"{separator}SD{separator}{names[(int)location]}{separator}";
        }

        public byte[] GetFile(string path)
        {
            var file = this.Map(path);
            return File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
        }

        public void SetFile(string path, byte[] data)
        {
            var file = this.Map(path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, data ?? new byte[0]);
        }

        public string[] GetFileNames(string path)
        {
            return this.GetFileNames(path, "*");
        }

        /// <summary>
        /// Names of the files matching the pattern (* and ?, any case), without their folder.
        /// </summary>
        public string[] GetFileNames(string path, string pattern)
        {
            var directory = this.Map(path);

            if (!Directory.Exists(directory))
            {
                return new string[0];
            }

            var match = new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase);
            return Directory.GetFiles(directory).Select(Path.GetFileName).Where(name => match.IsMatch(name)).ToArray();
        }

        public string[] GetDirectoryNames(string path)
        {
            var directory = this.Map(path);
            return Directory.Exists(directory) ? Directory.GetDirectories(directory).Select(Path.GetFileName).ToArray() : new string[0];
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(this.Map(path));
        }

        public void DeleteDirectory(string path)
        {
            var directory = this.Map(path);

            if (Directory.Exists(directory))
            {
                Directory.Delete(directory, true);
            }
        }

        public void DeleteFile(string path)
        {
            var file = this.Map(path);

            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// The folder's path for a device path. Each part takes the spelling of an existing entry
        /// that differs only in case; ".", ".." and rooted parts are refused.
        /// </summary>
        private string Map(string path)
        {
            var result = this.folder;

            foreach (var part in path.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (part == "." || part == ".." || Path.IsPathRooted(part))
                {
                    throw new UnauthorizedAccessException($"{path} leaves the instrument's file system");
                }

                var existing = Directory.Exists(result)
                                   ? Directory.GetFileSystemEntries(result).Select(Path.GetFileName).FirstOrDefault(name => string.Equals(name, part, StringComparison.OrdinalIgnoreCase))
                                   : null;
                result = Path.Combine(result, existing ?? part);
            }

            return result;
        }
    }
}
