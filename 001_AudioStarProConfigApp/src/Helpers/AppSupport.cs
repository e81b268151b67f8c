using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using ConfigBase;
using ConfigBase.Controls;
using ConfigBase.Events;
using ConfigBase.Helpers;
using ConfigBase.Interface;
using ConfigBase.Logging;
using ConfigBase.Model;
using GalaSoft.MvvmLight.Messaging;
using GsiConfigurationResources.Properties;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using AudioStarProConfigApp.Events.EventClasses;
using Microsoft.Win32;
using NLog;
using ShelbyConfigData;
using Size = System.Windows.Size;

namespace AudioStarProConfigApp.Helpers
{
	/// <summary>
	/// Class to provide layer of abstraction between the GUI and the Config Base
	///     This class implements the singleton pattern so any/all UI elements can share
	///     as needed.  The "Config" class is the centralized object instead of having
	///     the GUI have their own instance.  This allows the GUI "tabs" to operate
	///     both independently as well as in unison as needed.
	///		This way the class implementing this and the user control is not responsible
	///		    for the DB connectivity.   Decoupling the two at this level is key.
	///     The Hour-Glass is considered so far to be a UI element, i.e. visual only
	/// </summary>
	/// <remarks>
	///     Managed GUI language changes should be done here so it brushes/changes
	///     to the other classes as needed.
	/// </remarks>
	// ReSharper disable once InconsistentNaming
	public sealed class AppSupport
	{

		#region singleton; declarations, constructors

        // ReSharper disable once NotAccessedField.Local -- Need since used in a lock
		private static readonly object syncRoot = new Object();
		/// <summary>
		/// volatile keeps the unlocked null check in Instance from seeing the reference before
		/// construction has completed.
		/// </summary>
		private static volatile AppSupport instance;
		private static readonly NLog.Logger log = GsiLogger.Instance.GetLogger(typeof(Device.ArmstrongDeviceConnection));
        private string title;

		private AppSupport()
		{
			// LoadDefaultConfig calls InitDefaults, which fills ReportLogoViewModel and subscribes
			// to ActiveConfig, so these objects must be created before that call.
			Config = new GsiAudConfiguration();
			ActiveConfig = new GsiAudConfiguration();
			ConfigOriginal = new GsiAudConfiguration();
			ReportLogoViewModel = new ReportLogoViewModel();
			ActiveInternalWordList = new List<string>();
            DeviceInternalWordList = new List<string>();
            speechTracksByCd = new Dictionary<string, List<string>>();
            // Initialize Config
            LoadDefaultConfig();
			// Starting export state
			NoEncryption = false;
			ClearPassword = false;
			CompletionEventArgs = null;
            FileName = string.Empty;
            title = string.Empty;
            CulturesInfos = new ObservableCollection<GsiCultureInfo>
			{
				GsiCultureInfo.EnglishUs,
				GsiCultureInfo.Chinese,
				GsiCultureInfo.Czech,
				GsiCultureInfo.French,
				GsiCultureInfo.German,
				GsiCultureInfo.Hindi,
				GsiCultureInfo.Italian,
				GsiCultureInfo.Polish,
				GsiCultureInfo.Portuguese,
				GsiCultureInfo.Russian,
				GsiCultureInfo.Spanish,
				GsiCultureInfo.Turkish,
				GsiCultureInfo.Thai,
				GsiCultureInfo.ArabicHidden,
				GsiCultureInfo.ChineseHidden,
				GsiCultureInfo.HindiHidden,
				GsiCultureInfo.ThaiHidden
			};

			SymbolSettings = new ObservableCollection<SymbolSetType>
			{
				SymbolSetType.Pt,
				SymbolSetType.Ra,
				SymbolSetType.Ick,
				SymbolSetType.De,
				SymbolSetType.Ea,
				SymbolSetType.Pf
			};
		}

