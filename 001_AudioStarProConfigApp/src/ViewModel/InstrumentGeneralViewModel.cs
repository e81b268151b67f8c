/*
 * Holds the general instrument settings behind a WPF settings page: date order, 12/24-hour time,
 * display language, symbol set, assistant-monitor mode, patient response count, free-field speaker
 * labels and speaker routing. Each setting is read from `Config` at construction and again
 * whenever a `ReloadConfigMessage` arrives. User changes are written back to `ActiveConfig`, or to
 * the shared device culture for the language. Speaker routing is one 8-bit mask in `ffBitMask`
 * whose checkbox states are derived properties, with per-column counters that enforce selection
 * limits. `OnApplyNow` opens a device connection and pushes the chosen date with the current time,
 * bracketed by start and stop operation events.
 */
namespace AudioStarProConfigApp.ViewModel
{
    using AudioStarProConfigApp.Device;
    using AudioStarProConfigApp.Events.EventClasses;
    using AudioStarProConfigApp.Helpers;
    using ConfigBase.Logging;
    using ConfigBase.Model;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Messaging;
    using GalaSoft.MvvmLight.Threading;
    using GsiConfigurationResources.Properties;
    using NLog;
    using ShelbyConfigData;
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;

    public class InstrumentGeneralViewModel : ViewModelBase
    {
        /// <summary>
        /// Border brushes for text boxes: the grey one is the normal state, the red one marks a box
        /// whose text has reached its `MaxLength`.
        /// </summary>
        private readonly SolidColorBrush textBoxBorderBrushNormal = new SolidColorBrush(Color.FromArgb(0xff, 0xd1, 0xd3, 0xd4));
        private readonly SolidColorBrush textBoxBorderBrushRed = new SolidColorBrush(Colors.Red);
        /// <summary>
        /// Drives the one-second refresh of `CurrentTimeDisplay`; `SetTime` recreates it on every
        /// initialization.
        /// </summary>
        private DispatcherTimer timeTimer;
        /// <summary>
        /// Short date patterns applied to the current thread's culture by `SetDate`. The two time
        /// patterns are chosen by `IsTime24` for the clock display.
        /// </summary>
        private const string MmddyyyyFmt = "MM/dd/yyyy";
        private const string DdmmyyyyFmt = "dd/MM/yyyy";
        private const string YyyymmddFmt = "yyyy/MM/dd";
        private const string HhMmSs = "HH:mm:ss";
        private const string HhMmSsTt = "hh:mm:ss tt";
        /// <summary>
        /// Number of checked routing boxes in each column, recomputed from `ffBitMask` by
        /// `SetCheckboxColumnCounters` after every mask change. Column 1 counts bits 0x01 to 0x08
        /// and column 2 counts bits 0x10 to 0x80.
        /// </summary>
        private int checkBoxColumn1Count;
        private int checkBoxColumn2Count;
        /// <summary>
        /// Backing field for the private `SelectedDateFormat`, which `OnApplyNow` passes to the
        /// device together with the date.
        /// </summary>
        private DateFormatType selectedDateFormat;
        private bool isMmddyyyy = true;
        private bool isDdmmyyyy;
        private bool isYyyymmdd;
        /// <summary>
        /// Date chosen in the date picker, or today's date after an initialization or a format
        /// change; `OnApplyNow` uses only its year, month and day.
        /// </summary>
        private DateTime? selectedDate;
        private string currentTimeDisplay;
        private GsiCultureInfo selectedCulture;
        private ListBoxItem selectedListBoxItem;
        private bool isAssistantMonitorToggle;
        /// <summary>
        /// Tracks the patient response count that `SetPatientResponseFormat` compares against;
        /// there is no public property for it, and the UI sees `IsOne` and `IsTwo` instead.
        /// </summary>
        private PatientResponseType selectedPatientResponseType;
        private bool isOne = true;
        private bool isTwo;
        /// <summary>
        /// Free-field speaker labels start from resource defaults, and `InitializeFreeField`
        /// replaces them with configured descriptions when those are non-empty.
        /// </summary>
        private string ff1 = Resources.Right;
        private string ff2 = Resources.Left;
        private string ff3 = Resources.FF3;
        private string ff4 = Resources.FF4;
        /// <summary>
        /// Routing bit mask: bit 0x01 up to 0x80 each stands for one checkbox, and `IsCbNChecked`
        /// reads bit N. `Tag` values of the checkboxes are OR-ed into or cleared from this mask.
        /// </summary>
        private int ffBitMask;
        private bool isTime24;
        private SymbolSetType selectedSymbolSet;

