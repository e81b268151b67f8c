/*
 * Gives the configuration tool one connection to a hardware device. It has the instrument service
 * release the device over a named pipe, authorizes the current user against the admins in the
 * device's own settings, and acquires and connects the hardware. It then switches the device to
 * the requested PC control mode. The file, clock and diagnostics operations go through
 * OperateOnInterface, which fetches an interface from the hardware and skips the action when none
 * is available, so the wrapper returns its default. The hardware handle and the control mode
 * interface are shared state guarded by one static lock. Close clears them so the next call
 * reacquires the hardware, and it can hand the device back to the instrument service.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Xml;
using CommonInterfaceDefs.SpiritII;
using ConfigBase.Interface;
using ConfigBase.Logging;
using ConfigBase.Model;
using ValbeLia.AudiometryPrivateInterface;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.StandardCommunication;
using ZALNERO.Spirit.SpiritHardware;
using NLog;
using Ixtador.Spirit.ClinicInformation.Interface;

namespace ConfigBase.Device
{
	public abstract class DeviceConnectionBase : IDeviceConnection
	{
		private const string PrivateServerUrl = "net.pipe://localhost/IxtadorInstrumentService/PrivateServer";
		/// <summary>
		/// Wait time passed to the instrument service when it is asked to release the device; Open
		/// uses it unless the caller gives another.
		/// </summary>
		protected const int InstrumentServiceDefaultTimeout = 30;
		private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof (DeviceConnectionBase));
		/// <summary>
		/// Static, so one lock serializes hardware access across every instance, not just this one.
		/// Monitor locks are reentrant, which lets GetHardware call Close while holding it.
		/// </summary>
		private static readonly object hardwareSyncLock = new object();
		/// <summary>
		/// Fetched by Open; Close resets the device to RemoteControlled through it and then clears
		/// it.
		/// </summary>
		private IPcControlMode deviceControlMode;
		private readonly IAuthorizationHandler authorizer;
		/// <summary>
		/// Mode requested at construction; it survives Close, so a later Open applies it again.
		/// </summary>
		private PcControlMode controlMode;
		/// <summary>
		/// Created lazily by GetHardware and set back to null by Close, which makes the next access
		/// acquire and connect afresh.
		/// </summary>
		private IGeneralHardware hardware;
		/// <summary>
		/// Identifies the device to the instrument service, while spiritDeviceId identifies it to
		/// the hardware factory.
		/// </summary>
		private readonly int instrumentServiceDeviceId;
		private readonly int spiritDeviceId;
		/// <summary>
		/// When set, Authorize succeeds without checking any credentials.
		/// </summary>
		private bool clearPassword;

		/// <summary>
		/// With autoOpen, a failed Open or an exception leaves the device closed without handing it
		/// back to the instrument service. An exception is rethrown after that cleanup, but a false
		/// result is only logged, so callers must check IsOpen.
		/// </summary>
		protected DeviceConnectionBase(IAuthorizationHandler authorizer, PcControlMode mode, bool autoOpen, int instrumentServiceDeviceId, int spiritDeviceId, 
			bool clearPW)
		{
		    log.Info( "DeviceConnectionBase constructor");
            this.authorizer = authorizer;

			this.instrumentServiceDeviceId = instrumentServiceDeviceId;
			this.spiritDeviceId = spiritDeviceId;
			this.controlMode = mode;
			clearPassword = clearPW;
			try
			{
				if (autoOpen)
				{
					if (!this.Open())
					{
						this.Close(false);
                        log.Error("Error opening device.");
					}
				}
			}
			catch (Exception ex)
			{
				this.Close(false);
				log.Warn(ex, "Error opening device.");
				throw;
			}
		}

		/// <summary>
		/// True only between a successful Open and the next Close or failed Open.
		/// </summary>
		public bool IsOpen { get; private set; }

	    /// <summary>
	    /// Returns the path under the device root. It falls back to the application folder only
	    /// when the root file reads back as a non-null, zero-length array; a null result keeps the
	    /// root path. A null handler gives an empty string, which ReadSettings treats as no
	    /// settings.
	    /// </summary>
	    protected static string GetPathToUserSettings(IFileHandler fh, string baseFileName)
	    {
	        if (fh == null)
	            return string.Empty;

	        string devSettingsFilePath = Path.Combine(fh.GetFolderPath(DirectoryLocation.Root), baseFileName);

            var fileData = fh.GetFile(devSettingsFilePath);
	        if (null != fileData && fileData.Length == 0)
	        {
	            // Try App Dir
	            devSettingsFilePath = Path.Combine(SpiritIIApplication.GetCurrentApplicationPath(fh), baseFileName);
	        }

            return devSettingsFilePath;
	    }

        /// <summary>
        /// Same fallback as GetPathToUserSettings, but it starts in folderPath and falls back to
        /// the AppData folder, where a null name becomes empty.
        /// </summary>
        private static string GetFilePathApp(IFileHandler fh, string baseFileName, string folderPath)
        {
            var filePath = Path.Combine(folderPath, baseFileName);
            var fileData = fh.GetFile(filePath);
            if (fileData != null && fileData.Length == 0)
            {
                // Try App Dir
                filePath = Path.Combine(fh.GetFolderPath(DirectoryLocation.AppData), baseFileName ?? "");
            }
            return filePath;
        }

	    /// <summary>
	    /// Decodes with StreamReader's default, UTF-8 with byte order mark detection; null or empty
	    /// data yields an empty string.
	    /// </summary>
	    public static string GetFileText(IFileHandler fh, string filePath)
	    {
	        string fileText = string.Empty;
            var fileData = fh.GetFile(filePath);
	        if (fileData != null && fileData.Length > 0)
	        {
	            using (var ms = new MemoryStream())
	            {
	                ms.Write(fileData, 0, fileData.Length);
	                ms.Position = 0;

	                using (var sr = new StreamReader(ms))
	                {
	                    fileText = sr.ReadToEnd();
	                }
	            }
	        }

	        return fileText;
	    }

	    public static void SetFileText(IFileHandler fh, string filePath, string fileText)
	    {
	        using (var ms = new MemoryStream())
	        {
	            using (var sw = new StreamWriter(ms))
	            {
	                sw.Write(fileText);
	                // Flushing before ToArray is needed, otherwise text still buffered in the
	                // writer would be missing from the saved bytes; the writer's default is UTF-8
	                // without a byte order mark.
	                sw.Flush();
	                fh.SetFile(filePath, ms.ToArray());
	            }
	        }
	    }

        /// <summary>
        /// Failures are handled per file: a file that throws is logged and left out. A repeated
        /// name makes Dictionary.Add throw, so only its first result is kept. Without a file
        /// handler the dictionary comes back empty.
        /// </summary>
        public Dictionary<string, byte[]> GetDeviceFiles(IEnumerable<string> filesToGet)
        {
            log.Info("GetDeviceFiles method");
            var files = new Dictionary<string, byte[]>();
            OperateOnInterface<IFileHandler>(fh =>
            {
                foreach (var f in filesToGet)
                {
                    try
                    {
                        files.Add(f, fh.GetFile(f));
                    }
                    catch (Exception ex)
                    {
                        log.Warn(string.Format("Unable to retrieve file from device {0}. Error message: {1}\\r\\n{2}", f, ex.Message, ex));
                    }
                }
            });

            return files;
        }

		/// <summary>
		/// Resolves filePath with the same root-then-application-folder fallback as the settings
		/// file. It returns null when no data is found, while malformed XML throws from Load.
		/// </summary>
		public XmlDocument ReadProtocols(IFileHandler fh, string filePath)
		{
		    log.Info("ReadProtocols method");
            byte[] fileData = fh.GetFile(GetPathToUserSettings(fh, filePath));
			if (fileData != null && fileData.Length > 0)
			{
				// read from file
				var protocols = new XmlDocument();
				using (MemoryStream ms = new MemoryStream())
				{
					ms.Write(fileData, 0, fileData.Length);
					ms.Position = 0;
					protocols.Load(ms);
				}
				return protocols;
			}

			return null;
		}

		/// <summary>
		/// Returns null when no file handler is available, because the path is then empty, or when
		/// the settings file is missing or empty.
		/// </summary>
		public XmlDocument ReadSettings()
		{
            log.Info("ReadSettings method");
            var fileHandler = GetInterface<IFileHandler>();
            string path = GetPathToUserSettings(fileHandler, FileNames.DevSettings);
            if (string.IsNullOrEmpty(path))
                return null;

            var fileData = fileHandler?.GetFile(path);
			if (fileData != null && fileData.Length > 0)
			{
				// read user settings from file
				var doc = new XmlDocument();
				using (MemoryStream ms = new MemoryStream())
				{
					ms.Write(fileData, 0, fileData.Length);
					ms.Position = 0;
					doc.Load(ms);
				}
				return doc;
			}

			return null;
		}

        /// <summary>
        /// Any failure, whether from reading or from constructing the Instrument, yields null,
        /// which the authorization code treats as nothing configured.
        /// </summary>
        protected virtual Instrument ReadInstrumentSettings()
        {
            Instrument result = null;

            log.Info("Reading Instrument Settings");

            try
            {
                result = new Instrument(ReadSettings());
            }
            catch 
            {
                // Ignore errors.
            }

            return result;
        }


        /// <summary>
        /// A missing interface raises no error: the action never runs, so callers must start from a
        /// default result.
        /// </summary>
        public void OperateOnInterface<T>(Action<T> action)
        {
            log.Info("OperateOnInterface method");
            var hardwareInterface = GetInterface<T>();
            if (hardwareInterface != null)
            {
                action(hardwareInterface);
            }
            else
            {
                log.Error($"Unable to acquire interface ({typeof (T)}) for device");
            }
        }

	    /// <summary>
	    /// Each call goes through GetHardware, which may acquire and reconnect the device with
	    /// several seconds of retries; default(T) means no hardware was available.
	    /// </summary>
	    public T GetInterface<T>()
	    {
	        var hw = GetHardware(); 
	        if (hw != null)
	        {
	            return hw.GetInterface<T>();
	        }

	        return default(T);
	    }

        /// <summary>
        /// Admins come from the device's own user list, each carrying its user name and password;
        /// with no settings the list stays empty.
        /// </summary>
        private AuthorizationRequirements GetDeviceAuthorizationRequirements()
        {
            log.Info("GetDeviceAuthorizationRequirements method");
            var adminLoginIds = new List<AuthenticationInfo>();

            var instrument = ReadInstrumentSettings();

            if (instrument?.UserList != null)
            {
                // Get the admins to use for device authentication
                adminLoginIds.AddRange(instrument.UserList.Where(u => u.IsAdmin)
                    .Select(u => new AuthenticationInfo(u.UserName, u.Password)));
            }

            return new AuthorizationRequirements
            {
                AuthorizationType = GetLoginMethodType(instrument),
                Admins = adminLoginIds
            };
        }

        /// <summary>
        /// RequireLoginID together with RequirePassword gives RequireAuthentication, and
        /// RequireLoginID alone gives RequireLoginId. Anything else gives AutomaticAdmin, including
        /// RequirePassword without RequireLoginID and no user list at all.
        /// </summary>
        private ShelbyConfigData.LoginPolicyEnum GetLoginMethodType(Instrument instr)
        {
            log.Info("GetLoginMethodType method");
            // default, if nothing has been configured, is the Admin always logged in
            if (instr?.UserList != null)
            {
                if (instr.RequireLoginID && instr.RequirePassword)
                    return ShelbyConfigData.LoginPolicyEnum.RequireAuthentication;

                return instr.RequireLoginID
                    ? ShelbyConfigData.LoginPolicyEnum.RequireLoginId
                    : ShelbyConfigData.LoginPolicyEnum.AutomaticAdmin;
            }

            // default is Admin login only
            return ShelbyConfigData.LoginPolicyEnum.AutomaticAdmin;
        }

		protected virtual bool Authorize()
		{
		    log.Info("Authorize method");
            // temp fix for communication from device to app using communication is to clear password from settings.json file
		    if (clearPassword)
		        return true;

			// Stays NotAuthorized when there is no authorizer, so Open then fails.
			var result = AuthorizationResult.NotAuthorized;
			var requirements = GetDeviceAuthorizationRequirements();

		    if (authorizer != null)
		    {
                // The current user's credentials are checked against the requirements read from
                // the device.
                result = authorizer.Authorize(authorizer.CurrentAuthorization.authenticationInfo, requirements);
            }

            return result.isAuthorized;
        }

		/// <summary>
		/// The chosen language is stored only in the extension of an empty marker file. All
		/// existing LanguageSetting files are removed and one is written for the new LCID;
		/// LanguageHide files are cleared the same way, and a new one is written only when
		/// setHiddenFile is set. Failures removing hide files are ignored, while any other failure
		/// is logged and rethrown.
		/// </summary>
		public virtual void SetLanguageSettings(GsiCultureInfo cultureInfo, bool setHiddenFile)
		{
		    log.Info("SetLanguageSettings");
            OperateOnInterface<IFileHandler>(fh =>
			{
				// The LCID is zero padded to four digits, e.g. Lcid 1033 gives
				// LanguageSetting.1033 and Lcid 7 gives LanguageSetting.0007.
				var lcidLanguageSettingFileName = string.Format("LanguageSetting.{0:0000}", cultureInfo.Lcid);
				var lcidLanguageHideFileName = string.Format("LanguageHide.{0:0000}", cultureInfo.Lcid);
				var deviceAppPath = fh.GetFolderPath(DirectoryLocation.Root);
				var currentSettings = fh.GetFileNames(deviceAppPath, "LanguageSetting.*");
			    var currentHides = fh.GetFileNames(deviceAppPath, "LanguageHide.*");
                var lcidLanguageSettingFilePath = Path.Combine(deviceAppPath, lcidLanguageSettingFileName);

				var lcidLanguageHideFilePath = Path.Combine(deviceAppPath, lcidLanguageHideFileName);

                //Set hidden language settings
			    try
			    {
			        foreach (var setting in currentSettings)
			        {
                        fh.DeleteFile(Path.Combine(deviceAppPath, setting));
			        }

                   // A null text writes the marker with null content through SaveFile.
                   SaveTextFile(lcidLanguageSettingFilePath, null);

                    //Set hidde settings
                    try
			        {
			            foreach (var setting in currentHides)
			            {
			                 fh.DeleteFile(Path.Combine(deviceAppPath, setting));
			            }
			        }
			        catch
			        { //if we are trying to revert we don't need to find the hide file. Don't error if we don't find it.
			        }
                   if(setHiddenFile)
                        SaveTextFile(lcidLanguageHideFilePath, null);
			    }
			    catch (Exception ex)
			    {
			        log.Warn(ex, "Failed to Set Language");
			        throw;
			    }
            });
		}


		/// <summary>
		/// Reads the LCID back from the marker file's extension. A hide file takes precedence over
		/// a setting file and is passed to GsiCultureInfo.Get with true. For example,
		/// LanguageHide.1033 gives the extension .1033 and then 1033. With no marker, no file
		/// handler or an extension that does not parse, the English US default is returned.
		/// </summary>
		public virtual GsiCultureInfo GetLanguageSettings()
		{
		    log.Info("GetLanguageSettings");
            var cultureInfo = GsiCultureInfo.EnglishUs;

			OperateOnInterface<IFileHandler>(fh =>
			{
				var deviceAppPath = fh.GetFolderPath(DirectoryLocation.Root);
				var lcidLanguageSettingFilePath = fh.GetFileNames(deviceAppPath, "LanguageSetting.*").FirstOrDefault();
                var lcidLanguageHideFilePath = fh.GetFileNames(deviceAppPath, "LanguageHide.*").FirstOrDefault();

                //first check if the user hid all languages but the base language.
                if (!string.IsNullOrWhiteSpace(lcidLanguageHideFilePath))
			    {
			        try
			        {
			            var lang = Path.GetExtension(lcidLanguageHideFilePath).Replace(".", "");
			            cultureInfo = GsiCultureInfo.Get(int.Parse(lang,CultureInfo.InvariantCulture), true);
			        }
			        catch
			        {
			            //Pick the English US language safely.
			        }

			    }
                else if (!string.IsNullOrWhiteSpace(lcidLanguageSettingFilePath))
				{
				    try
				    {
				        var lang = Path.GetExtension(lcidLanguageSettingFilePath).Replace(".", "");
				        cultureInfo = GsiCultureInfo.Get(int.Parse(lang, CultureInfo.InvariantCulture),false);
				    }
				    catch
				    {
                        // Pick the English US language safely.
                    }
				
				}
            });

			return cultureInfo;
		}

		public virtual void SetDateAndTime(DateTime dateAndTime)
		{
		    log.Info("SetDateAndTime");
            OperateOnInterface<IRealTimeClock>(rtc =>
			{
				rtc.DateTime = dateAndTime;
			});
		}

		/// <summary>
		/// Null when the device exposes no real-time clock.
		/// </summary>
		public virtual DateTime? GetDateAndTime()
		{
		    log.Info("GetDateAndTime");
            DateTime? result = null;
			OperateOnInterface<IRealTimeClock>(rtc =>
			{
				result = rtc.DateTime;
			});

			return result;
		}

		/// <summary>
		/// Null when no file handler is available.
		/// </summary>
		public virtual byte[] ReadFileBytes(string path)
		{
		    log.Info("ReadFileBytes");
            byte[] result = null;
			OperateOnInterface<IFileHandler>(fileHandler =>
			{
				result = fileHandler.GetFile(path);
			});

			return result;
		}

        public virtual string ReadTextFile(string path)
        {
            return ReadTextFile(path, Encoding.UTF8);
        }


		/// <summary>
		/// Unlike GetFileText, this does not strip a byte order mark; Encoding.GetString decodes it
		/// as a character.
		/// </summary>
		public virtual string ReadTextFile(string path, Encoding encoding)
		{
		    log.Info("ReadTextFile method");
            var fileBytes = ReadFileBytes(path);
			return encoding.GetString(fileBytes);
		}

		public virtual void SaveFile(string filePath, byte[] bytes)
		{
		    log.Info("SaveFile");
            OperateOnInterface<IFileHandler>(fileHandler =>
			{
				fileHandler.SetFile(filePath, bytes);
			});
		}

		public virtual void SaveTextFile(string filePath, string fileText)
		{
            SaveTextFile(filePath, fileText, Encoding.UTF8);
		}

        /// <summary>
        /// Null or empty text reaches the device as null bytes rather than an empty array; the
        /// language marker files are written this way.
        /// </summary>
        public virtual void SaveTextFile(string filePath, string fileText, Encoding encoding)
		{
			byte[] bytes = null;
		    if (!string.IsNullOrEmpty(fileText))
		    {
		        bytes = encoding.GetBytes(fileText);
		    }

		    SaveFile(filePath, bytes);
        }

        /// <summary>
        /// The default path is a single backslash. An empty array is returned when no file handler
        /// is available.
        /// </summary>
        public virtual string[] GetDirectoryNames(string path = "\\")
        {
            log.Info("GetDirectoryNames");
            var result = new string[0];
            OperateOnInterface<IFileHandler>(fh =>
            {
                result = fh.GetDirectoryNames(path);
            });

            return result;
        }

        public virtual string[] GetFileNames(string path = "\\")
		{
		    log.Info("GetFileNames");
            var result = new string[0];
			OperateOnInterface<IFileHandler>(fh =>
			{
				result = fh.GetFileNames(path);
			});

			return result;
		}

	    /// <summary>
	    /// Collects every file the device's diagnostics list: the files in each export directory,
	    /// with the directory prefixed, plus each export file as named. Duplicates are not removed,
	    /// and a missing diagnostics interface gives an empty array.
	    /// </summary>
	    public virtual string[] GetExportFileNames()
	    {
            log.Info("GetExportFileNames");
	        var fileNames = new List<string>();

	        var diagExport = GetInterface<IDeviceDiagnosticExports>();
	        if (diagExport == null)
	            return fileNames.ToArray();

	        DeviceDiagnosticsResponse diagnosticsResponse;
	        // A response that fails to deserialize gives no file names.
	        if (!DeviceDiagnosticsResponse.Deserialize(diagExport.GetDeviceDiagnostics(), out diagnosticsResponse))
	            return fileNames.ToArray();

	        foreach (var diag in diagnosticsResponse.DiagnosticExports)
	        {
	            foreach (string directoryName in diag.ExportDirectories)
	            {
	                fileNames.AddRange(GetFileNames(directoryName, true));

	                log.Info("ExportDirectories added : " + directoryName);
	            }

	            foreach (string fName in diag.ExportFiles)
	            {
	                fileNames.Add(fName);

	                log.Info("ExportFiles added : " + fName);
	            }
	        }


	        return fileNames.ToArray();
	    }

	    /// <summary>
	    /// A null path returns null, whereas a missing handler returns an empty array. With
	    /// includePathInName each name is prefixed with the path and a backslash, e.g. path Logs
	    /// and name a.txt give Logs\a.txt.
	    /// </summary>
	    public virtual string[] GetFileNames(string path, bool includePathInName)
        {
            if (path == null)
                return null;

            log.Info("GetFileNames");
            var result = new string[0];
            OperateOnInterface<IFileHandler>(fh =>
            {
                var pathFileNames = fh.GetFileNames(path);
                if (includePathInName)
                {
                    var pos = 0;
                    result = new string[pathFileNames.Length];
                    foreach (var pathFileName in pathFileNames)
                    {
                          result[pos++] =  path + @"\" + pathFileName;
                    }
                }
                else
                    result = pathFileNames;
            });

            return result;
        }


        /// <summary>
        /// Like the other file wrappers, this only logs when no file handler is available.
        /// </summary>
        public virtual void CreateDirectory(string path)
		{
		    log.Info("CreateDirectory");
            OperateOnInterface<IFileHandler>(fh =>
			{
				fh.CreateDirectory(path);
			});
		}

		public virtual void DeleteDirectory(string path)
		{
		    log.Info("DeleteDirectory");
            OperateOnInterface<IFileHandler>(fh =>
			{
				fh.DeleteDirectory(path);
			});
		}

		public virtual void DeleteFile(string path)
		{
		    log.Info("DeleteFile");
            OperateOnInterface<IFileHandler>(fh =>
			{
				fh.DeleteFile(path);
			});
		}

		/// <summary>
		/// Acquires the hardware once and then makes sure it is connected on every call. If it
		/// cannot connect, Close clears the field, so null is returned and the next call starts a
		/// fresh acquisition. Close does not hand the device back to the instrument service here.
		/// </summary>
		private IGeneralHardware GetHardware()
		{
			lock (hardwareSyncLock)
			{
				if (hardware == null)
				{
					hardware = RetryAcquireHardware();
				}
				if (hardware != null)
				{
					if (!RetryConnectToHardware(hardware))
					{
						try
						{
							this.Close(false);
						}
						catch (DeviceException ex)
						{
							log.Error(ex, "Failed To Aquire Hardware");
						}

					}
				}
				return hardware;
			}
		}

		/// <summary>
		/// Returns at once when already connected. Otherwise it calls Connect with the hardware's
		/// serial every 100 ms until that succeeds or maxRetrySeconds pass, which is at most about
		/// 50 attempts over the default 5 seconds. Null hardware gives false.
		/// </summary>
		private bool RetryConnectToHardware(IGeneralHardware generalHardware, int maxRetrySeconds = 5)
		{
		    log.Info("RetryConnectToHardware method");
            bool result = (generalHardware != null) && generalHardware.Connected;
			var maxTryLimit = DateTime.UtcNow.AddSeconds(maxRetrySeconds);

			while (generalHardware != null && !result && maxTryLimit > DateTime.UtcNow)
			{
				result = generalHardware.Connect(generalHardware.Serial);
				if (!result)
				{
					Thread.Sleep(100);
				}
			}

			return result;
		}

		/// <summary>
		/// Calls the factory again with no delay between attempts until it returns hardware or
		/// maxRetrySeconds pass, so null means nothing was created in that window.
		/// </summary>
		private IGeneralHardware RetryAcquireHardware(int maxRetrySeconds = 5)
		{
		    log.Info("RetryAcquireHardware method");
            var maxTryLimit = DateTime.UtcNow.AddSeconds(maxRetrySeconds);
		    IGeneralHardware generalHardware = null;
		    while (generalHardware == null && maxTryLimit > DateTime.UtcNow)
		    {
                generalHardware = SpiritHardwareFactory.CreateHardware(spiritDeviceId, typeof(IInstrument).Assembly.GetExportedTypes(), communication: null);
            }
            return generalHardware;
        }

		/// <summary>
		/// Asks the instrument service over its named pipe to release the device, passing
		/// instrumentServiceWaitTime. Every failure is logged and swallowed, so Open goes on even
		/// when the service is absent; an unreachable endpoint is taken to mean the service is not
		/// running.
		/// </summary>
		private void DisconnectInstrumentServices(int instrumentServiceWaitTime)
        {
            try
            {
                log.Info("Disconnect Instrument Service");
                // A new channel factory is made on each call and disposed when the block ends.
                using (var privateChannelFactory = new ChannelFactory<IPrivateInterfaceService>(new NetNamedPipeBinding(), new EndpointAddress(PrivateServerUrl)))
                {
                    var channel = privateChannelFactory.CreateChannel();
                    try
                    {
                        channel.DisconnectDeviceEx(instrumentServiceWaitTime, instrumentServiceDeviceId);
                    }
                    catch (EndpointNotFoundException)
                    {
                        // The service isn't running.
                        log.Info("Instrument Services is not running/responding. Unable to shut it down. Assuming it's not running.");
                        try
                        {
                            privateChannelFactory.Close();
                        }
                        catch
                        {
                            // Ignored
                        }
                    }
                    catch (Exception disconnectFailException)
                    {

                       log.Warn(disconnectFailException,"Failed Disconnect Instrument Services");
                    }
                }
            }
            catch (Exception failConnectToPrivateServer)
            {
               log.Warn("Error connecting to Private Server.");
                log.Warn(failConnectToPrivateServer, "Exception ");
            }
        }

        /// <summary>
        /// Counterpart to DisconnectInstrumentServices that asks the service to take the device
        /// back; failures are likewise only logged.
        /// </summary>
        private void ReconnectInstrumentServices()
        {
            try
            {
                log.Info("Connect Instrument Service");
                using (var privateChannelFactory = new ChannelFactory<IPrivateInterfaceService>(new NetNamedPipeBinding(), new EndpointAddress(PrivateServerUrl)))
                {
                    var channel = privateChannelFactory.CreateChannel();
                    try
                    {
                        channel.ConnectDeviceEx(instrumentServiceDeviceId);
                    }
                    catch (EndpointNotFoundException)
                    {
                        // The service isn't running.
                        log.Info("Instrument Services is not running/responding. Unable to shut it down. Assuming it's not running.");
                        try
                        {
                            privateChannelFactory.Close();
                        }
                        catch
                        {
                            // Ignored
                        }
                    }
                    catch (Exception connectFailException)
                    {

                        log.Warn(connectFailException, "Failed ReConnect Instrument Services");
                    }
                }
            }
            catch (Exception)
            {
                log.Warn("Error connecting to Private Server.");
            }
        }

        /// <summary>
        /// The order of steps matters. The instrument service releases the device first, the user
        /// is authorized next, and only then is the hardware touched by fetching IPcControlMode.
        /// The mode is written and read back, and a device reporting a different mode is treated as
        /// not supporting it. Any failure after the disconnect returns false without reconnecting
        /// the instrument service.
        /// </summary>
        public bool Open(int instrumentServiceWaitTime = InstrumentServiceDefaultTimeout)
		{
			log.Info("Connect to device in Open method");
            DisconnectInstrumentServices(instrumentServiceWaitTime);

            if (!Authorize())
            {
                IsOpen = false;
                log.Info("Connect to device failed, not authorized");
                return false;
            }
            lock (hardwareSyncLock)
			{
				deviceControlMode = GetInterface<IPcControlMode>();
			}

			if (deviceControlMode == null)
			{
				IsOpen = false;
                log.Info("Device Control Mode failed in GetInterface<IPcControlMode>");
                return false;
			}
			lock (hardwareSyncLock)
			{
				deviceControlMode.PcControlMode = controlMode;
			}

			// Verify that IPcControlMode is supported and that device support this mode
			if (deviceControlMode.PcControlMode != controlMode)
			{
				IsOpen = false;
                log.Info("Device Control Mode failed in deviceControlMode.PcControlMode != controlMode");
                return false;
			}

		    IsOpen = true;
		    return true;
        }

		/// <summary>
		/// Closes the connection and then hands the device back to the instrument service.
		/// </summary>
		public void Close()
		{
            Close(true);
		}

        /// <summary>
        /// Marks the connection closed, returns the device to RemoteControlled and disconnects it.
        /// The finally block clears the shared fields even if Disconnect throws, so the next access
        /// reacquires the hardware. With reconnect set, the instrument service is then asked to
        /// take the device again.
        /// </summary>
        private void Close(bool reconnect)
		{
            IsOpen = false;
            lock (hardwareSyncLock)
			{
                log.Info("Close connection to device");
                // Clear mode; the requested mode is kept for a later Open.
				if (deviceControlMode != null)
				{
					try
					{
						// A failure here is only logged, so the hardware is still disconnected.
						deviceControlMode.PcControlMode = PcControlMode.RemoteControlled;
					}
					catch( Exception ex)
					{
						log.Error(ex, "Unable to relinquish control of device");
					}

				}
				try
				{
					if (hardware != null && hardware.Connected)
					{
						hardware.Disconnect();
					}
				}
				finally
				{
					hardware = null;
					deviceControlMode = null;
				    if (reconnect)
				    {
				        ReconnectInstrumentServices();
				    }
				}
            }
		}
		/// <summary>
		/// Closes without handing the device back to the instrument service, and logs rather than
		/// throws on failure.
		/// </summary>
		public void Dispose()
		{
		    try
		    {
		        Close(false);
		    }
		    catch (Exception ex)
		    {
		        log.Error(ex, "Failed to properly close Device");
		    }
		}

	}
}
