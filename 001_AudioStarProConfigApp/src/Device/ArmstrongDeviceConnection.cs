using System;
using System.IO;
using System.Text;
using AudioStarProConfigApp.Helpers;
using ConfigBase.Device;
using ConfigBase.Interface;
using ConfigBase.Logging;
using ConfigBase.Model;
using Ixtador.Spirit.ClinicInformation.Interface;
using NLog;
using ShelbyConfigData;
using ZALNERO.Common.GeneralHardware.Auxiliary;

namespace AudioStarProConfigApp.Device
{
    /// <summary>
    /// Connection to the AudioStar Pro: opens at once in PC control mode, with the device ids App
    /// sets on AppSupport, and reads and writes the program's files on the instrument.
    /// </summary>
    public class ArmstrongDeviceConnection : DeviceConnectionBase
    {
        private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(ArmstrongDeviceConnection));

        /// <summary>
        /// The external CD names, one a line, in the root folder. The internal word list skips
        /// root files whose name contains "external files".
        /// </summary>
        private const string ExternalWordListFileName = "External Files.txt";

        public ArmstrongDeviceConnection(IAuthorizationHandler authorizer, bool clearPassword)
            : base(authorizer, PcControlMode.Pc, true, AppSupport.Instance.GsiDeviceType, AppSupport.Instance.GsiInstrument, clearPassword)
        {
        }

        /// <summary>
        /// The device clock takes the local time as given.
        /// </summary>
        public DateTime GetDateTimeToSend(DateTime dateTime)
        {
            return dateTime;
        }

        /// <summary>
        /// Writes the date format and 12/24-hour setting into the device's settings file, then sets
        /// the device clock. Returns false, writing nothing, when the device has no settings file.
        /// </summary>
        public bool UpdateDateTime(DateTime dateTime, DateFormatType dateFormat, bool is24HourTime)
        {
            log.Info("UpdateDateTime method");
            var fileHandler = GetInterface<IFileHandler>();
            var settings = ReadSettings();
            if (settings == null || !GsiAudConfiguration.Deserialize(settings.OuterXml, out var config))
            {
                return false;
            }

            config.DeviceSettings.DateFormat = dateFormat;
            config.DeviceSettings.Is24HourTime = is24HourTime;
            SetFileText(fileHandler, GetPathToUserSettings(fileHandler, FileNames.DevSettings), config.Serialize(Encoding.UTF8));
            SetDateAndTime(GetDateTimeToSend(dateTime));
            OperateOnInterface<INotify>(notify => notify.NotifyConfigurationUpdated());
            return true;
        }

        /// <summary>
        /// Writes the rendered report logo to the device's image folder; no bytes leave the device's
        /// logo as it is.
        /// </summary>
        public void SaveLogoFile(byte[] logo, IFileHandler fileHandler)
        {
            log.Info("SaveLogoFile method");
            if (logo == null || logo.Length == 0)
            {
                return;
            }

            fileHandler.SetFile(GetLogoFilePath(fileHandler), logo);
        }

        /// <summary>
        /// Copies the device's report logo into the local logo folder and points both
        /// configurations' ReportLogoPath at the copy. A device without a logo is no error.
        /// </summary>
        public bool ReadLogoFile(IFileHandler fileHandler)
        {
            log.Info("ReadLogoFile method");
            try
            {
                var logo = fileHandler.GetFile(GetLogoFilePath(fileHandler));
                if (logo == null || logo.Length == 0)
                {
                    return true;
                }

                Directory.CreateDirectory(AppSupport.Instance.logoTempFile);
                var reportLogoFilePath = AppSupport.Instance.logoTempFile + "\\" + AppSupport.ReportLogoFileName;
                File.WriteAllBytes(reportLogoFilePath, logo);
                AppSupport.Instance.Config.DeviceSettings.Print.PrintLogo.ReportLogoPath = reportLogoFilePath;
                AppSupport.Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.ReportLogoPath = reportLogoFilePath;
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex, "Failed Reading the report logo from the device");
                return false;
            }
        }

        /// <summary>
        /// Writes the active configuration to the settings file that ReadSettings reads.
        /// </summary>
        public void SaveUserSettings()
        {
            log.Info("SaveUserSettings method");
            OperateOnInterface<IFileHandler>(fh =>
                SetFileText(fh, GetPathToUserSettings(fh, FileNames.DevSettings), AppSupport.Instance.ActiveConfig.Serialize(Encoding.UTF8)));
        }

        /// <summary>
        /// Writes the active configuration's external CD names to the root folder.
        /// </summary>
        public void SaveExternalWordListFile()
        {
            log.Info("SaveExternalWordListFile method");
            OperateOnInterface<IFileHandler>(fh =>
                SetFileText(fh, fh.GetFolderPath(DirectoryLocation.Root) + ExternalWordListFileName,
                    string.Join(Environment.NewLine, AppSupport.Instance.ActiveConfig.AudTestProtocol.SpeechSettings.ExternalCd)));
        }

        private static string GetLogoFilePath(IFileHandler fileHandler)
        {
            return fileHandler.GetFolderPath(DirectoryLocation.Image) + AppSupport.ReportLogoFileName;
        }
    }
}