        /// <summary>
        /// The Logger.
        /// </summary>
        private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(InstrumentGeneralViewModel));

        /// <summary>
        /// Commands are created before `InitializeViewModel` runs, and the reload message is
        /// registered at that point too, so a reload reinitializes through the same path. In the
        /// designer the block below then overrides several values with sample data.
        /// </summary>
        public InstrumentGeneralViewModel()
        {
            log.Info("InstrumentGeneralViewModel constructor");
            this.CalendarClose = new RelayCommand<object>(this.OnCalendarClosed);
            this.GotFocusCommand = new RelayCommand<RoutedEventArgs>(this.OnGotFocusCommand);
            this.ApplyNowCommand = new RelayCommand<RoutedEventArgs>(this.OnApplyNow);
            this.LostFocusCommand = new RelayCommand<RoutedEventArgs>(this.OnLostFocus);
            this.TextChangedCommand = new RelayCommand<TextChangedEventArgs>(this.OnTextChangedCommand);
            this.CbCheckCommand = new RelayCommand<RoutedEventArgs>(this.OnCbChecked);
            this.CbUnCheckCommand = new RelayCommand<RoutedEventArgs>(this.OnCbUnChecked);

            // Register to receive messages for reset changes.
            Messenger.Default.Register<ReloadConfigMessage>(this, this.ReloadConfig);
            this.InitializeViewModel();

            if (ViewModelBase.IsInDesignModeStatic)
            {
                this.selectedDateFormat = Config.DeviceSettings.DateFormat;
                this.IsTime24 = Config.DeviceSettings.Is24HourTime;
                var currentTime = DateTime.Now;
                this.CurrentTimeDisplay = currentTime.ToString(this.IsTime24 ? HhMmSs : HhMmSsTt);
                this.IsAssistantMonitorToggle = Config.DeviceSettings.AssistantMonitorIsToggle;
                this.selectedPatientResponseType = Config.DeviceSettings.NumberOfPatientResponse;
                // Sample mask 0x21 shows boxes 1 and 32 checked in the designer: one in each
                // column.
                this.ffBitMask = 0x21;
                this.IsAsp = true;
            }
        }

        /// <summary>
        /// Source of the stored settings that every `Initialize*` method reads.
        /// </summary>
        private static GsiAudConfiguration Config
        {
            get
            {
                var config = AppSupport.Instance.Config;
                return config;
            }
        }

        /// <summary>
        /// Target for user edits: setters and the `Set*Format` helpers write here, not to `Config`.
        /// </summary>
        private static GsiAudConfiguration ActiveConfig
        {
            get
            {
                var config = AppSupport.Instance.ActiveConfig;
                return config;
            }
        }

        public bool IsAsp { get; private set; }

        /// <summary>
        /// Private, so the view cannot bind to it. Only `SetDateFormat`, `InitializeDate` and the
        /// designer branch change it.
        /// </summary>
        private DateFormatType SelectedDateFormat
        {
            get
            {
                return this.selectedDateFormat;
            }

            set
            {
                this.Set(() => this.SelectedDateFormat, ref this.selectedDateFormat, value);
            }
        }

        /// <summary>
        /// `IsMmddyyyy`, `IsDdmmyyyy` and `IsYyyymmdd` are set to true by the date-format code for
        /// the matching format. This code never sets any of them back to false.
        /// </summary>
        public bool IsMmddyyyy
        {
            get
            {
                return this.isMmddyyyy;
            }

            set
            {
                this.Set(() => this.IsMmddyyyy, ref this.isMmddyyyy, value);
            }
        }

        public bool IsDdmmyyyy
        {
            get
            {
                return this.isDdmmyyyy;
            }

            set
            {
                this.Set(() => this.IsDdmmyyyy, ref this.isDdmmyyyy, value);
            }
        }

        public bool IsYyyymmdd
        {
            get
            {
                return this.isYyyymmdd;
            }

            set
            {
                this.Set(() => this.IsYyyymmdd, ref this.isYyyymmdd, value);
            }
        }

        public DateTime? SelectedDate
        {
            get
            {
                return this.selectedDate;
            }

            set
            {
                this.Set(() => this.SelectedDate, ref this.selectedDate, value);
            }
        }

        /// <summary>
        /// Read by the clock timer on every tick, so switching format changes `CurrentTimeDisplay`
        /// within one second.
        /// </summary>
        public bool IsTime24
        {
            get
            {
                return this.isTime24;
            }

            set
            {
                this.Set(() => this.IsTime24, ref this.isTime24, value);
            }
        }

