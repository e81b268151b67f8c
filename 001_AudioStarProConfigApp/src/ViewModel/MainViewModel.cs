/*
 * Main window view model for a configuration editor. It swaps the right-hand page when the tree
 * selection changes, and it loads and saves configuration archives. Device reads and writes run on
 * a background thread. Each device job is bracketed by StartOperation and StopOperation events,
 * which this class receives itself: these disable the window, show a delayed progress overlay and
 * then report the outcome saved in AppSupport.Instance.CompletionEventArgs. The class also acts as
 * the authorization handler for device connections and drives the two-step clear-password
 * sequence, which reads the device, blanks every password and writes the configuration back.
 */
using ConfigBase.Device;
using ConfigBase.Events;
using ConfigBase.Interface;
using ConfigBase.Logging;
using ConfigBase.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Ixtador.Wpf.Model;
using ZALNERO.Common.GeneralHardware.Auxiliary;
using ZALNERO.Common.XmlTools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml;
using AudioStarProConfigApp.Device;
using AudioStarProConfigApp.Helpers;
using AudioStarProConfigApp.Utilities;
using AudioStarProConfigApp.Events.EventClasses;
using GsiConfigurationResources.Properties;
using Microsoft.Win32;
using ShelbyConfigData;
using ConfigBase.Dialog;
using ConfigBase.Helpers;
using Ionic.Zip;

namespace AudioStarProConfigApp.ViewModel
{
    /// <summary>
    /// Subscribes to its own start and stop events through App.ConfigEventAggregator, so background
    /// jobs report back by publishing rather than by touching UI state directly.
    /// </summary>
    public class MainViewModel : ViewModelBase, IAuthorizationHandler, ISubscriber<StartOperation>,
        ISubscriber<StopOperation>
    {
        #region Declarations

        /// <summary>
        /// Shared static logger; the static helpers in this class (ByteArrayToFile, ExtractZipFIle,
        /// GetTotalFreeSpace) log through it too.
        /// </summary>
        private static readonly NLog.Logger log = GsiLogger.Instance.GetLogger(typeof(MainViewModel));
        private string title;
        /// <summary>
        /// Source of the page view models that SelectedTreeViewItem and the constructor place in
        /// ActiveContent.
        /// </summary>
        private readonly ViewModelLocator vml;
        private TreeViewItem selectedTreeViewItem;
        /// <summary>
        /// Backing field written through Set with the ActiveContent name, so the view is notified
        /// even though the ActiveContent setter itself raises nothing.
        /// </summary>
        private ObservableObject activeContent;
        /// <summary>
        /// Interval of the one-shot timer in StartOperation that decides whether the progress
        /// overlay is shown.
        /// </summary>
        private const int DefaultDelayInMs = 1;
        private ProgressWithMessageViewModel progressWithMessageViewModel;
        private bool isEnabled = true;

        public string Title
        {
            get { return title; }
            private set { Set(ref title, value); }
        }

        public TreeViewItem SelectedTreeViewItem
        {
            get { return selectedTreeViewItem; }
            // Picks the page by the tree item's Name; both top-level nodes show the instrument
            // page. An unknown name stores the item but leaves ActiveContent as it was. The item
            // is dereferenced for logging, so a null value throws before anything is stored.
            set
            {
                log.Info("Main view model setting active content (" + value.Name + ")");
                selectedTreeViewItem = value;
                switch (value.Name)
                {
                    case "Instrument":
                    case "Audiometry":
                        Set(ref activeContent, vml.InstrumentViewModel, nameof(ActiveContent));
                        break;
                    case "InstrumentGeneral":
                        Set(ref activeContent, vml.InstrumentGeneralViewModel, nameof(ActiveContent));
                        break;
                    case "InstrumentFacilityInfo":
                        Set(ref activeContent, vml.InstrumentFacilityInfoViewModel, nameof(ActiveContent));
                        break;
                    case "InstrumentPrinting":
                        Set(ref activeContent, vml.InstrumentPrintingViewModel, nameof(ActiveContent));
                        break;
                    case "InstrumentSecurity":
                        Set(ref activeContent, vml.InstrumentSecurityViewModel, nameof(ActiveContent));
                        break;
                    case "AudiometryGeneral":
                        Set(ref activeContent, vml.AudiometryGeneralViewModel, nameof(ActiveContent));
                        break;
                    case "AudiometryTone":
                        Set(ref activeContent, vml.AudiometryToneViewModel, nameof(ActiveContent));
                        break;
                    case "AudiometrySpeech":
                        Set(ref activeContent, vml.AudiometrySpeechViewModel, nameof(ActiveContent));
                        break;
                    case "AudiometryWordLists":
                        Set(ref activeContent, vml.AudiometryWordListsViewModel, nameof(ActiveContent));
                        break;
                    case "AudiometryNormValues":
                        Set(ref activeContent, vml.AudiometryNormValuesViewModel, nameof(ActiveContent));
                        break;

                }
            }
        }

        public ObservableObject ActiveContent
        {
            get { return activeContent; }
            // Plain assignment with no change notification; page switches go through the backing
            // field with Set instead.
            set { activeContent = value; }
        }

        #endregion

        #region Delegates

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { Set(ref isEnabled, value); }
        }

        #endregion

        #region Properties

        public ProgressWithMessageViewModel ProgressWithMessageViewModel
        {
            get { return progressWithMessageViewModel; }
            set { Set(ref progressWithMessageViewModel, value); }
        }

        /// <summary>
        /// Replaced by Authorize on each grant; device code reads isAuthorized from it to tell
        /// access denied apart from a failed connection.
        /// </summary>
        public AuthorizationResult CurrentAuthorization { get; private set; }

        #endregion

        #region Commands