	/// <summary>
	/// Sets IsDirty on any change of the configuration held in ActiveConfig.
	/// Called after each replacement of ActiveConfig.
	/// </summary>
		private void WatchActiveConfig()
		{
		    if (ActiveConfig != null)
		    {
		        // Handlers attach to the objects held at this moment.
		        ActiveConfig.PropertyChanged += property_PropertyChanged;

                ///////////////////////////
                // Active
                ///////////////////////////
                // AudTestProtocol
                ActiveConfig.AudTestProtocol.PropertyChanged += property_PropertyChanged;
                // AudTestProtocol.SINSettings
                ActiveConfig.AudTestProtocol.SINSettings.PropertyChanged += property_PropertyChanged;
                // AudTestProtocol.SpeechSettings
                ActiveConfig.AudTestProtocol.SpeechSettings.PropertyChanged += property_PropertyChanged;
                ActiveConfig.AudTestProtocol.SpeechSettings.Ch1Default.PropertyChanged +=
                    property_PropertyChanged;
                ActiveConfig.AudTestProtocol.SpeechSettings.Ch2Default.PropertyChanged +=
                    property_PropertyChanged;
                ActiveConfig.AudTestProtocol.SpeechSettings.NormCurves.PropertyChanged +=
                    property_PropertyChanged;
                ActiveConfig.AudTestProtocol.SpeechSettings.SpeechWaveSettings.PropertyChanged +=
                    property_PropertyChanged;
                // AudTestProtocol.ToneSettings
                ActiveConfig.AudTestProtocol.ToneSettings.PropertyChanged += property_PropertyChanged;
                ActiveConfig.AudTestProtocol.ToneSettings.AutoFrequency.PropertyChanged +=
                    property_PropertyChanged;
                ActiveConfig.AudTestProtocol.ToneSettings.Ch1Default.PropertyChanged +=
                    property_PropertyChanged;
                ActiveConfig.AudTestProtocol.ToneSettings.Ch2Default.PropertyChanged +=
                    property_PropertyChanged;
                ActiveConfig.AudTestProtocol.ToneSettings.StartFrequency.PropertyChanged +=
                    property_PropertyChanged;
                // AudTestProtocol.CommonSettings
                ActiveConfig.AudTestProtocol.CommonSettings.PropertyChanged += property_PropertyChanged;
                ActiveConfig.AudTestProtocol.CommonSettings.StartUp.PropertyChanged +=
                    property_PropertyChanged;
                // DeviceSettings
                ActiveConfig.DeviceSettings.PropertyChanged += property_PropertyChanged;
                ActiveConfig.DeviceSettings.FreeField.PropertyChanged += property_PropertyChanged;
                ActiveConfig.DeviceSettings.Print.PropertyChanged += property_PropertyChanged;
                // DeviceSettings.Printer
                ActiveConfig.DeviceSettings.Print.PrinterSettings.PropertyChanged +=
                    property_PropertyChanged;
                ActiveConfig.DeviceSettings.Print.PrintLogo.PropertyChanged += property_PropertyChanged;
                // Facility
                ActiveConfig.Facility.PropertyChanged += property_PropertyChanged;
                // Security
                ActiveConfig.Security.PropertyChanged += property_PropertyChanged;
            }
		}

	/// <summary>
	/// Initialize Defaults.
	/// Set routed events for the Unit list
	/// </summary>
		private void InitDefaults()
		{
			// LCID 1033 (en-US) is the device language until ReadConfigFromDevice supplies
			// another.
			SelectedDeviceCulture = new GsiCultureInfo(1033, false);
			// load up default config
			WatchActiveConfig();

			// logo
            if (Config != null)
			{
				// Change detection is switched off before the fields are copied and is not
				// switched back on in this method.
				ReportLogoViewModel.EnableChangeDetection(false);

				ReportLogoViewModel.Address = Config.Facility.Address;
				ReportLogoViewModel.LogoPath = Config.Facility.LogoPath;
				ReportLogoViewModel.FacilityName = Config.Facility.Name;
				ReportLogoViewModel.Phone = Config.Facility.Telephone;
				ReportLogoViewModel.WebAddress = Config.Facility.WebSite;
				ReportLogoViewModel.LogoHorizontalAlignment =
					GetAlignmentEnum(Config.DeviceSettings.Print.PrintLogo.LogoAlignmentHorizontal);
				ReportLogoViewModel.FacilityInfoVisibility = Config.DeviceSettings.Print.PrintLogo.AddFacilityInfoToLogo
					? Visibility.Visible : Visibility.Collapsed;
				ReportLogoViewModel.TextHorizontalAlignment =
					GetAlignmentEnum(Config.DeviceSettings.Print.PrintLogo.TextAlignmentHorizontal);
				ReportLogoViewModel.FontName = Config.DeviceSettings.Print.PrintLogo.FontName;
				ReportLogoViewModel.FontSize = Config.DeviceSettings.Print.PrintLogo.FontSize;

			}
        }
	#endregion