        public string CurrentTimeDisplay
        {
            get
            {
                return this.currentTimeDisplay;
            }

            set
            {
                this.Set(() => this.CurrentTimeDisplay, ref this.currentTimeDisplay, value);
            }
        }

        public ObservableCollection<GsiCultureInfo> CultureInfos
        {
            get
            {
                return AppSupport.Instance.CulturesInfos;
            }
        }

        /// <summary>
        /// When the value actually changes, the choice is also stored as the application-wide
        /// `SelectedDeviceCulture`. Setting the same culture again therefore does nothing.
        /// </summary>
        public GsiCultureInfo SelectedCulture
        {
            get
            {
                return this.selectedCulture;
            }

            set
            {
                if (this.Set(() => this.SelectedCulture, ref this.selectedCulture, value))
                {
                    AppSupport.Instance.SelectedDeviceCulture = this.selectedCulture;
                }
            }
        }

        public ObservableCollection<SymbolSetType> SymbolSets
        {
            get
            {
                return AppSupport.Instance.SymbolSettings;
            }
        }

        /// <summary>
        /// A changed value is copied into `ActiveConfig`. Because `InitializeSymbolSet` assigns
        /// through this property, a reload also writes the stored symbol set there whenever it
        /// differs from the current field.
        /// </summary>
        public SymbolSetType SelectedSymbolSet
        {
            get
            {
                return this.selectedSymbolSet;
            }

            set
            {
                if (this.Set(() => this.SelectedSymbolSet, ref this.selectedSymbolSet, value))
                {
                    ActiveConfig.DeviceSettings.SymbolSet = value;
                }
            }
        }

        public bool IsAssistantMonitorToggle
        {
            get
            {
                return this.isAssistantMonitorToggle;
            }

            set
            {
                this.Set(() => this.IsAssistantMonitorToggle, ref this.isAssistantMonitorToggle, value);
            }
        }

        public bool IsOne
        {
            get
            {
                return this.isOne;
            }

            set
            {
                this.Set(() => this.IsOne, ref this.isOne, value);
            }
        }

        public bool IsTwo
        {
            get
            {
                return this.isTwo;
            }

            set
            {
                this.Set(() => this.IsTwo, ref this.isTwo, value);
            }
        }

        /// <summary>
        /// `Ff1` to `Ff4` follow one pattern: a changed label is copied to the matching description
        /// in `ActiveConfig`. Assignments made during initialization go through the same path.
        /// </summary>
        public string Ff1
        {
            get
            {
                return this.ff1;
            }

            set
            {
                if (this.Set(() => this.Ff1, ref this.ff1, value))
                {
                    ActiveConfig.DeviceSettings.FreeField.FF1Description = value;
                }
            }
        }

        public string Ff2
        {
            get
            {
                return this.ff2;
            }

            set
            {
                if (this.Set(() => this.Ff2, ref this.ff2, value))
                {
                    ActiveConfig.DeviceSettings.FreeField.FF2Description = value;
                }
            }
        }

        public string Ff3
        {
            get
            {
                return this.ff3;
            }

            set
            {
                if (this.Set(() => this.Ff3, ref this.ff3, value))
                {
                    ActiveConfig.DeviceSettings.FreeField.FF3Description = value;
                }
            }
        }

        public string Ff4
        {
            get
            {
                return this.ff4;
            }

            set
            {
                if (this.Set(() => this.Ff4, ref this.ff4, value))
                {
                    ActiveConfig.DeviceSettings.FreeField.FF4Description = value;
                }
            }
        }

        /// <summary>
        /// The eight `IsCbNChecked` properties have no setter. They are computed from `ffBitMask`,
        /// so every mask change must be announced through `NotifyCheckboxChanged` for the view to
        /// update.
        /// </summary>
        public bool IsCb1Checked
        {
            get
            {
                return (this.ffBitMask & 0x01) > 0x00;
            }
        }

        public bool IsCb2Checked
        {
            get
            {
                return (this.ffBitMask & 0x02) > 0x00;
            }
        }

        public bool IsCb4Checked
        {
            get
            {
                return (this.ffBitMask & 0x04) > 0x00;
            }
        }

        public bool IsCb8Checked
        {
            get
            {
                return (this.ffBitMask & 0x08) > 0x00;
            }
        }

        public bool IsCb16Checked
        {
            get
            {
                return (this.ffBitMask & 0x10) > 0x00;
            }
        }

