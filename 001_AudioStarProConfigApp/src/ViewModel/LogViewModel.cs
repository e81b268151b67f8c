/*
 * Gathers application and device logs into a zip file, either to be emailed or saved where the
 * user picks, through two commands bound from the view. Each command publishes a StartOperation on
 * the app event aggregator and does its work on a background Task that is not awaited. That task
 * ends by publishing a StopOperation whose MessageEventArgs reports the outcome. A device
 * connection is opened and disposed inside each task. The save path fills one shared dictionary of
 * file contents, first from the PC step and then from the device step, writes the zip, and then
 * picks one of four outcome messages from two failure flags.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GsiConfigurationResources.Properties;
using Microsoft.Win32;
using NLog;
using ConfigBase.Logging;
using ConfigBase.Device;
using ConfigBase.Events;
using System.Windows.Input;
using AudioStarProConfigApp.Device;
using System.Threading.Tasks;
using AudioStarProConfigApp.Helpers;
using AudioStarProConfigApp.Events;
using AudioStarProConfigApp.Events.EventClasses;
using System.IO;
using System.Windows;

namespace AudioStarProConfigApp.ViewModel
{
    public class LogViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so every instance shares one logger, assigned once in the static constructor.
        /// </summary>
        private static readonly Logger log;
        private ICommand emailLogFilesCommand;
        private ICommand saveLogFilesCommand;
        #region LogViewModel Constructor

        /// <summary>
        /// Runs once, before the type is first used, so the constructor log entry is written once
        /// and not once per instance.
        /// </summary>
        static LogViewModel()
        {
            log = GsiLogger.Instance.GetLogger(typeof(MainViewModel));
            log.Info("Log view model constructor");
        }

        #endregion LogViewModel Constructor

        #region Logging Command: Email Log Files property

        /// <summary>
        /// Handle the Email Log Files Click
        /// </summary>
        public ICommand EmailLogFilesCommand
        {
            get
            {
                // The command is created on the first read and cached, so each later read returns
                // the same instance.
                if (emailLogFilesCommand == null)
                {
                    emailLogFilesCommand = new RelayCommand(OnEmailLogFiles);
                }

                return emailLogFilesCommand;
            }
        }

        #endregion Logging Command Root: Email Log Files property

        #region Logging Command: Save Log Files property

        /// <summary>
        /// Handle the Save Log Files Click
        /// </summary>
        public ICommand SaveLogFilesCommand
        {
            get
            {
                if (saveLogFilesCommand == null)
                {
                    saveLogFilesCommand = new RelayCommand(OnSaveLogFiles);
                }

                return saveLogFilesCommand;
            }
        }

        #endregion Logging Command Root: Save Log Files property

        #region Logging: OnEmailLogFiles Command

        private void OnEmailLogFiles()
        {
            log.Info("OnEmailLogFiles method");
            string path = Path.Combine(AppSupport.Instance.LogFileDirPath, "Email\\");
            // The format yields month, day, two-digit year, hour, minutes and seconds joined by
            // underscores. The hour uses "H", so it has no leading zero (9 versus 14). Names
            // therefore differ from one second to the next.
            string zipFileName = "IXTADOR_Log_" + DateTime.Now.ToString("MM_dd_yy_H_mm_ss") + ".zip";
            string zipLogFilePath = Path.Combine(new string[] { path + zipFileName });

            // Published on the calling thread before the task starts, so the progress display
            // appears before any background work begins.
            App.ConfigEventAggregator.Publish(new StartOperation(Resources.SaveOrEmailMsg));

            Task.Run(() =>
           {
               try
               {
                   // Starts as a silent success. EmailLogFiles receives this object and may change
                   // it, and whatever it holds afterwards is sent in the StopOperation.
                   MessageEventArgs completionEventArgs = new MessageEventArgs()
                   {
                       Message = string.Empty,
                       Successful = true,
                       ShowMessage = false
                   };

                   using (ArmstrongDeviceConnection device = new ArmstrongDeviceConnection(AppSupport.Instance.AuthorizationHandler, false))
                   {
                       // A device that did not open is only logged here. The email call below
                       // still runs with the same connection object.
                       if (!device.IsOpen)
                       {
                           log.Info("device failed to open, Email Application Log Files Only");
                       }

                       ConfigBaseLog cbl = new ConfigBaseLog();
                       log.Info("device is open, ready to call SaveLogFiles method");

                       cbl.EmailLogFiles(device, zipLogFilePath, completionEventArgs);
                   }

                   // Reached only when nothing threw. On an exception, the catch publishes a
                   // failure message that is shown instead.
                   App.ConfigEventAggregator.Publish(new StopOperation() { MessageEventArgs = completionEventArgs });
               }
               catch (Exception ex)
               {
                   App.ConfigEventAggregator.Publish(new StopOperation() { MessageEventArgs = new MessageEventArgs() { Message = Resources.EmailLogFilesFailedPhrase, Successful = false, ShowMessage = true } });
                   log.Info("Email log file failed, " + ex.Message);
               }
           });
        }

        #endregion Logging: OnEmailLogFiles Command

        #region Logging: OnSaveLogFiles Command
        /// <summary>
        /// On Save Log Files command
        /// </summary>
        private void OnSaveLogFiles()
        {
            // Created only after the user confirms the dialog. The background task then uses it
            // for all three steps.
            ConfigBaseLog cbLog;
            log.Info("OnSaveLogFiles method");

            // The lambda captures these flags. It sets them on the background thread after this
            // method has already returned.
            bool savePcLogFilesFailed = false;
            bool saveDeviceLogFilesFailed = false;

            // SavePcLogFiles and SaveDeviceLogFiles each add entries to this dictionary by ref.
            // CreateIONICZipFile then writes whatever it holds, so a step that failed simply
            // contributes fewer entries.
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();

            // The last used folder is offered only if it still exists. Otherwise an empty
            // InitialDirectory leaves the dialog to choose its own starting folder.
            bool saveDlgExists = Directory.Exists(AppSupport.Instance.FileDialogLastUsedFolder);

            SaveFileDialog saveDlg = new SaveFileDialog
            {
                AddExtension = true,
                CheckFileExists = false,
                ValidateNames = true,
                CheckPathExists = true,
                InitialDirectory = saveDlgExists ? AppSupport.Instance.FileDialogLastUsedFolder : string.Empty,
                DefaultExt = "zip",
                Filter = "Zip Files (*.zip)|*.zip",
                FileName = "IXTADOR_Log_" + DateTime.Now.ToString("MM_dd_yy_H_mm_ss")
            };

            // ShowDialog returns a nullable bool. Anything but true (cancel or close) skips the
            // whole block, so no StartOperation is published and no StopOperation is expected.
            bool? result = saveDlg.ShowDialog();

            if (result == true && saveDlg.FileName.Length > 0)
            {

                App.ConfigEventAggregator.Publish(new StartOperation(Resources.SaveOrEmailMsg));

                cbLog = new ConfigBaseLog();

                Task.Run(() =>
                {
                    try
                    {
                        // CompletionEventArgs lives on the shared AppSupport instance. It is reset
                        // before each step so that the Successful check after the step reads only
                        // that step's result.
                        AppSupport.Instance.CompletionEventArgs = new MessageEventArgs()
                        {
                            Message = string.Empty,
                            Successful = true,
                            ShowMessage = false
                        };

                        cbLog.SavePcLogFiles(saveDlg.FileName, AppSupport.Instance.CompletionEventArgs, ref files);
                        if (!AppSupport.Instance.CompletionEventArgs.Successful)
                        {
                            savePcLogFilesFailed = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        savePcLogFilesFailed = true;
                        log.Info("Save PC log files failed, " + ex.Message);
                    }


                    try
                    {
                        // A fresh object again, so a failure reported by the PC step does not make
                        // the device step look failed.
                        AppSupport.Instance.CompletionEventArgs = new MessageEventArgs()
                        {
                            Message = string.Empty,
                            Successful = true,
                            ShowMessage = false
                        };
                        // A device that does not open counts as a device failure without throwing.
                        // The connection is disposed even if the save throws.
                        using (ArmstrongDeviceConnection device = new ArmstrongDeviceConnection(AppSupport.Instance.AuthorizationHandler, false))
                        {
                            if (device.IsOpen)
                            {
                                cbLog.SaveDeviceLogFiles(device, saveDlg.FileName, AppSupport.Instance.CompletionEventArgs, ref files);
                                if (!AppSupport.Instance.CompletionEventArgs.Successful)
                                {
                                    saveDeviceLogFilesFailed = true;
                                }
                            }
                            else
                            {
                                saveDeviceLogFilesFailed = true;
                                log.Info("Connect to Device failed");
                            }
                        }
                    }
                    // If this API fails just log the error
                    catch (Exception ex)
                    {
                        saveDeviceLogFilesFailed = true;
                        log.Info("Save Device log file failed, " + ex.Message);
                    }

                    // The zip is written whatever the two steps reported, so a partial set of logs
                    // is still saved. A zip that cannot be written saves nothing, so both steps
                    // count as failed.
                    try
                    {
                        cbLog.CreateIONICZipFile(saveDlg.FileName, files);
                    }
                    catch (Exception ex)
                    {
                        savePcLogFilesFailed = true;
                        saveDeviceLogFilesFailed = true;
                        log.Info("Save log zip file failed, " + ex.Message);
                    }

                    // Maps the two flags to one message. Both fine gives SaveLogFilesComplete,
                    // both failed gives SaveLogFilesFailed, device-only failure gives
                    // FailedToRetrieveFilesFromDevice2, and PC-only failure gives
                    // FailedToRetrieveFilesFromDevice3. All four cases are covered, so exactly one
                    // StopOperation is published.
                    if (!saveDeviceLogFilesFailed && !savePcLogFilesFailed)
                    {
                        App.ConfigEventAggregator.Publish(new StopOperation() { MessageEventArgs = new MessageEventArgs() { Message = Resources.SaveLogFilesComplete ?? "", Successful = true, ShowMessage = true } });
                    }
                    else
                    {
                        // The non-short-circuit & on two bools gives the same result as && here.
                        if (savePcLogFilesFailed & saveDeviceLogFilesFailed)
                        {
                            App.ConfigEventAggregator.Publish(new StopOperation() { MessageEventArgs = new MessageEventArgs() { Message = Resources.SaveLogFilesFailed, Successful = false, ShowMessage = true } });
                        }
                        else
                        {
                            if (saveDeviceLogFilesFailed && !savePcLogFilesFailed)
                            {
                                App.ConfigEventAggregator.Publish(new StopOperation() { MessageEventArgs = new MessageEventArgs() { Message = Resources.FailedToRetrieveFilesFromDevice2, Successful = false, ShowMessage = true } });
                            }
                            else
                            {
                                if (!saveDeviceLogFilesFailed && savePcLogFilesFailed)
                                {
                                    App.ConfigEventAggregator.Publish(new StopOperation() { MessageEventArgs = new MessageEventArgs() { Message = Resources.FailedToRetrieveFilesFromDevice3, Successful = false, ShowMessage = true } });
                                }
                            }
                        }
                    }
                });
            }
        }

        #endregion Logging: OnSaveLogFiles Command
    }
}