        private ICommand aboutViewCommand;
        /// <summary>
        /// Each command is created on first read and cached in its field, so bindings always see
        /// the same instance.
        /// </summary>
        public ICommand AboutViewCommand => aboutViewCommand ?? (aboutViewCommand = new RelayCommand(ShowAboutView));

        private ICommand logWindowCommand;

        public ICommand LogWindowCommand =>
            logWindowCommand ?? (logWindowCommand = new RelayCommand<string>(ShowLogView));

        public ICommand ConfigureWindowCommand =>
            configureWindowCommand ?? (configureWindowCommand = new RelayCommand<string>(ShowConfigureView));
        public ICommand SaveConfigCommand => saveConfigCommand ?? (saveConfigCommand = new RelayCommand(SaveConfig));
        public ICommand LoadConfigCommand => loadConfigCommand ?? (loadConfigCommand = new RelayCommand(LoadConfig));
        public ICommand NewConfigCommand => newConfigCommand ?? (newConfigCommand = new RelayCommand(NewConfig));

        public ICommand RevertConfigCommand =>
            revertConfigCommand ?? (revertConfigCommand = new RelayCommand(RevertConfig));

        public ICommand GetConfigFromDeviceCommand =>
            getConfigFromDeviceCommand ?? (getConfigFromDeviceCommand = new RelayCommand(GetConfigFromDevice));

        public ICommand PutConfigToDeviceCommand =>
            putConfigToDeviceCommand ?? (putConfigToDeviceCommand = new RelayCommand(PutConfigToDevice));

        #endregion
        #region ISubscriber
        public void OnEvent(StartOperation e)
        {
            StartOperation(e.Message);
        }

        /// <summary>
        /// The stop handler runs first, re-enabling the window and hiding the overlay, before
        /// FinishClearPassword may start the next device job.
        /// </summary>
        public void OnEvent(StopOperation e)
        {
            StopOperation(e.MessageEventArgs);
            FinishClearPassword(e);
        }

        #endregion ISubscriber

        #region Functions