        public bool IsCb32Checked
        {
            get
            {
                return (this.ffBitMask & 0x20) > 0x00;
            }
        }

        public bool IsCb64Checked
        {
            get
            {
                return (this.ffBitMask & 0x40) > 0x00;
            }
        }

        public bool IsCb128Checked
        {
            get
            {
                return (this.ffBitMask & 0x80) > 0x00;
            }
        }

        /// <summary>
        /// Dispatches on the `Name` of the list box item the user selects. A null selection is
        /// ignored and the previous item is kept. A name not listed below is stored without
        /// changing any setting.
        /// </summary>
        public ListBoxItem SelectedListBoxItem
        {
            get
            {
                return this.selectedListBoxItem;
            }

            set
            {
                if (value == null)
                {
                    return;
                }

                this.selectedListBoxItem = value;
                switch (value.Name)
                {
                    case "Mmddyyyy":
                        this.SetDateFormat(DateFormatType.DATE_MMDDYYYY);
                        break;
                    case "Ddmmyyyy":
                        this.SetDateFormat(DateFormatType.DATE_DDMMYYY);
                        break;
                    case "Yyyymmdd":
                        this.SetDateFormat(DateFormatType.DATE_YYYYMMDD);
                        break;
                    case "Time12":
                        this.SetTimeFormat(false);
                        break;
                    case "Time24":
                        this.SetTimeFormat(true);
                        break;
                    case "Toggle":
                        this.SetAuxIntercomFormat(true);
                        break;
                    case "PushButton":
                        this.SetAuxIntercomFormat(false);
                        break;
                    case "One":
                        this.SetPatientResponseFormat(PatientResponseType.ONE);
                        break;
                    case "Two":
                        this.SetPatientResponseFormat(PatientResponseType.TWO);
                        break;
                }
            }
        }

        /// <summary>
        /// Bound commands. Each is created once in the constructor and forwards its event arguments
        /// to the matching private handler.
        /// </summary>
        public ICommand CalendarClose
        {
            get;
            set;
        }

        public ICommand ApplyNowCommand
        {
            get;
            set;
        }

        public ICommand LostFocusCommand
        {
            get;
            set;
        }

        public ICommand GotFocusCommand
        {
            get;
            set;
        }

        public ICommand TextChangedCommand
        {
            get;
            set;
        }

        public ICommand CbCheckCommand
        {
            get;
            set;
        }

        public ICommand CbUnCheckCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Writes the date and time to the instrument and reports the outcome through one
        /// `StopOperation` event. `executionResult` starts as success, and every failure path
        /// overwrites its message and flag. Early returns still pass through `finally`, so
        /// `StartOperation` is always matched by `StopOperation`.
        /// </summary>
        private void OnApplyNow(RoutedEventArgs e)
        {
            log.Info("OnApplyNow method");
            App.ConfigEventAggregator.Publish(new StartOperation(null));

            var executionResult = new ConfigBase.Events.MessageEventArgs
            {
                Message = Resources.DateTimeUpdatedPhrase,
                Successful = true,
                ShowMessage = true
            };
            try
            {
                // The device is disposed at the end of the `using`, including on the early returns
                // inside it.
                using (var device = new ArmstrongDeviceConnection(AppSupport.Instance.AuthorizationHandler, false))
                {
                    if (!device.IsOpen)
                    {
                        // A closed connection is reported as access denied when authorization
                        // failed; this also sets the application's `CompletionEventArgs`. Any
                        // other closed connection counts as a connection failure.
                        if (!AppSupport.Instance.AuthorizationHandler.CurrentAuthorization.isAuthorized)
                        {
                            AppSupport.Instance.CompletionEventArgs = new ConfigBase.Events.MessageEventArgs
                            {
                                Message = Resources.InstrumentAccessDenied,
                                Successful = false,
                                ShowMessage = true
                            };
                            log.Info("OnApplyNow(): Instrument access denied.");
                            executionResult.Message = Resources.InstrumentAccessDenied;
                            executionResult.Successful = false;
                            return;
                        }

                        executionResult.Message = Resources.CouldNotConnectPhrase;
                        executionResult.Successful = false;
                        log.Info("Could not connect to instrument");
                        return;
                    }

                    var curTime = DateTime.Now;
                    // Joins the picked day with the current hour and minute, with seconds zeroed.
                    // For example, at 14:37:52 the device receives the picked day at 14:37:00.
                    // With no date picked, the unmodified current time, seconds included, is sent.
                    if (this.SelectedDate != null)
                    {
                        var year = ((DateTime)this.SelectedDate).Year;
                        var month = ((DateTime)this.SelectedDate).Month;
                        var day = ((DateTime)this.SelectedDate).Day;

                        var hour = curTime.Hour;
                        var minutes = curTime.Minute;
                        curTime = new DateTime(year, month, day, hour, minutes, 0);
                    }

                    // A true result leaves `executionResult` at its success message.
                    if (device.UpdateDateTime(curTime, this.SelectedDateFormat, this.IsTime24))
                    {
                        return;
                    }

                    executionResult.Message = Resources.ErrorUpdatingDateTimePhrase;
                    executionResult.Successful = false;
                    log.Info("Failed Date Time Update");
                }
            }
            catch (ConfigBase.Device.DeviceException ex)
            {
                // Device exceptions are reported as connection failures. Any other exception is
                // reported as a failed update; both are logged as warnings.
                executionResult.Message = Resources.CouldNotConnectPhrase;
                executionResult.Successful = false;
                log.Warn(ex, "Failed Date Time Update to Device");
            }
            catch (Exception ex)
            {
                executionResult.Message = Resources.ErrorUpdatingDateTimePhrase;
                executionResult.Successful = false;
                log.Warn(ex, "Failed Date Time Update");
            }
            finally
            {
                App.ConfigEventAggregator.Publish(new StopOperation { MessageEventArgs = executionResult });
            }
        }