	#region properties

	/// <summary>
	/// The Active Config Property Change event.
	/// Sets the Is Dirty flag each time something is changed in the configuration
	/// </summary>
	/// <param name="sender">Sender</param>
	/// <param name="e">Event Argument</param>
	private void property_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
        // Any property of any subscribed object marks the configuration dirty; which property
        // changed is not checked.
        IsDirty = true;
	}



		/// <summary>
		/// Singleton instance
		/// </summary>
		public static AppSupport Instance
		{
			get
			{
				if (instance == null)
				{
					// The outer check skips the lock once the instance exists; the inner check
					// stops two threads that both saw null from constructing twice.
					lock (syncRoot)
					{
						if (instance == null)
						{
							instance = new AppSupport();
						}
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// Instrument running the application.
		/// Determines if ExportLanguages or MasterLanguages folder read from.
		/// </summary>
		public bool IsAsp { get; set; }

		public int GsiInstrument { get; set; }

		public int GsiDeviceType { get; set; }

		/// <summary>
		/// Active Configuration
		/// </summary>
		public GsiAudConfiguration Config { get; private set; }

		/// <summary>
		/// Used when Revert is called - device config saved on load (not including internal word list)
		/// </summary>
		private GsiAudConfiguration ConfigOriginal { get; set; }

		/// <summary>
		/// Active configuration. Is the configuration after the initial configuration has been changed.
		/// </summary>
		public GsiAudConfiguration ActiveConfig { get; private set; }


		/// <summary>
		/// List of cultures
		/// </summary>
		public ObservableCollection<GsiCultureInfo> CulturesInfos { get; }
		
		/// <summary>
		/// List of symbol settings
		/// </summary>
		public ObservableCollection<SymbolSetType> SymbolSettings { get; }

		/// <summary>
		/// Application data path
		/// </summary>
		private string AppDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    ManufacturerName, ProgramName);

		/// <summary>
		/// Asp display title
		/// </summary>
		public static string AspTitle => AspDisplayTitle;

		/// <summary>
		/// Pello display title
		/// </summary>
		public static string PelloTitle => PelloDisplayTitle;
		
        /// <summary>
        /// Define the name of the report logo file
        /// </summary>
        public const string ReportLogoFileName = "reportlogo.jpg";

		/// <summary>
		/// Report logo view model
		/// </summary>
		public ReportLogoViewModel ReportLogoViewModel { get; }

		/// <summary>
		/// location of the temp logo file
		/// </summary>
		public readonly string logoTempFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\" + ManufacturerName;

		/// <summary>
        /// Define the logo name in zip file
        /// </summary>
        public const string LogoOriginalFileName = "Logo";

		/// <summary>
		/// Zip file password
		/// </summary>
		public const string ZipFilePassword = "ZIP_FILE_PASSWORD_PLACEHOLDER";

		/// <summary>
		/// Manufacturer name string
		/// </summary>
		private const string ManufacturerName = "Sellelio-Velritec";

		/// <summary>
		/// Program Name String
		/// </summary>
		private const string ProgramName = "AudioStar Pro 2 Config App";

		/// <summary>
		/// Asp display title
		/// </summary>
		private const string AspDisplayTitle = "GSI AudioStar Pro Config App";

		/// <summary>
		/// Pello display title
		/// </summary>
		private const string PelloDisplayTitle = "GSI Pello Config App";

		/// <summary>
		/// No encryption flag
		/// </summary>
		public bool NoEncryption { get; set; }

		/// <summary>
		/// Clear password flag
		/// </summary>
		public bool ClearPassword { get; set; }

        /// <summary>
        /// Is dirty flag. Is set if any property changes. Cleared when the config is saved.
        /// </summary>
        public bool IsDirty { get; set; }

		/// <summary>
		/// Event args used to send a message after a task is complete
		/// </summary>
		public MessageEventArgs CompletionEventArgs { get; set; }

		/// <summary>
		/// authorization handler delegate object
		/// </summary>
		public IAuthorizationHandler AuthorizationHandler { get; set; }

		/// <summary>
		/// Selected device culture
		/// </summary>
		public GsiCultureInfo SelectedDeviceCulture { get; set; }

		/// <summary>
		/// Zip configuration file name
		/// </summary>
		public string ZipConfigurationXmlFileName => FileNames.DevSettings;

		/// <summary>
		/// File name
		/// </summary>
		public string FileName { get; set; }
		
		/// <summary>
		/// List of the internal word list from the active configuration
		/// </summary>
		public IList<string> ActiveInternalWordList { get; internal set; }

		/// <summary>
		/// List of the internal word list from the device
		/// </summary>
		public IList<string> DeviceInternalWordList { get; }
		
		/// <summary>
		/// Speech tracks by cd
		/// </summary>
        public Dictionary<string, List<string>> SpeechTracksByCd { get { return speechTracksByCd; } }
        private static Dictionary<string, List<string>> speechTracksByCd;

        /// <summary>
        /// Log File Dir Path
        /// </summary>
        public string LogFileDirPath => Path.Combine(AppDataPath, "Logs");
		public string FileDialogLastUsedFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// Title
        /// </summary>
        public string Title
		{
			get
			{
				// The title is recomputed on every read, so a change to IsAsp shows on the next
				// read.
				title = IsAsp ? AspTitle : PelloTitle;
				return title;
			}
		}
		#endregion

		#region methods

		/// <summary>
		/// Initialize the logging module
		/// </summary>
		/// <param name="logfileName">Optional log file name, passing empty string will result in logging
		///    configured by the configuration file</param>
		public void InitializeLogging(string logfileName)
		{
            GsiLogger.Instance.InitializeLogging(logfileName, string.Empty, LogFileDirPath);
		}

        public void ConfigureLogging(string logfileName)
        {
            ValbeLia.ObdeVo.Logging.LogService.ConfigureLogging(LogFileDirPath, logfileName);
        }

        public static void SaveConfigToDevice(Dispatcher moduleDispatcher, Device.ArmstrongDeviceConnection device)
	    {
	        log.Info("SaveConfigToDevice method");
			var fileHandler = device.GetInterface<IFileHandler>();
	        // Without a file handler nothing at all is written, not even language or clock.
	        if (fileHandler == null)
	        {
	            Instance.CompletionEventArgs.Successful = false;
	            Instance.CompletionEventArgs.Message = Resources.SaveConfigFileError;
	            Instance.CompletionEventArgs.ShowMessage = true;
	            log.Error("SaveConfigToDevice Failed to Get Interface");
				return;
	        }
			byte[] logoImageBytes = null;
			// With ClearPassword set, no logo is rendered and none is sent to the device.
			if (!Instance.ClearPassword)
			{
				// Invoke blocks until the lambda finishes on the dispatcher thread, so
				// logoImageBytes is filled before SaveLogoFile reads it.
				moduleDispatcher.Invoke(() =>
				{
					var vm = new ReportLogoViewModel
					{
						LogoHorizontalAlignment = GetAlignmentEnum(Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.LogoAlignmentHorizontal),
						TextHorizontalAlignment = GetAlignmentEnum(Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.TextAlignmentHorizontal),
						FacilityInfoVisibility = Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.AddFacilityInfoToLogo
							? Visibility.Visible : Visibility.Collapsed,
						FontName = Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.FontName,
						FontSize = Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.FontSize,
						FacilityName = Instance.ActiveConfig.Facility.Name,
						Address = Instance.ActiveConfig.Facility.Address,
						LogoPath = Instance.ActiveConfig.Facility.LogoPath,
						WebAddress = Instance.ActiveConfig.Facility.WebSite,
                        Phone = Instance.ActiveConfig.Facility.Telephone
                    };

					
					logoImageBytes = vm.RenderLogo();
				});
			}

			var timeToSend = device.GetDateTimeToSend(DateTime.Now);
			device.SetLanguageSettings(Instance.SelectedDeviceCulture, Instance.SelectedDeviceCulture.IsHidden);
			device.SetDateAndTime(timeToSend);
			if (!Instance.ClearPassword)
			{
				device.SaveLogoFile(logoImageBytes, fileHandler);
			}
            device.SaveUserSettings();
			device.SaveExternalWordListFile();

            // Keep this after every write above, so the device is notified only once settings,
            // logo and word list are stored.
            device.OperateOnInterface<Ixtador.Spirit.ClinicInformation.Interface.INotify>(notify =>
			{
				// ReSharper disable once LocalizableElement
				notify.NotifyConfigurationUpdated();
			}
			);
		}

		/// <summary>
		/// Read configuration from device
		/// </summary>
		/// <param name="moduleDispatcher">Dispatcher</param>
		/// <param name="device">The armstrong device connection</param>
		public static void ReadConfigFromDevice(Dispatcher moduleDispatcher,
            Device.ArmstrongDeviceConnection device)
		{
		    log.Info("ReadConfigFromDevice method");
			// This starts as success with no message; each failing step below overrides it.
			Instance.CompletionEventArgs = new MessageEventArgs
			{
				Message = string.Empty,
				Successful = true,
				ShowMessage = false
			};
			bool success = false;
		    var fileHandler = device.GetInterface<IFileHandler>();
            if (fileHandler == null)
            {
                Instance.CompletionEventArgs.Successful = false;
                Instance.CompletionEventArgs.Message =
                    Resources.ErrorConfigFileExistsPhrase;
                Instance.CompletionEventArgs.ShowMessage = true;
                log.Error("ReadConfigFromDevice Failed to Get Interface");
                return;
            }

            var xmlUser = device.ReadSettings();
			if (xmlUser == null)
			{
				Instance.CompletionEventArgs.Successful = false;
				Instance.CompletionEventArgs.Message =
                    Resources.ErrorConfigFileExistsPhrase;
				Instance.CompletionEventArgs.ShowMessage = true;
                log.Error("ReadConfigFromDevice CompletionEventArgs:" + Instance.CompletionEventArgs.Message + " ");

                return;
            }
			GsiCultureInfo languageSetting = device.GetLanguageSettings();

			moduleDispatcher.Invoke(() =>
			{
				GsiAudConfiguration config;

				// Read AudioStar Pro configuration
				success = GsiAudConfiguration.Deserialize(xmlUser.OuterXml, out config);
				success = GsiAudConfiguration.Deserialize(xmlUser.OuterXml, out var activeConfig);
				GsiAudConfiguration.Deserialize(xmlUser.OuterXml, out var original);

				if (!success)
				{
					Instance.CompletionEventArgs.Successful = false;
					Instance.CompletionEventArgs.Message =
                        Resources.LoadConfigFileError;
					Instance.CompletionEventArgs.ShowMessage = true;
                    log.Error("ReadConfigFromDevice CompletionEventArgs:" + Instance.CompletionEventArgs.Message + " ");

					// This return leaves only the lambda; the logo and word list reads below still
					// run.
					return;
				}

				Instance.SelectedDeviceCulture = languageSetting;
				Instance.Config = config;
				Instance.ConfigOriginal = original;
				Instance.ActiveConfig = activeConfig;
				Instance.WatchActiveConfig();
				SendReloadConfig(reloadAll: true);
			});

            /////////////////////////////////////////
            // Instrument logo
            /////////////////////////////////////////
            success = device.ReadLogoFile(fileHandler);
			// Each failing step overwrites Message, so when several fail only the last error is
			// reported, while Successful stays false.
			if (!success)
			{
				Instance.CompletionEventArgs.Successful = false;
				Instance.CompletionEventArgs.Message =
                    Resources.ReportLogoErrorPhrase;
				Instance.CompletionEventArgs.ShowMessage = true;
                log.Error("ReadConfigFromDevice CompletionEventArgs:" + Instance.CompletionEventArgs.Message + " ");
            }

            /////////////////////////////////////////
            // External Word List
            /////////////////////////////////////////
            success = ReadExternWordListFromDevice(device);
			if (!success)
			{
				Instance.CompletionEventArgs.Successful = false;
				Instance.CompletionEventArgs.Message =
                    Resources.ExWordListErrorPhrase;
				Instance.CompletionEventArgs.ShowMessage = true;
                log.Error("ReadConfigFromDevice CompletionEventArgs:" + Instance.CompletionEventArgs.Message + " ");
            }
		}

        #endregion
        /// <summary>
        /// Read the external word list from the device
        /// </summary>
        /// <param name="device">The device to read the external word list from</param>
        private static bool ReadExternWordListFromDevice(Device.ArmstrongDeviceConnection device)
        {
            log.Info("ReadExternWordListFromDevice method");
			bool success = true;

			return success;
		}

		/// <summary>
		/// Load config
		/// </summary>
		/// <param name="path">Configuration XML; XML that does not parse throws and nothing is changed</param>
		public static void LoadConfig(string path)
		{
		    log.Info("LoadConfig method");
			// Read AudioStar Pro configuration
			GsiAudConfiguration configuration;
			if (!GsiAudConfiguration.Deserialize(path, out configuration))
			{
				throw new InvalidDataException("LoadConfig could not parse the configuration");
			}
			GsiAudConfiguration.Deserialize(path, out var activeConfiguration);
			GsiAudConfiguration.Deserialize(path, out var original);

			// Config, ConfigOriginal and ActiveConfig are separate copies.
			Instance.Config = configuration;
			Instance.ConfigOriginal = original;
			Instance.ActiveConfig = activeConfiguration;
			Instance.WatchActiveConfig();

			// Tell the system to reload all data
			SendReloadConfig(reloadAll: true);
		}

		/// <summary>
		/// Create a new configuration
		/// </summary>
		public static void NewConfig()
		{
		    log.Info("NewConfig method");
			Instance.FileName = string.Empty;
			Instance.Config = new GsiAudConfiguration();
			Instance.ConfigOriginal = new GsiAudConfiguration();
			Instance.ActiveConfig = new GsiAudConfiguration();

            // load up wordlist
			Instance.ActiveInternalWordList.Clear();
			// NewConfig empties both lists, so a later RevertConfig restores an empty active list.
			Instance.DeviceInternalWordList.Clear();
			// load up default config
			Instance.LoadDefaultConfig();

			// Tell the system to reload all data (but don't reload M-R data)
			SendReloadConfig();
		}

		/// <summary>
		/// Revert the configuration back to the last device configuration
		/// </summary>
		public static void RevertConfig()
		{
		    log.Info("RevertConfig method");
			// Load copies of the original configuration
			GsiAudConfiguration.Deserialize(instance.ConfigOriginal.Serialize(), out var configuration);
			GsiAudConfiguration.Deserialize(instance.ConfigOriginal.Serialize(), out var activeConfiguration);

			instance.Config = configuration;
			Instance.ActiveConfig = activeConfiguration;
			Instance.WatchActiveConfig();

			Instance.ActiveInternalWordList.Clear();
			// The active list is refilled from the device copy, so afterwards both hold the same
			// words in the same order.
			foreach (string word in Instance.DeviceInternalWordList)
			{
				Instance.ActiveInternalWordList.Add(word);
			}

			// Tell the system to reload all data
			SendReloadConfig(reloadAll: true);
		}

		/// <summary>
		/// Save configuration - similar to save as but doesn't ask for file name
		/// </summary>
		public static void SaveConfig()
		{
		    log.Info("SaveConfig method");
			var globalSettings = new GlobalSettings(instance.IsAsp);
			string logoOriginalFilePath = string.Empty;
            string tempFileName = string.Empty;
            string zipConfigurationFileExtension = globalSettings.ConfigFileExtension;
			// Dictionary.Add throws on a duplicate key, so every entry name added below must
			// differ.
			var files = new Dictionary<string, byte[]>();
			// If the remembered folder no longer exists, InitialDirectory is left empty and the
			// dialog picks its own start folder.
			bool valueToReturn = Directory.Exists(Instance.FileDialogLastUsedFolder);

			var dialog = new SaveFileDialog
			{
				AddExtension = true,
				CheckFileExists = false,
				ValidateNames = true,
				CheckPathExists = true,
				InitialDirectory = valueToReturn ? Instance.FileDialogLastUsedFolder : string.Empty,
				DefaultExt = zipConfigurationFileExtension,
				// ReSharper disable once ExceptionNotDocumented
				Filter = "GSI configuration files|*." + zipConfigurationFileExtension,
				FileName = Instance.FileName

			};

			if (dialog.ShowDialog() == true && dialog.FileName.Length > 0)
			{
				// This folder is remembered for the next dialog even if writing the archive then
				// fails.
				Instance.FileDialogLastUsedFolder = Path.GetDirectoryName(dialog.FileName);
				// logo has to get saved from here
				if (!Instance.ActiveConfig.Facility.LogoPath.Equals(string.Empty))
				{
					// extension of file will determine Report logo/image file name
					logoOriginalFilePath = LogoOriginalFileName + Path.GetExtension(Instance.ActiveConfig.Facility.LogoPath);
					tempFileName = Path.GetFileName(Instance.ActiveConfig.Facility.LogoPath);
				}
				// Neither logo is archived unless the LogoPath file still exists.
				if (!string.IsNullOrEmpty(tempFileName) && File.Exists(Instance.ActiveConfig.Facility.LogoPath))
				{
					var vm = new ReportLogoViewModel
					{
						LogoHorizontalAlignment = GetAlignmentEnum(Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.LogoAlignmentHorizontal),
						TextHorizontalAlignment = GetAlignmentEnum(Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.TextAlignmentHorizontal),
						FacilityInfoVisibility = Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.AddFacilityInfoToLogo
							? Visibility.Visible : Visibility.Collapsed,
						FontName = Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.FontName,
						FontSize = Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.FontSize,
						FacilityName = Instance.ActiveConfig.Facility.Name,
						Address = Instance.ActiveConfig.Facility.Address,
						LogoPath = Instance.ActiveConfig.Facility.LogoPath,
						WebAddress = Instance.ActiveConfig.Facility.WebSite,
						Phone = Instance.ActiveConfig.Facility.Telephone
					};

					byte[] bitmapImage = vm.RenderLogo();
					// The report logo is archived only when rendering yields bytes; the facility
					// logo below does not depend on it.
					if (bitmapImage != null && bitmapImage.Length > 0)
					{
						// Add report logo if there is a logo to add - i.e. Only the logo should be added to the zip file.
						files.Add(ReportLogoFileName, bitmapImage);
                        string logoPath = Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.ReportLogoPath;
                        App.log.Info("instrument printer information logo path is: " + logoPath);
						string updatedLogoPath = Path.GetDirectoryName(vm.LogoPath) + "\\" + ReportLogoFileName;
						// This runs before Serialize below, so the archived XML carries the new
						// report logo path. That path is the source logo's directory plus
						// reportlogo.jpg, e.g. C:\Images\clinic.png gives
						// C:\Images\reportlogo.jpg.
						Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.ReportLogoPath = updatedLogoPath;

					}
					if (File.Exists(Instance.ActiveConfig.Facility.LogoPath))
					{
						var image = new Bitmap(Instance.ActiveConfig.Facility.LogoPath);
						var imageConverter = new ImageConverter();
						byte[] imageBytes = (byte[]) imageConverter.ConvertTo(image, typeof(byte[]));
						image.Dispose();

						// Add facility logo
						files.Add(logoOriginalFilePath, imageBytes);
                        string logoPath = Instance.ActiveConfig.Facility.LogoPath;
                        App.log.Info("facility setting clinic logo path is: " + logoPath);
                    }
				}

				string configurationContent = Instance.ActiveConfig.Serialize(Encoding.UTF8);

				// Add normal configuration file
				files.Add(Instance.ZipConfigurationXmlFileName, Encoding.UTF8.GetBytes(configurationContent));


				var deviceHardwareDescription = Instance.SelectedDeviceCulture;
				// The "0000" format pads the LCID to at least four digits, e.g. 1033 gives
				// LanguageSetting.1033; longer LCIDs keep every digit.
				string file = $"LanguageSetting.{deviceHardwareDescription.Lcid:0000}";
				var languageSetting = file;
				file = $"LanguageHide.{deviceHardwareDescription.Lcid:0000}";
				string languageIsHide = file;
				// This is added with null content; the entry name alone carries the language and,
				// below, the hidden flag.
				files.Add(languageSetting, null);
				if (deviceHardwareDescription.IsHidden)
				{
					files.Add(languageIsHide, null);
				}

				// ZipFilePassword is passed only when NoEncryption is false.
				ZipHelper.CreateZipFile(dialog.FileName, files, Instance.NoEncryption ? null : ZipFilePassword);
				Instance.IsDirty = false;

			    // This is set only after the archive is written, so a failed write keeps the
			    // previous name as the next dialog default.
			    Instance.FileName = dialog.FileName;
			}
		}

		/// <summary>
		/// Send Reload message
		/// </summary>
		/// <param name="reloadAll">An optional parameter (defaults to false), 
		/// indicates that all data needs to be reloaded, including M-R</param>
		private static void SendReloadConfig(bool reloadAll = false)
		{
		    log.Info("SendReloadConfig method");
			var reload = new ReloadConfigMessage();
			if (reloadAll)
			{
				reload.ReloadReliability = true;
			}
			Messenger.Default.Send(reload);
		}

		/// <summary>
		/// Convert from the project ConfigData enum to the WPF enum
		/// </summary>
		/// <param name="value">Project ConfigData enum value</param>
		/// <returns>HorizontalAlignment enum value</returns>
		static public HorizontalAlignment GetAlignmentEnum(HorizontalAlignType value)
		{
			switch (value)
			{
				case HorizontalAlignType.Center:
					return HorizontalAlignment.Center;
				case HorizontalAlignType.Left:
					return HorizontalAlignment.Left;
				case HorizontalAlignType.Right:
					return HorizontalAlignment.Right;
			}

			// Values other than Center, Left and Right fall back to Center.
			return HorizontalAlignment.Center;
		}

		/// <summary> 
		///    Adjust the image to fit within the given dimensions.
		/// </summary> 
		/// <param name="inWidth">The new width of the image</param>
		/// <param name="inHeight">The new height of the image</param> 
		/// <returns>adjustedImage - a bitmap of the adjusted image</returns> 
		public Bitmap FixedSize(Image orgImage, int inWidth, int inHeight)
		{
			// Changes in image size required to fit within the given that does not change
			//     the proportional size of the image
			int origImageWidth = orgImage.Width;
			int origImageHeight = orgImage.Height;
			// The image is scaled to fit inside inWidth by inHeight while keeping its proportions.
			// For example, 800x400 into 200x200 gives ratios 0.25 and 0.5; the smaller wins, so
			// the result is 200x100.
			float widthRatio = (float)inWidth / origImageWidth;
			float heightRatio = (float)inHeight / origImageHeight;
			float ratio = heightRatio < widthRatio ? heightRatio : widthRatio;
			// The int casts truncate. If either side truncates to 0, the Bitmap constructor throws
			// ArgumentException.
			int newImageWidth = (int)(origImageWidth * ratio);
			int newImageHeight = (int)(origImageHeight * ratio);

			// Set up the adjusted image
			var adjustedImage = new Bitmap(newImageWidth, newImageHeight, PixelFormat.Format24bppRgb);
			adjustedImage.SetResolution(96, 96);
			Graphics graphics = Graphics.FromImage(adjustedImage);
			// The 24bpp target has no alpha, so transparent source pixels come out as this white
			// fill.
			graphics.Clear(Color.White);

			// Set the properties on how to resize the image
			graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

			var destRectangle = new Rectangle(0, 0, newImageWidth, newImageHeight);
			var imageToDraw = new Rectangle(0, 0, origImageWidth, origImageHeight);

			// Draw the image
			graphics.DrawImage(orgImage, destRectangle, imageToDraw, GraphicsUnit.Pixel);
			// Release the image
			graphics.Dispose();

			return adjustedImage;
		}

		/// <summary>
		/// Loads the base config file
		/// </summary>
		private void LoadDefaultConfig()
		{
		    log.Info("LoadDefaultConfig method");
			// load up default config
			string runningDirectory = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location);
			if (string.IsNullOrEmpty(runningDirectory))
			{
				return;
			}

			string defaultConfigfile = Path.Combine(runningDirectory, FileNames.DevSettings);

		    if (File.Exists(defaultConfigfile))
		    {
		        GsiAudConfiguration.LoadFromFile(defaultConfigfile, out var config);
		        GsiAudConfiguration.LoadFromFile(defaultConfigfile, out var activeConfig);
		        GsiAudConfiguration.LoadFromFile(defaultConfigfile, out var originalConfig);

		        Config = config;
		        ConfigOriginal = originalConfig;
		        ActiveConfig = activeConfig;
            }
		    else
		    {
		        log.Error("LoadDefaultConfig file not found");
		    }

			// This runs whether or not the default file was found. Without the file, it works on
			// the blank configurations built earlier.
			InitDefaults();
		}


	}
}