        private void GetConfigFromDevice()
        {
            log.Info("GetConfigFromDevice method");
            // Returns early when the user declines to discard unsaved edits.
            if (CheckDiscardChanges())
            {
                return;
            }

            // Assumes success with no message to show; the branches below replace this only on
            // failure, so a clean read ends silently.
            AppSupport.Instance.CompletionEventArgs = new MessageEventArgs
            {
                Message = string.Empty,
                Successful = true,
                ShowMessage = false
            };

            // Unlike PutConfigToDevice, the start event is published from inside the background
            // job.
            ThreadingHelper.RunAsync(moduleDispatcher =>
            {
                App.ConfigEventAggregator.Publish(new StartOperation(null));
                try
                {
                    // The connection is given this view model (via AuthorizationHandler) so it can
                    // ask for a login, plus the clear-password flag.
                    using (var device = new ArmstrongDeviceConnection(AppSupport.Instance.AuthorizationHandler, AppSupport.Instance.ClearPassword))
                    {
                        if (!device.IsOpen)
                        {
                            // A closed connection is reported as access denied when the current
                            // authorization was refused, and as a connection failure otherwise.
                            if (!AppSupport.Instance.AuthorizationHandler.CurrentAuthorization.isAuthorized)
                            {
                                {
                                    AppSupport.Instance.CompletionEventArgs = new MessageEventArgs
                                    {
                                        Message = Resources.InstrumentAccessDenied,
                                        Successful = false,
                                        ShowMessage = true
                                    };
                                    log.Info("GetConfigFromDevice(): Instrument access denied.");
                                }
                            }
                            else
                            {
                                AppSupport.Instance.CompletionEventArgs = new MessageEventArgs
                                {
                                    Message = Resources.CouldNotConnectPhrase,
                                    Successful = false,
                                    ShowMessage = true
                                };
                                log.Info("GetConfigFromDevice(): Could not connect to instrument");
                            }
                        }
                        else
                        {
                            // The word list is read first; it fills SpeechTracksByCd and
                            // DeviceInternalWordList before the configuration read runs.
                            PopulateInternalWordList(moduleDispatcher, device);
                            AppSupport.ReadConfigFromDevice(moduleDispatcher, device);
                        }
                    }
                }
                catch (DeviceException de)
                {
                    // Edits the result object already in place instead of creating a new one.
                    AppSupport.Instance.CompletionEventArgs.Message = Resources.CouldNotConnectPhrase;
                    AppSupport.Instance.CompletionEventArgs.Successful = false;
                    AppSupport.Instance.CompletionEventArgs.ShowMessage = true;
                    log.Warn(de, "Failed Reading the configuration from the device");
                }
                catch (Exception ex)
                {
                    AppSupport.Instance.CompletionEventArgs.Message = Resources.CouldNotConnectPhrase;
                    AppSupport.Instance.CompletionEventArgs.Successful = false;
                    AppSupport.Instance.CompletionEventArgs.ShowMessage = true;
                    log.Warn(ex, "Failed GetConfigFromDevice ");
                }
                finally
                {
                    // The stop event carries the same result object that AppSupport holds, so the
                    // edits below change both.
                    var p = new StopOperation { MessageEventArgs = AppSupport.Instance.CompletionEventArgs };
                    // During a clear-password run, a successful read is tagged with a marker
                    // message and kept silent, so FinishClearPassword knows to continue with the
                    // write step.
                    if (AppSupport.Instance.CompletionEventArgs.Successful && AppSupport.Instance.ClearPassword)
                    {
                        p.MessageEventArgs.Message = strClearPWGetConfigFromDevice;
                        p.MessageEventArgs.ShowMessage = false;
                    }

                    App.ConfigEventAggregator.Publish(p);
                }
                
            });
        }
        /// <summary>
        /// Set by PopulateInternalWordList and then used by PopulateCdTracks, so PopulateCdTracks
        /// only works after the list has been populated from an open device.
        /// </summary>
        private IFileHandler fileHandler;
        /// <summary>
        /// Reads one word-list file from the device and records its speech lists under the name
        /// without its last four characters. Names ending in .xml are parsed from memory. Names
        /// ending in .gsi are written to a temp folder, unpacked there, and parsed from the
        /// unpacked .xml with the same base name. Any other name is skipped, and exceptions are
        /// logged and swallowed.
        /// </summary>
        private void PopulateCdTracks(string cdName, string inPath)
        {
            log.Info("PopulateCdTracks method");
            if (inPath == null)
            {
                log.Error("PopulateCdTracks Path null");
                return;
            }
            try
            {
                var doc = new XmlDocument();
                // The folder and name are joined by plain concatenation, with no separator
                // inserted.
                var filepath = inPath + cdName;
                var xmlFile = fileHandler.GetFile(filepath);
                var tempFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GSI\\TempData");
                var wordListTempFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "GSI\\TempData\\WaveFiles");

                // The extension test is case-insensitive; for example "List1.XML" is loaded and
                // recorded as "List1".
                if (cdName.ToLower().EndsWith(".xml"))
                {
                    using (var ms = new MemoryStream())
                    {
                        ms.Write(xmlFile, 0, xmlFile.Length);
                        ms.Position = 0;
                        doc.Load(ms);
                        LoadSpeechList(doc, cdName.Remove(cdName.Length - 4, 4));
                    }
                }

                if (cdName.ToLower().EndsWith(".gsi"))
                {
                    // Makes sure both the temp folder and its WaveFiles subfolder exist, whichever
                    // of them is missing.
                    if (!Directory.Exists(tempFolderPath))
                    {
                        Directory.CreateDirectory(tempFolderPath);
                        Directory.CreateDirectory(wordListTempFolderPath);
                    }
                    else
                    {
                        if (!Directory.Exists(wordListTempFolderPath))
                        {
                            Directory.CreateDirectory(wordListTempFolderPath);
                        }
                    }
                    
                    // A name that resolves outside the wave-file folder, for example one
                    // containing "..\", is logged and skipped before anything is written.
                    if (!IsInsideFolder(wordListTempFolderPath, cdName))
                    {
                        log.Error("PopulateCdTracks file name outside word list folder: " + cdName);
                        return;
                    }

                    var zipFilePAth = wordListTempFolderPath + "\\" + cdName;
                    ByteArrayToFile(zipFilePAth, xmlFile);
                    // Extraction failures are logged inside ExtractZipFIle and not rethrown, so a
                    // failed unpack shows up here only as a load error for the .xml.
                    ExtractZipFIle(zipFilePAth, wordListTempFolderPath);

                    // For example "...\WaveFiles\List1.gsi" becomes "...\WaveFiles\List1.xml",
                    // which is expected to be one of the unpacked entries.
                    zipFilePAth = Path.ChangeExtension(zipFilePAth, ".xml");
                    doc.Load(zipFilePAth);
                    LoadSpeechList(doc, cdName.Remove(cdName.Length - 4, 4));
                }
            }
            catch (Exception e)
            {
                log.Error("PopulateCdTracks" + Environment.NewLine + e.Message + Environment.NewLine + e.StackTrace);
            }
        }



        /// <summary>
        /// Rebuilds the device word list from the files in the device's root folder and loads the
        /// speech lists for each one. The list is cleared first, so a closed device, a missing file
        /// interface or an empty folder leaves it empty.
        /// </summary>
        private void PopulateInternalWordList(Dispatcher moduleDispatcher, ArmstrongDeviceConnection device)
        {
            log.Info("PopulateInternalWordList method");
            AppSupport.Instance.DeviceInternalWordList.Clear();

            if (device == null || !device.IsOpen)
            {
                return;
            }

            fileHandler = device.GetInterface<IFileHandler>();

            if (fileHandler == null)
            {
                return;
            }

            var rootFolder = fileHandler.GetFolderPath(DirectoryLocation.Root);
            var files = fileHandler.GetFileNames(rootFolder);

            if (files == null || !files.Any())
            {
                log.Error(Resources.NoWavFiles);
                return;
            }

            // Sorted by the default string comparer, so both lists come out in name order.
            var fileNames = files.OrderBy(i => i);

            foreach (var f in fileNames)
            {
                // ignore customer files
                if (f.ToLower().Contains("external files"))
                {
                    continue;
                }

                // Expects each name to end in a four-character extension such as ".gsi";
                // "List1.gsi" is stored as "List1".
                AppSupport.Instance.DeviceInternalWordList.Add(f.Remove(f.Length - 4, 4));
                PopulateCdTracks(f, rootFolder);
            }
            
            // The active list is a separate copy, so later edits to it do not change the device
            // list.
            AppSupport.Instance.ActiveInternalWordList = new List<string>(AppSupport.Instance.DeviceInternalWordList);
        }

        /// <summary>
        /// Gathers the Name attribute of every SpeechLists node under the SpeechListings root and
        /// stores the names under cdName, replacing any earlier entry for that name.
        /// </summary>
        public void LoadSpeechList(XmlDocument xmlDoc, string cdName)
        {
            log.Info("LoadSpeechList method");

            // The XPath is absolute, so only a SpeechListings document element is searched. An
            // element without a Name attribute adds an empty string.
            var speechlists =
                XmlHelper.SelectNodes(xmlDoc.DocumentElement, "/SpeechListings/SpeechLists")
                    .Cast<XmlNode>()
                    .Select(element => ((XmlElement) element).GetAttribute("Name"))
                    .ToList();

            try
            {
                // Removes any earlier entry so that the Add below does not fail on a duplicate key
                // when the same file is read again; errors from the removal are ignored.
                AppSupport.Instance.SpeechTracksByCd.Remove(cdName);
            }
            catch
            {
            }

            AppSupport.Instance.SpeechTracksByCd.Add(cdName, new List<string>(speechlists));
        }

        /// <summary>
        /// Creates or truncates fileName and writes the whole array. Returns true on success, or
        /// false after logging any exception.
        /// </summary>
        public static bool ByteArrayToFile(string fileName, byte[] byteArray)
        {
            log.Info("ByteArrayToFile method");
            try
            {
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(byteArray, 0, byteArray.Length);
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.Info($"Exception caught in process: {ex}");

            }

            return false;
        }

        /// <summary>
        /// Returns true when name, resolved against folder, ends up inside folder. For example,
        /// with folder "C:\T\W" the name "..\x.xml" resolves to "C:\T\x.xml" and is refused.
        /// </summary>
        private static bool IsInsideFolder(string folder, string name)
        {
            var separator = Path.DirectorySeparatorChar.ToString();
            // Resolves the folder (the current directory when empty) and ends it with exactly one
            // separator. This stops a sibling such as "C:\T\W2" from matching "C:\T\W".
            var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + separator;
            // GetFullPath collapses ".." segments, and a rooted name replaces the root in Combine,
            // so both cases are checked against the real target.
            var fullPath = Path.GetFullPath(Path.Combine(root, name));
            // The prefix test ignores case, matching how Windows compares paths.
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns the free bytes of the ready drive whose Name equals driveName exactly, or -1
        /// when no ready drive has that name.
        /// </summary>
        private static long GetTotalFreeSpace(string driveName)
        {
            log.Info("GetTotalFreeSpace method");
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.Name == driveName)
                {
                    return drive.TotalFreeSpace;
                }
            }
            return -1;
        }

        /// <summary>
        /// Unpacks a password-protected archive into destFolder. It first checks the total
        /// uncompressed size against free space, then checks every entry path. Nothing is extracted
        /// if either check fails, and every exception is logged and swallowed.
        /// </summary>
        public static void ExtractZipFIle(string filePath, string destFolder)
        {
            log.Info("ExtractZipFIle method");
            try
            {
                using (ZipFile zip = ZipFile.Read(filePath))
                {
                    // Adds up the uncompressed sizes of all entries as an estimate of the space
                    // needed.
                    ulong totalBytes = zip.Entries.Aggregate((ulong) 0, (current, z) => current + (ulong) z.UncompressedSize);
                    var freeSpace = GetTotalFreeSpace("\\sd");
                    log.Info("Free Space:" + freeSpace);
                    log.Info(" Required Space (est): " + totalBytes);
                    if (totalBytes > (ulong) freeSpace)
                    {
                        log.Info("Not enough free disk space.");
                        throw new Exception("NotEnoughFreeSpace");
                    }
                   
                    // All entries are checked before extraction starts, so one entry that resolves
                    // outside destFolder stops the whole archive.
                    foreach (var entry in zip.Entries)
                    {
                        if (!IsInsideFolder(destFolder, entry.FileName))
                        {
                            throw new InvalidDataException("Archive entry outside destination folder: " + entry.FileName);
                        }
                    }

                    zip.Encryption = EncryptionAlgorithm.PkzipWeak;
                    zip.Password = @"<word-list-archive-password>";
                    // Existing files with the same names are overwritten without prompting.
                    zip.ExtractAll(destFolder, ExtractExistingFileAction.OverwriteSilently);
                }
               
            }
            catch (Exception e)
            {
                log.Info($"Exception caught in ExtractZipFIle: {e}");

            }
        }

        /// <summary>
        /// Checks security settings, then instrument settings; each check shows its own dialog on
        /// failure, and the write does not start.
        /// </summary>
        private void PutConfigToDevice()
        {
            log.Info("PutConfigToDevice method");
            if (!ValidateInstrumentSecuritySettings())
            {
                return;
            }

            if (!ValidateInstrumentSettings())
            {
                return;
            }

            // Assumes success and a message that also reminds the user about the language setting;
            // failures below replace this object.
            var message = $"{Resources.SaveToDeviceCompletePhrase}{Environment.NewLine}{Environment.NewLine}{Resources.LanguageSettingChanged_Msg}";

            AppSupport.Instance.CompletionEventArgs = new MessageEventArgs
            {
                Message = message,
                Successful = true,
                ShowMessage = true
            };

            // Published on the calling thread, so the window is disabled before the background job
            // begins.
            App.ConfigEventAggregator.Publish(new StartOperation(null));

            ThreadingHelper.RunAsync(moduleDispatcher =>
            {
                try
                {
                    using (var device = new ArmstrongDeviceConnection(AppSupport.Instance.AuthorizationHandler, AppSupport.Instance.ClearPassword))
                    {
                        if (!device.IsOpen)
                        {
                            if (!AppSupport.Instance.AuthorizationHandler.CurrentAuthorization.isAuthorized)
                            {
                                AppSupport.Instance.CompletionEventArgs = new MessageEventArgs
                                {
                                    Message = Resources.InstrumentAccessDenied,
                                    Successful = false,
                                    ShowMessage = true
                                };
                            }
                            else
                            {
                                AppSupport.Instance.CompletionEventArgs = new MessageEventArgs
                                {
                                    Message = Resources.CouldNotConnectPhrase,
                                    Successful = false,
                                    ShowMessage = true
                                };
                            }
                        }
                        else
                        {
                            // The write itself runs on the background thread, with the module
                            // dispatcher passed in for any UI-bound work.
                            AppSupport.SaveConfigToDevice(moduleDispatcher, device);
                        }
                    }
                }
                catch (DeviceException de)
                {
                    // Failures here create a new result object, unlike GetConfigFromDevice, which
                    // edits the existing one.
                    AppSupport.Instance.CompletionEventArgs = new MessageEventArgs
                    {
                        Message = Resources.CouldNotConnectPhrase,
                        Successful = false,
                        ShowMessage = true
                    };
                    log.Error(de, "Failed Writing the Config to the device");
                }
                catch (Exception ex)
                {
                    AppSupport.Instance.CompletionEventArgs = new MessageEventArgs
                    {
                        Message = Resources.CouldNotConnectPhrase,
                        Successful = false,
                        ShowMessage = true
                    };
                    log.Error(ex, "Failed PutConfigToDevice");
                }
                finally
                {
                    var p = new StopOperation { MessageEventArgs = AppSupport.Instance.CompletionEventArgs };
                    // A successful write during a clear-password run gets the second marker, which
                    // FinishClearPassword turns into the final confirmation.
                    if (AppSupport.Instance.CompletionEventArgs.Successful && AppSupport.Instance.ClearPassword)
                    {
                        p.MessageEventArgs.Message = strClearPWPutConfigToDevice;
                        p.MessageEventArgs.ShowMessage = false;
                    }

                    App.ConfigEventAggregator.Publish(p);
                }
            });
        }

        private void SaveConfig()
        {
            log.Info("SaveConfig method");
            try
            {
                // The && means the instrument check, and its dialog, runs only after the security
                // check passes.
                if (ValidateInstrumentSecuritySettings() && ValidateInstrumentSettings())
                {
                    AppSupport.SaveConfig();

                    // Updates the title from the saved name; for example a FileName of
                    // "...\Clinic.ext" gives "<app title> - Clinic".
                    var n = Path.GetFileNameWithoutExtension(Path.GetFileName(AppSupport.Instance.FileName));
                    Title = AppSupport.Instance.IsAsp ? $"{AppSupport.AspTitle} - {n}" : $"{AppSupport.PelloTitle} - {n}";
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Failed Saving the configuration");
                MessageDialogModel.ShowDialog(Resources.ErrorPhrase, Resources.SaveConfigFileError, false);
            }
        }

        /// <summary>
        /// Passes only when the free-field routing default is positive; otherwise it shows a dialog
        /// on the UI thread and returns false.
        /// </summary>
        private static bool ValidateInstrumentSettings()
        {
            void UiWork()
            {
                MessageDialogModel.ShowDialog(Resources.Facility_4speakerMin_Title,
                    Resources.Facility_4speakerMin_Text, Resources.OKPhrase, Resources.CancelPhrase, false);
            }

            log.Info("ValidateInstrumentSettings method");
            if (AppSupport.Instance.ActiveConfig.DeviceSettings.FreeField.FreeFieldRoutingDefault > 0)
            {
                return true;
            }
            // Invoke blocks until the dialog is closed, so the method can also be called from a
            // background thread.
            DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(UiWork));
            return false;
        }

        /// <summary>
        /// Checks users against the login policy. Examiner needs at least one user. Users needs a
        /// password on every user and at least one administrator. Any other policy passes.
        /// </summary>
        private static bool ValidateInstrumentSecuritySettings()
        {
            log.Info("ValidateInstrumentSecuritySettings method");
            var ret = true;
            if (AppSupport.Instance.ActiveConfig.Security.LoginPolicy == LoginPolicyEnum.Examiner)
            {
                ret = AppSupport.Instance.ActiveConfig.Security.Users.Count > 0;
                if (!ret)
                {
                    DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        MessageDialogModel.ShowDialog(Resources.Configuration, Resources.NeedExaminerPhrase,
                            Resources.OKPhrase, Resources.CancelPhrase, false);
                    }));
                }
            }

            if (AppSupport.Instance.ActiveConfig.Security.LoginPolicy == LoginPolicyEnum.Users)
            {
                // Here ret is true when a user has an empty password, which is the failing case,
                // so this check returns false at once.
                ret = AppSupport.Instance.ActiveConfig.Security.Users.Any(x => string.IsNullOrEmpty(x.Password));
                if (ret)
                {
                    DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        MessageDialogModel.ShowDialog(Resources.Configuration, Resources.MissingPasswordPhrase, Resources.OKPhrase, Resources.CancelPhrase, false);
                    }));

                    return false;
                }

                // Reached only when every user has a password; an empty list or a list without an
                // administrator fails.
                ret = AppSupport.Instance.ActiveConfig.Security.Users.Count > 0 &&
                      AppSupport.Instance.ActiveConfig.Security.Users.FirstOrDefault(f => f.IsAdmin) != null;
                if (!ret)
                {
                    DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        MessageDialogModel.ShowDialog(Resources.Configuration, Resources.NeedAdministrator,
                            Resources.OKPhrase, Resources.CancelPhrase, false);
                    }));
                }
            }

            return ret;
        }

        /// <summary>
        /// Opens a configuration archive chosen by the user. It authorizes against the security
        /// settings inside the file, applies the stored device language, loads the configuration
        /// and unpacks the logo images. Errors outside the logo step are logged and shown in a
        /// dialog.
        /// </summary>
        private void LoadConfig()
        {
            log.Info("LoadConfig method");
            if (CheckDiscardChanges())
            {
                return;
            }

            var extension = new GlobalSettings(AppSupport.Instance.IsAsp).ConfigFileExtension;

            var doesDirExist = Directory.Exists(AppSupport.Instance.FileDialogLastUsedFolder);

            var openFileDialog =
                new OpenFileDialog
                {
                    InitialDirectory =
                        doesDirExist
                            ? AppSupport.Instance.FileDialogLastUsedFolder
                            : string.Empty,
                    Multiselect = false,
                    Filter = @"GSI configuration files|*." + extension
                };

            // The dialog result is not used; a cancelled dialog is detected by the empty FileName
            // below.
            openFileDialog.ShowDialog();

            if (openFileDialog.FileName.Length == 0)
            {
                return;
            }

            try
            {
                // The folder is remembered as soon as a file is picked, even if loading it fails
                // later.
                AppSupport.Instance.FileDialogLastUsedFolder = Path.GetDirectoryName(openFileDialog.FileName);

                // The archive is opened with the shared password unless encryption is turned off.
                var unzippedEntryDictionary = ZipHelper.UnzipFile(openFileDialog.FileName, AppSupport.Instance.NoEncryption ? null: AppSupport.ZipFilePassword);

                // A missing configuration entry gives a default pair with a null value, so the
                // decode below throws and the outer catch shows the load error.
                var configFile = unzippedEntryDictionary.FirstOrDefault(x => x.Key == AppSupport.Instance.ZipConfigurationXmlFileName);

                var strSetting = Encoding.UTF8.GetString(configFile.Value);

                // Logo, language and hidden-language entries are found by name prefix, so the
                // first matching entry is used.
                var logoFileName = unzippedEntryDictionary.FirstOrDefault(x => x.Key.StartsWith("Logo")).Key;
                var reportLogoFileName = unzippedEntryDictionary.FirstOrDefault(x => x.Key.Equals("reportlogo.jpg")).Key;

                var selectedLangInFile = unzippedEntryDictionary.FirstOrDefault(x => x.Key.StartsWith("LanguageSetting")).Key;
                var hiddenLangFile = unzippedEntryDictionary.FirstOrDefault(x => x.Key.StartsWith("LanguageHide")).Key;

                // Parsed here only to read the file's login policy and administrators; the actual
                // load uses AppSupport.LoadConfig below.
                GsiAudConfiguration.Deserialize(strSetting, out var configuration);

                var isAllowed = false;
                // The file name is stored before authorization, so it stays set even when access
                // is refused.
                AppSupport.Instance.FileName = openFileDialog.SafeFileName;
                if (AppSupport.Instance.AuthorizationHandler != null)
                {
                    var newAuthorizationRequirement =
                        new AuthorizationRequirements
                        {
                            AuthorizationType =
                                configuration.Security.LoginPolicy,
                            Admins =
                                configuration.Security.Users.Where(u => u.IsAdmin).Select(
                                    u => new AuthenticationInfo(u.UserName, u.Password)).ToList()
                        };

                    // The current credentials are checked against the file's requirements. Through
                    // Authorize this may show the login dialog, and on success it also updates the
                    // title.
                    var newAuthorization = AppSupport.Instance.AuthorizationHandler.Authorize(
                        AppSupport.Instance.AuthorizationHandler.CurrentAuthorization.authenticationInfo,
                        newAuthorizationRequirement);
                    if (newAuthorization.isAuthorized)
                    {
                        isAllowed = true;
                    }
                }
                else
                {
                    isAllowed = true;
                }

                if (isAllowed)
                {
                    // A hidden-language entry takes precedence over a selected-language entry. The
                    // text after the first dot is parsed as the culture number, so
                    // "LanguageSetting.1033" gives 1033.
                    if (hiddenLangFile != null)
                    {
                        // load hidden language settings from file
                        var dot = hiddenLangFile.IndexOf('.');
                        var culture = GsiCultureInfo.Get(int.Parse(hiddenLangFile.Substring(dot + 1)), true);
                        AppSupport.Instance.SelectedDeviceCulture = culture;
                    }
                    else if (selectedLangInFile != null)
                    {
                        // load selected language from file
                        var dot = selectedLangInFile.IndexOf('.');
                        var culture = GsiCultureInfo.Get(int.Parse(selectedLangInFile.Substring(dot + 1)), false);
                        AppSupport.Instance.SelectedDeviceCulture = culture;
                    }

                    // Applies the configuration text; AppSupport.Instance.Config is read right
                    // after and reflects this load.
                    AppSupport.LoadConfig(strSetting);

                    var n = Path.GetFileNameWithoutExtension(Path.GetFileName(AppSupport.Instance.FileName));
                    Title = AppSupport.Instance.IsAsp ? $"{AppSupport.AspTitle} - {n}" : $"{AppSupport.PelloTitle} - {n}";
                    // Logos are unpacked only when the loaded configuration names a report logo.
                    if (AppSupport.Instance.Config.DeviceSettings.Print.PrintLogo.ReportLogoPath != string.Empty)
                    {
                        // load report logo and custom logo
                        try
                        {
                            // Only the Logo entry name is checked against the temp folder. If
                            // there is no Logo entry, the check throws and the inner catch logs
                            // the failure.
                            if (!IsInsideFolder(AppSupport.Instance.logoTempFile, logoFileName))
                            {
                                throw new InvalidDataException("Logo entry outside logo folder: " + logoFileName);
                            }

                            Directory.CreateDirectory(AppSupport.Instance.logoTempFile);
                            var logoFilePath = AppSupport.Instance.logoTempFile + "\\" + logoFileName;
                            var reportLogoFilePath = AppSupport.Instance.logoTempFile + "\\" + reportLogoFileName;

                            var logoFile = unzippedEntryDictionary.FirstOrDefault(x => x.Key == logoFileName);
                            var reportLogoFile = unzippedEntryDictionary.FirstOrDefault(x => x.Key == reportLogoFileName);
                            // Both images are written before the paths are stored, and each path
                            // is set in both Config and ActiveConfig so that the two stay equal.
                            File.WriteAllBytes(logoFilePath, logoFile.Value);
                            File.WriteAllBytes(reportLogoFilePath, reportLogoFile.Value);
                            AppSupport.Instance.Config.Facility.LogoPath = logoFilePath;
                            AppSupport.Instance.Config.DeviceSettings.Print.PrintLogo.ReportLogoPath = reportLogoFilePath;

                            AppSupport.Instance.ActiveConfig.Facility.LogoPath = logoFilePath;
                            AppSupport.Instance.ActiveConfig.DeviceSettings.Print.PrintLogo.ReportLogoPath = reportLogoFilePath;
                        }
                        catch (Exception e)
                        {
                            // Logo failures are logged only; the configuration itself stays
                            // loaded.
                            log.Error(e, "Failed Loading Report Logo File");

                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error(e, "Failed Loading Configuration");
                MessageDialogModel.ShowDialog(Resources.ErrorPhrase, Resources.LoadConfigFileError, false);
            }
        }

        /// <summary>
        /// Clears the active configuration data and prepares the configuration to create a new file for saving.
        /// </summary>
        private void NewConfig()
        {
            log.Info("NewConfig method");
            // Skipped when the user keeps unsaved edits.
            if (CheckDiscardChanges())
            {
                return;
            }

            AppSupport.NewConfig();

            // A new configuration has no file name, so the title is the bare application title.
            Title = AppSupport.Instance.IsAsp ? $"{AppSupport.AspTitle}" : $"{AppSupport.PelloTitle}";
        }

        /// <summary>
        /// Reloads the stored configuration.
        /// </summary>
        private void RevertConfig()
        {
            log.Info("RevertConfig method");
            // Skipped when the user keeps unsaved edits.
            if (CheckDiscardChanges())
            {
                return;
            }

            AppSupport.RevertConfig();
        }

        /// <summary>
        /// Shows a the log window
        /// </summary>
        private static void ShowLogView(string window)
        {
            log.Info("ShowLogView method");
            // The window is opened by whichever listener handles ShowWindowMessage, found by this
            // name.
            var message = new ShowWindowMessage { WindowName = "Log Window", ShowAsDialog = true };
            Messenger.Default.Send(message);
        }

        /// <summary>
        /// Shows a the about window
        /// </summary>
        private static void ShowAboutView()
        {
            log.Info("ShowAboutView method");
            var message = new ShowWindowMessage { WindowName = "About Window", ShowAsDialog = true };
            Messenger.Default.Send(message);
        }

        /// <summary>
        /// Runs on the UI thread: sets the wait text (with msg on a second line when given) and
        /// disables the window. A one-shot timer shows the overlay only if the window is still
        /// disabled when it fires, so a job that finishes first never shows it.
        /// </summary>
        private void StartOperation(string msg)
        {
            log.Info("StartOperation method");
            DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                ProgressWithMessageViewModel.Message = Resources.PleaseWait;

                if (msg != null)
                {
                    ProgressWithMessageViewModel.Message = Resources.PleaseWait + Environment.NewLine + msg;
                }

                // Render priority lets the disabled state be drawn before the tick runs.
                var timer = new DispatcherTimer(DispatcherPriority.Render, DispatcherHelper.UIDispatcher)
                {
                    Interval = TimeSpan.FromMilliseconds(DefaultDelayInMs)
                };

                timer.Tick += (s, e) =>
                {
                    // IsEnabled is already true again when StopOperation ran first, so the overlay
                    // is skipped.
                    if (IsEnabled)
                    {
                        timer.Stop();
                        return;
                    }
                    ProgressWithMessageViewModel.Visibility = Visibility.Visible;
                    timer.Stop();
                };
                IsEnabled = false;
                timer.Start();
            }));
        }

        /// <summary>
        /// Re-enables the window and hides the overlay; a dialog titled Complete or Error appears
        /// only when e is present and asks for it.
        /// </summary>
        private void StopOperation(MessageEventArgs e)
        {
            log.Info("StopOperation method");
            DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                IsEnabled = true;
                ProgressWithMessageViewModel.Visibility = Visibility.Collapsed;
                if (e == null || !e.ShowMessage)
                {
                    return;
                }

                MessageDialogModel.ShowDialog(e.Successful ? Resources.CompletePhrase : Resources.ErrorPhrase, e.Message, Resources.OKPhrase, Resources.CancelPhrase, false);
            }));
        }

        /// <summary>
        /// Called from background device threads, so all work is marshalled to the UI thread, where
        /// the login dialog can be shown. Policies that need no password, and requirements with no
        /// administrators, are granted at once with empty credentials. CurrentAuthorization is
        /// replaced by every grant.
        /// </summary>
        public AuthorizationResult Authorize(AuthenticationInfo currentAuthenticationInfo, AuthorizationRequirements authorizationRequirements)
        {
            log.Info("Authorize method");
            var ret = new AuthorizationResult();
            // Invoke is synchronous, so ret holds the lambda's result by the time it is returned.
            DispatcherHelper.UIDispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (
                    authorizationRequirements.AuthorizationType == LoginPolicyEnum.AnyoneWithNoPassword
                    || authorizationRequirements.AuthorizationType == LoginPolicyEnum.Examiner
                    || authorizationRequirements.Admins == null
                    || authorizationRequirements.Admins.Count == 0)
                {
                    ret = new AuthorizationResult(AuthenticationInfo.Empty, true, true);
                    CurrentAuthorization = ret;
                    Title = AppSupport.Instance.Title;

                    Title = !AppSupport.Instance.FileName.Equals(string.Empty)
                        ? Title + " - " + AppSupport.Instance.FileName
                        : Title;
                }
                else
                {
                    // A null administrator list is replaced with an empty one before it is passed
                    // to the dialog.
                    ret = LoginDialog.Show(authorizationRequirements.AuthorizationType, currentAuthenticationInfo,
                        authorizationRequirements.Admins ?? new List<AuthenticationInfo>());
                    if (ret.isAuthorized)
                    {
                        CurrentAuthorization = ret;
                        Title = AppSupport.Instance.Title;

                        Title = !AppSupport.Instance.FileName.Equals(string.Empty)
                            ? Title + " - " + AppSupport.Instance.FileName
                            : Title;
                    }
                    else
                    {
                        // A refused login keeps CurrentAuthorization unchanged and resets the
                        // title without the file name.
                        Title = AppSupport.Instance.Title;
                    }
                }
            }));

            return ret;
        }

        /// <summary>
        /// Returns true when the caller should stop. That happens only when there are unsaved edits
        /// and the user answers No; a closed dialog (null) counts as going ahead.
        /// </summary>
        public bool CheckDiscardChanges()
        {
            log.Info("CheckDiscardChanges method");
            bool? result = true;
            if (AppSupport.Instance.IsDirty)
            {
                // warn about state changes will be lost
                result = MessageDialogModel.ShowDialog(Resources.ConfirmationPhrase, Resources.DiscardConfigurationChangesPhrase, true);
            }

            return result == false;
        }

        private ICommand configureWindowCommand;
        private ICommand saveConfigCommand;
        private ICommand loadConfigCommand;
        private ICommand newConfigCommand;
        private ICommand revertConfigCommand;
        private ICommand getConfigFromDeviceCommand;
        private ICommand putConfigToDeviceCommand;

        /// <summary>
        /// Shows the Config Options window
        /// </summary>
        /// <param name="obj"></param>
        private static void ShowConfigureView(string obj)
        {
            log.Info("ShowConfigureView method");
            var viewModel = new ConfigureViewModel();
            viewModel.SupportedCultures?.Clear();
            // TakeWhile stops at the first hidden culture, so only the cultures listed before it
            // are offered.
            foreach (var supported in AppSupport.Instance.CulturesInfos.TakeWhile(n => !n.IsHidden))
            {
                viewModel.SupportedCultures?.Add(supported);
            }

            var selectedLang = new GsiCultureInfo(Properties.Settings.Default.DisplayLCID, false);
            // The current display language is preselected by matching native names; a null choice
            // list throws here.
            viewModel.SelectedLanguage = (viewModel.SupportedCultures ?? throw new InvalidOperationException()).FirstOrDefault(x =>
                x.NativeName == selectedLang.NativeName);

            var ret = viewModel.ShowDialog(selectedLang);
            // Nothing is saved when the dialog is cancelled or the same language is kept.
            if (!ret.HasValue || !ret.Value || Equals(selectedLang, viewModel.SelectedLanguage))
            {
                return;
            }

            Properties.Settings.Default.DisplayLCID = viewModel.SelectedLanguage.Lcid;
            Properties.Settings.Default.Save();
            MessageBox.Show(Resources.LanguageSettingChanged_Msg, Resources.Configuration, MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion

        /// <summary>
        /// Registers this instance as the authorization handler before any device work can begin,
        /// since the device connections read it from AppSupport. When the clear-password flag is
        /// set, it starts that sequence straight away.
        /// </summary>
        public MainViewModel()
        {
            // Set the title of the window
            log.Info("MainViewModel constructor");
            Title = AppSupport.Instance.Title;
            App.ConfigEventAggregator.Subscribe(this);

            vml = new ViewModelLocator();
            // The instrument page is shown first, before any tree selection has happened.
            Set(ref activeContent, vml.InstrumentViewModel, nameof(ActiveContent));
            var culture = Thread.CurrentThread.CurrentCulture;
            log.Info($"Current Culture setting language id: {culture.LCID}, Name: {culture.Name}");

            this.ProgressWithMessageViewModel = new ProgressWithMessageViewModel();

            AppSupport.Instance.AuthorizationHandler = this;
            if (AppSupport.Instance.ClearPassword)
            {
                OnClearPassword();
            }
        }

        /// <summary>
        /// Asks before erasing passwords. No clears the flag. Yes starts the device read, whose
        /// tagged stop event leads into FinishClearPassword.
        /// </summary>
        void OnClearPassword()
        {
            log.Info("Clear Password");

            if (MessageBox.Show(Resources.Erase_password_on_all_the_users, Resources.Configuration,
                        MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                log.Info("User says No on Clear Password.");
                ResetClearPassword();
                return;
            }

            GetConfigFromDevice();
        }

        /// <summary>
        /// Continues the clear-password sequence from the marker messages. After the read, it sets
        /// the policy to no password, blanks every user password and writes to the device. After
        /// that write, it confirms and clears the flag.
        /// </summary>
        void FinishClearPassword(StopOperation e)
        {
            if (e.MessageEventArgs.Message == strClearPWGetConfigFromDevice)
            {
                // Got Config, erase the password and change the access level to AnyoneWithNoPassword.
                AppSupport.Instance.ActiveConfig.Security.LoginPolicy = LoginPolicyEnum.AnyoneWithNoPassword;
                foreach (var u in AppSupport.Instance.ActiveConfig.Security.Users)
                    u.Password = string.Empty;

                PutConfigToDevice();
                return;
            }

            // A failed write carries an ordinary error message, so the confirmation is skipped and
            // the flag stays set.
            if (e.MessageEventArgs.Message == strClearPWPutConfigToDevice && AppSupport.Instance.ClearPassword)
            {
                MessageBox.Show(Resources.PasswordCleared, Resources.Configuration,
                        MessageBoxButton.OK, MessageBoxImage.Information);

                log.Info("Clear Password end");
                ResetClearPassword();
            }
        }

        static void ResetClearPassword()
        {
            AppSupport.Instance.ClearPassword = false;
        }

        /// <summary>
        /// Marker messages put into the result object on successful clear-password steps; their
        /// text is never shown, because ShowMessage is turned off alongside them.
        /// </summary>
        const string strClearPWGetConfigFromDevice = "ClearPassword_GetConfigFromDevice";
        const string strClearPWPutConfigToDevice = "ClearPassword_PutConfigToDevice";
    }
}