        /// <summary>
        /// Expects the `DatePicker` as the command parameter. Any other object yields a null date,
        /// which clears `SelectedDate`.
        /// </summary>
        private void OnCalendarClosed(object obj)
        {
            log.Info("OnCalendarClosed method");
            var calendar = obj as DatePicker;
            this.SetDate(calendar?.SelectedDate);
        }

        /// <summary>
        /// Turns the border red and marks the event handled when the box is already full (text
        /// length equals `MaxLength`); otherwise it restores the normal border.
        /// `OnTextChangedCommand` applies the same rule on each edit.
        /// </summary>
        private void OnGotFocusCommand(RoutedEventArgs e)
        {
            var textBox = e.Source as TextBox;
            if (textBox != null)
            {
                // ReSharper disable once PossibleInvalidOperationException
                if (textBox.Text.Length == textBox.MaxLength)
                {
                    e.Handled = true;
                    textBox.BorderBrush = this.textBoxBorderBrushRed;
                }
                else
                {
                    textBox.BorderBrush = this.textBoxBorderBrushNormal;
                }
            }
        }

        /// <summary>
        /// Leaving a box always restores the normal border, whatever its length.
        /// </summary>
        private void OnLostFocus(RoutedEventArgs e)
        {
            var textBox = e.Source as TextBox;
            if (textBox != null)
            {
                textBox.BorderBrush = this.textBoxBorderBrushNormal;
            }
        }

        private void OnTextChangedCommand(TextChangedEventArgs e)
        {
            var textBox = e.Source as TextBox;
            if (textBox != null)
            {
                // ReSharper disable once PossibleInvalidOperationException
                if (textBox.Text.Length == textBox.MaxLength)
                {
                    e.Handled = true;
                    textBox.BorderBrush = this.textBoxBorderBrushRed;
                }
                else
                {
                    textBox.BorderBrush = this.textBoxBorderBrushNormal;
                }
            }
        }

