// Stands in for the ZALNERO.Common.GeneralHardware.Auxiliary library: the instrument's file
// system, clock, control mode, platform settings and image transfer contracts.
namespace ZALNERO.Common.GeneralHardware.Auxiliary
{
    using System;
    using System.IO;

    /// <summary>
    /// The instrument's file system. Paths are device paths such as \SD\APP\file.txt.
    /// </summary>
    public interface IFileHandler
    {
        /// <summary>
        /// The device path of a folder, ending with a separator.
        /// </summary>
        string GetFolderPath(DirectoryLocation location);

        /// <summary>
        /// A missing file reads as an empty array.
        /// </summary>
        byte[] GetFile(string path);

        /// <summary>
        /// Null writes an empty file.
        /// </summary>
        void SetFile(string path, byte[] data);

        string[] GetFileNames(string path);

        string[] GetFileNames(string path, string pattern);

        string[] GetDirectoryNames(string path);

        void CreateDirectory(string path);

        void DeleteDirectory(string path);

        void DeleteFile(string path);
    }

    public enum DirectoryLocation
    {
        Root,
        AppData,
        Image,
        LocalUserDataPath
    }

    public interface IRealTimeClock
    {
        DateTime DateTime { get; set; }
    }

    /// <summary>
    /// Who controls the instrument. The numbers match InterfaceRemoteControl.PcControlMode.
    /// </summary>
    public enum PcControlMode
    {
        Independent = 0,
        Pc = 1,
        RemoteControlled = 2,
        IndependentNoAutoShutdown = 3
    }

    public interface IPcControlMode
    {
        PcControlMode PcControlMode { get; set; }
    }

    public interface IImageFilesTransfer
    {
        bool CanTransferPrintLogo { get; }

        bool CanTransferSymbols { get; }

        void TransferPrintLogo(Stream imageStream);

        void TransferSymbols(Stream symbolStream);
    }

    public enum PlatformFeature
    {
        AllHardwareFeatures
    }

    /// <summary>
    /// Switches the instrument's own features on and off.
    /// </summary>
    public interface IPlatformSettings
    {
        bool IsEnabled(PlatformFeature feature);

        void EnableFeature(PlatformFeature feature, bool enable);
    }
}