        /// <summary>
        /// Sets the bit carried by the checkbox, then checks two limits on the column counters. If
        /// a limit is exceeded, it shows a message, marks the event handled and restores the
        /// previous mask. The second check runs on the counters as they stand after any restore.
        /// The result is announced and written to `ActiveConfig` in every case.
        /// </summary>
        private void OnCbChecked(RoutedEventArgs obj)
        {
            log.Info("OnCbChecked method");
            var eventSrc = obj.Source as CheckBox;
            if (eventSrc != null)
            {
                // `Tag` must hold the bit value as decimal text, such as "16". A missing `Tag`
                // throws on `ToString`, and non-numeric text makes `int.Parse` throw.
                var maskValue = int.Parse(eventSrc.Tag.ToString());
                var prevBitMask = this.ffBitMask;
                this.ffBitMask |= maskValue;

                // Computing free field values for the two columns. Sum of column 1 + column 2 cannot be greater than 4
                this.SetCheckboxColumnCounters();
                // Example: mask 0x33 (boxes 1, 2, 16, 32) gives two checked boxes per column.
                // Checking 64 makes the total five, so the mask returns to 0x33.
                if (this.checkBoxColumn1Count + this.checkBoxColumn2Count > 4)
                {
                    MessageBox.Show(
                        Resources.RoutingSumMaxErrorMsg,
                        Resources.RoutingError,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    obj.Handled = true;
                    this.ffBitMask = prevBitMask;
                    this.SetCheckboxColumnCounters();
                }

                // each column has a three speaker max
                if (this.checkBoxColumn1Count > 3 || this.checkBoxColumn2Count > 3)
                {
                    // Example: mask 0x07 has three boxes in column 1. Checking 8 gives four in
                    // column 1 and none in column 2, which passes the sum test but fails this one,
                    // so the mask returns to 0x07.
                    MessageBox.Show(
                        Resources.RoutingChannelMaxError,
                        Resources.RoutingError,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);
                    obj.Handled = true;
                    this.ffBitMask = prevBitMask;
                    this.SetCheckboxColumnCounters();
                }

                // Runs even after a rejected check, so the view re-reads the bit and shows the box
                // unchecked again.
                this.NotifyCheckboxChanged(maskValue);

                ActiveConfig.DeviceSettings.FreeField.FreeFieldRoutingDefault = this.ffBitMask;
            }
        }

        /// <summary>
        /// Clears the checkbox's bit. No limits are tested, since removing a box only lowers the
        /// counts. The new mask is still announced and stored in `ActiveConfig`.
        /// </summary>
        private void OnCbUnChecked(RoutedEventArgs obj)
        {
            log.Info("OnCbUnChecked method");
            var eventSrc = obj.Source as CheckBox;
            if (eventSrc != null)
            {
                var maskValue = int.Parse(eventSrc.Tag.ToString());
                this.ffBitMask &= ~maskValue;

                this.SetCheckboxColumnCounters();
                this.NotifyCheckboxChanged(maskValue);

                ActiveConfig.DeviceSettings.FreeField.FreeFieldRoutingDefault = this.ffBitMask;
            }
        }

        /// <summary>
        /// Handler for `ReloadConfigMessage`; it rereads every setting from `Config`, discarding
        /// what the page showed.
        /// </summary>
        private void ReloadConfig(ReloadConfigMessage obj)
        {
            this.InitializeViewModel();
        }

        /// <summary>
        /// Order matters. `InitializeDate` sets the thread culture before any date is displayed.
        /// `InitializeFreeField` loads the mask and counters before `Validate` can use them.
        /// `SetTime` replaces the previous clock timer.
        /// </summary>
        private void InitializeViewModel()
        {
            log.Info("InitializeViewModel method");
            this.InitializeDate();
            this.InitializeTimeFormat();
            this.InitializeDisplayLanguage();
            this.InitializeSymbolSet();
            this.InitializeAuxIntercom();
            this.InitializePatientResponse();
            this.InitializeFreeField();
            this.SetTime();
            this.IsAsp = AppSupport.Instance.IsAsp;
        }

        /// <summary>
        /// Maps the stored format to a pattern and raises the matching flag; any unlisted format
        /// falls back to month/day/year. It sets the format without writing to `ActiveConfig`, then
        /// resets the picker to today using that pattern.
        /// </summary>
        private void InitializeDate()
        {
            log.Info("InitializeDate method");
            var format = Config.DeviceSettings.DateFormat;
            string fmt;
            switch (format)
            {
                case DateFormatType.DATE_DDMMYYY:
                    fmt = DdmmyyyyFmt;
                    this.IsDdmmyyyy = true;
                    break;

                case DateFormatType.DATE_YYYYMMDD:
                    fmt = YyyymmddFmt;
                    this.IsYyyymmdd = true;
                    break;

                default:
                    fmt = MmddyyyyFmt;
                    this.IsMmddyyyy = true;
                    break;
            }

            this.SelectedDateFormat = format;
            this.SetDate(DateTime.Now, fmt);
        }

        /// <summary>
        /// Acts only when the format actually changes; selecting the current format again does
        /// nothing. On a change it applies the pattern, resets `SelectedDate` to today and records
        /// the format in `ActiveConfig`.
        /// </summary>
        private void SetDateFormat(DateFormatType format)
        {
            log.Info("SetDateFormat method");
            if (this.Set(() => this.SelectedDateFormat, ref this.selectedDateFormat, format))
            {
                string fmt;
                switch (format)
                {
                    case DateFormatType.DATE_DDMMYYY:
                        fmt = DdmmyyyyFmt;
                        this.IsDdmmyyyy = true;
                        break;

                    case DateFormatType.DATE_YYYYMMDD:
                        fmt = YyyymmddFmt;
                        this.IsYyyymmdd = true;
                        break;

                    default:
                        fmt = MmddyyyyFmt;
                        this.IsMmddyyyy = true;
                        break;
                }

                this.SetDate(DateTime.Now, fmt);
                ActiveConfig.DeviceSettings.DateFormat = format;
            }
        }

        private void SetDate(DateTime? date)
        {
            this.SelectedDate = date;
        }

        /// <summary>
        /// Replaces the current thread's culture with a copy of itself whose short date pattern is
        /// `fmt`, with "/" as the separator. Culture-sensitive date formatting on this thread then
        /// follows the chosen order.
        /// </summary>
        private void SetDate(DateTime date, string fmt)
        {
            log.Info("SetDate method");
            var culture = new CultureInfo(Thread.CurrentThread.CurrentCulture.Name)
            {
                DateTimeFormat =
                {
                    ShortDatePattern = fmt, DateSeparator = "/"
                }
            };
            Thread.CurrentThread.CurrentCulture = culture;
            this.SelectedDate = date;
        }

        private void InitializeTimeFormat()
        {
            this.IsTime24 = Config.DeviceSettings.Is24HourTime;
        }

        /// <summary>
        /// Updates the display flag and `ActiveConfig` unconditionally, even when the value is
        /// unchanged.
        /// </summary>
        private void SetTimeFormat(bool format)
        {
            log.Info("SetTimeFormat method");
            this.IsTime24 = format;
            ActiveConfig.DeviceSettings.Is24HourTime = format;
        }

        private void SetTime()
        {
            log.Info("SetTime method");
            // A reload replaces the timer, so the previous one is stopped first.
            this.timeTimer?.Stop();
            // This `DispatcherTimer` constructor starts the timer on the current thread's
            // dispatcher. Each tick formats the time with the invariant culture, so the 12-hour
            // form shows AM/PM.
            this.timeTimer = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, (b, o) =>
                {
                    var currentTime = DateTime.Now;
                    this.CurrentTimeDisplay = currentTime.ToString(this.IsTime24 ? HhMmSs : HhMmSsTt, CultureInfo.InvariantCulture);
                }, Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// Looks up the application's device culture by `Lcid` among the offered cultures. If there
        /// is no match, `SelectedCulture` keeps its previous value.
        /// </summary>
        private void InitializeDisplayLanguage()
        {
            log.Info("InitializeDisplayLanguage method");
            var found = this.CultureInfos.FirstOrDefault(f => f.Lcid == AppSupport.Instance.SelectedDeviceCulture.Lcid);
            if (found != null)
                this.SelectedCulture = found;
        }

        private void InitializeSymbolSet()
        {
            this.SelectedSymbolSet = Config.DeviceSettings.SymbolSet;
        }

        private void InitializeAuxIntercom()
        {
            this.IsAssistantMonitorToggle = Config.DeviceSettings.AssistantMonitorIsToggle;
        }

        /// <summary>
        /// Any stored value other than `TWO` is treated as `ONE`. The backing field is set
        /// directly, so nothing is written to `ActiveConfig` and no change is raised for it; only
        /// `IsOne` or `IsTwo` notify the view.
        /// </summary>
        private void InitializePatientResponse()
        {
            log.Info("InitializePatientResponse method");
            if (Config.DeviceSettings.NumberOfPatientResponse == PatientResponseType.TWO)
            {
                this.selectedPatientResponseType = PatientResponseType.TWO;
                this.IsTwo = true;
                return;
            }

            this.selectedPatientResponseType = PatientResponseType.ONE;
            this.IsOne = true;
        }

        /// <summary>
        /// Each label is first assigned the stored description, then the resource default if that
        /// description is null or empty. Both assignments pass through the setters, so
        /// `ActiveConfig` ends up holding the label that is shown.
        /// </summary>
        private void InitializeFreeField()
        {
            this.Ff1 = Config.DeviceSettings.FreeField.FF1Description;

            if (string.IsNullOrEmpty(Config.DeviceSettings.FreeField.FF1Description))
            {
                this.Ff1 = Resources.Right;
            }

            this.Ff2 = Config.DeviceSettings.FreeField.FF2Description;

            if (string.IsNullOrEmpty(Config.DeviceSettings.FreeField.FF2Description))
            {
                this.Ff2 = Resources.Left;
            }

            this.Ff3 = Config.DeviceSettings.FreeField.FF3Description;

            if (string.IsNullOrEmpty(Config.DeviceSettings.FreeField.FF3Description))
            {
                this.Ff3 = Resources.FF3;
            }

            this.Ff4 = Config.DeviceSettings.FreeField.FF4Description;

            if (string.IsNullOrEmpty(Config.DeviceSettings.FreeField.FF4Description))
            {
                this.Ff4 = Resources.FF4;
            }

            // The mask is loaded straight into the field. `InitCheckboxes` must therefore announce
            // all eight checkbox properties, and the counters must be rebuilt for the limit checks
            // and `Validate`.
            this.ffBitMask = Config.DeviceSettings.FreeField.FreeFieldRoutingDefault;
            this.InitCheckboxes();
            this.SetCheckboxColumnCounters();
        }

        private void InitCheckboxes()
        {
            // Raises the eight property changes on the UI thread: immediately when already on it,
            // otherwise queued to the dispatcher.
            DispatcherHelper.CheckBeginInvokeOnUI(
                () =>
                {
                    this.NotifyCheckboxChanged(1);
                    this.NotifyCheckboxChanged(2);
                    this.NotifyCheckboxChanged(4);
                    this.NotifyCheckboxChanged(8);
                    this.NotifyCheckboxChanged(16);
                    this.NotifyCheckboxChanged(32);
                    this.NotifyCheckboxChanged(64);
                    this.NotifyCheckboxChanged(128);
                });
        }

        /// <summary>
        /// Counts set bits per column from scratch. For example, mask 0x21 gives one checked box in
        /// column 1 (bit 0x01) and one in column 2 (bit 0x20).
        /// </summary>
        private void SetCheckboxColumnCounters()
        {
            this.checkBoxColumn1Count = this.checkBoxColumn2Count = 0;

            if (this.IsCb1Checked)
            {
                this.checkBoxColumn1Count++;
            }

            if (this.IsCb2Checked)
            {
                this.checkBoxColumn1Count++;
            }

            if (this.IsCb4Checked)
            {
                this.checkBoxColumn1Count++;
            }

            if (this.IsCb8Checked)
            {
                this.checkBoxColumn1Count++;
            }

            if (this.IsCb16Checked)
            {
                this.checkBoxColumn2Count++;
            }

            if (this.IsCb32Checked)
            {
                this.checkBoxColumn2Count++;
            }

            if (this.IsCb64Checked)
            {
                this.checkBoxColumn2Count++;
            }

            if (this.IsCb128Checked)
            {
                this.checkBoxColumn2Count++;
            }
        }

        /// <summary>
        /// Builds the property name from the bit value, so tag 16 raises "IsCb16Checked". Only the
        /// values 1, 2, 4 and so on up to 128 match a property.
        /// </summary>
        private void NotifyCheckboxChanged(int checkboxIdentity)
        {
            var prop = "IsCb" + checkboxIdentity + "Checked";
            this.RaisePropertyChanged(prop);
        }

        private void SetAuxIntercomFormat(bool format)
        {
            log.Info("SetAuxIntercomFormat method");
            this.IsAssistantMonitorToggle = format;
            ActiveConfig.DeviceSettings.AssistantMonitorIsToggle = format;
        }

        /// <summary>
        /// Only a changed count is copied to `ActiveConfig`, and only then is `IsTwo` or `IsOne`
        /// raised.
        /// </summary>
        private void SetPatientResponseFormat(PatientResponseType format)
        {
            log.Info("SetPatientResponseFormat method");
            if (this.Set("SetPatientResponseFormat", ref this.selectedPatientResponseType, format))
            {
                ActiveConfig.DeviceSettings.NumberOfPatientResponse = format;
                if (format == PatientResponseType.TWO)
                {
                    this.IsTwo = true;
                    return;
                }

                this.IsOne = true;
            }
        }

        /// <summary>
        /// The routing is valid when at least one bit of the mask is set. With no bits set, the
        /// counters built from that same mask are both zero, so the four-speaker minimum message is
        /// returned with false.
        /// </summary>
        public bool Validate(out string errorMessage)
        {
            log.Info("Validate method");
            errorMessage = string.Empty;
            var isValid = true;
            isValid = this.IsCb1Checked || this.IsCb2Checked || this.IsCb4Checked || this.IsCb8Checked || 
                this.IsCb16Checked || this.IsCb32Checked || this.IsCb64Checked || this.IsCb128Checked;
            if (isValid)
            {
                return true;
            }

            if (this.checkBoxColumn1Count == 0 || this.checkBoxColumn2Count == 0)
            {
                errorMessage = Resources.Facility4speakerMinText;
                return false;
            }

            return isValid;
        }
    }
}
