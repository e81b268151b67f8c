/*
 * Mirrors the print section of the device settings for the printing page. Each setting is read
 * from the primary configuration, written to the active configuration, and shown to the view as
 * bool flags. Initialize runs from the constructor and again on each ReloadConfigMessage, and
 * pushes every print setting from Config through the same setting methods that user choices use.
 * Choices arrive through SelectedListBoxItem, which dispatches on the chosen item's Name, and
 * through SelectedProtocolType. Each setting method stores the value in a private field and copies
 * it to ActiveConfig. All but SetPrinterColor then call a Refresh method that recomputes the
 * matching flags from that field.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using AudioStarProConfigApp.Events.EventClasses;
using AudioStarProConfigApp.Helpers;
using ConfigBase.Logging;
using GalaSoft.MvvmLight.Messaging;
using NLog;
using ShelbyConfigData;

namespace AudioStarProConfigApp.ViewModel
{
    /// ****************************************************
    /// <summary>
    /// Sets instrument preferences that are printer related.
    /// The configuration is within the Device settings enclosure.
    /// </summary>
    /// ****************************************************
    public class InstrumentPrintingViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// ****************************************************
        /// <summary>
        /// Constructor
        /// </summary>
        /// ****************************************************
        public InstrumentPrintingViewModel()
        {
            log.Info("InstrumentPrintingViewModel constructor");
            // The default messenger calls ReloadConfig for each later ReloadConfigMessage, which
            // re-reads all print settings from Config and overwrites the matching values in
            // ActiveConfig.
            Messenger.Default.Register<ReloadConfigMessage>(this, ReloadConfig);
            // Loads the print settings once at construction, so the six print values in
            // ActiveConfig are replaced by those in Config here as well as on reload.
            Initialize();
        }

        /// ************************************************************
        /// <summary>
        /// Convenience property for the primary configuration
        /// </summary>
        /// ************************************************************
        private static GsiAudConfiguration Config => AppSupport.Instance.Config;

        /// ************************************************************
        /// <summary>
        /// Convenience property for the active configuration
        /// </summary>
        /// ************************************************************
        private static GsiAudConfiguration ActiveConfig => AppSupport.Instance.ActiveConfig;

        #region --- Instrument Printing Properties ---

        /// ************************************************************
        /// <summary>
        /// Gets or sets the left right binding value
        /// </summary>
        /// ************************************************************
        public bool IsLeftRight
        {
            // These flags are outputs of RefreshGraphOrientation; setting one from the view only
            // raises PropertyChanged and changes neither graphOrientation nor the configuration.
            get => isLeftRight;
            set => Set(ref isLeftRight, value);
        }

        /// ************************************************************
        /// <summary>
        /// Gets or sets the right left binding value
        /// </summary>
        /// ************************************************************
        public bool IsRightLeft
        {
            get => isRightLeft;
            set => Set(ref isRightLeft, value);
        }

        /// ************************************************************
        /// <summary>
        /// Gets or sets the combined binding value
        /// </summary>
        /// ************************************************************
        public bool IsCombined
        {
            get => isCombined;
            set => Set(ref isCombined, value);
        }

        /// ************************************************************
        /// <summary>
        /// Gets or sets the Speech Print Mode binding value
        /// </summary>
        /// ************************************************************
        private SpeechPrintType SpeechPrintMode
        {
            get => speechPrintMode;
            set
            {
                Set(ref speechPrintMode, value);
                // Because the setter writes ActiveConfig, any assignment to SpeechPrintMode
                // updates the stored speech print mode, not only one made by SetSpeechPrintMode.
                ActiveConfig.DeviceSettings.Print.SpeechPrintMode = value;
            }
        }

        /// ************************************************************
        /// <summary>
        /// Gets or sets the table binding value
        /// </summary>
        /// ************************************************************
        public bool IsTable
        {
            // Recomputed by RefreshSpeechPrint from SpeechPrintMode; as with the other flags here,
            // writing it does not feed back into the setting.
            get => isTable;
            set => Set(ref isTable, value);
        }

        /// ************************************************************
        /// <summary>
        /// Gets or sets the graph binding value
        /// </summary>
        /// ************************************************************
        public bool IsGraph
        {
            get => isGraph;
            set => Set(ref isGraph, value);
        }

        /// ************************************************************
        /// <summary>
        /// Gets or sets the graph and table binding value
        /// </summary>
        /// ************************************************************
        public bool IsGraphTable
        {
            get => isGraphTable;
            set => Set(ref isGraphTable, value);
        }

        /// ************************************************************
        /// <summary>
        /// Gets or sets the add information binding value
        /// </summary>
        /// ************************************************************
        public bool IsAddInfo
        {
            // Set only by RefreshFacilityInfo, which keeps it the opposite of IsRemoveInfo.
            get => isAddInfo;
            set => Set(ref isAddInfo, value);
        }

        /// ************************************************************
        /// <summary>
        /// Gets or sets the remove information binding value
        /// </summary>
        /// ************************************************************
        public bool IsRemoveInfo
        {
            get => isRemoveInfo;
            set => Set(ref isRemoveInfo, value);
        }

        /// ************************************************************
        /// <summary>
        /// List of supported printer protocols
        /// </summary>
        /// ************************************************************
        public ObservableCollection<PrinterProtocolType> PrintProtocols { get; } = new ObservableCollection<PrinterProtocolType>
        {
            PrinterProtocolType.Pdf,
            PrinterProtocolType.HpPcl3,
            PrinterProtocolType.HpPcl5E,
            PrinterProtocolType.HpPcl3Gui
        };

        /// ************************************************************
        /// <summary>
        /// Gets or sets the selected printer protocol type
        /// </summary>
        /// ************************************************************
        public PrinterProtocolType SelectedProtocolType
        {
            get => selectedProtocolType;
            set
            {
                // Set returns true only when the value differs, so SetPrinterProtocol runs once
                // per real change. Its own assignment back to this property then finds the value
                // equal, and the call chain stops there.
                if (Set(ref selectedProtocolType, value))
                {
                    SetPrinterProtocol(value);
                }
            }
        }

        /// ************************************************************
        /// <summary>
        /// HP PCL 3 printer protocol type
        /// </summary>
        /// ************************************************************
        public bool IsHpPcl3
        {
            // Recomputed by RefreshPrinterProtocol; at most one of the four protocol flags is true
            // at a time.
            get => isHpPcl3;
            set => Set(ref isHpPcl3, value);
        }

        /// ************************************************************
        /// <summary>
        /// HP PCL 5E printer protocol type
        /// </summary>
        /// ************************************************************
        public bool IsHpPcl5E
        {
            get => isHpPcl5E;
            set => Set(ref isHpPcl5E, value);
        }

        /// ************************************************************
        /// <summary>
        /// HP PCL 3 Gui printer protocol type
        /// </summary>
        /// ************************************************************
        public bool IsHpPcl3Gui
        {
            get => isHpPcl3Gui;
            set => Set(ref isHpPcl3Gui, value);
        }

        /// ************************************************************
        /// <summary>
        /// PDF printer protocol type
        /// </summary>
        /// ************************************************************
        public bool IsPDF
        {
            get => isPDF;
            set => Set(ref isPDF, value);
        }

        /// <summary>
        /// Unlike the other flags, this one writes straight to ActiveConfig, so a binding to it
        /// changes the stored color setting. UseGrayScale is kept opposite only when the change
        /// goes through SetPrinterColor.
        /// </summary>
        public bool UseColor
        {
            get => useColor;
            set
            {
                Set(ref useColor, value);
                ActiveConfig.DeviceSettings.Print.PrinterSettings.UseColor = value;
            }
        }

        /// <summary>
        /// This class never writes it to the configuration; it exists for the view and is derived
        /// from UseColor in SetPrinterColor.
        /// </summary>
        public bool UseGrayScale
        {
            get => useGrayScale;
            set => Set(ref useGrayScale, value);
        }

        /// <summary>
        /// Recomputed by RefreshPaperSize from pageSize; writing it only notifies the view.
        /// </summary>
        public bool IsLetter
        {
            get => isLetter;
            set => Set(ref isLetter, value);
        }

        public bool IsA4
        {
            get => isA4;
            set => Set(ref isA4, value);
        }

        /// ************************************************************
        /// <summary>
        /// Gets or sets the selected list box item
        /// </summary>
        /// ************************************************************
        public ListBoxItem SelectedListBoxItem
        {
            get => selectedListBoxItem;
            set
            {
                // A null selection is ignored, leaving the previous item and every setting
                // unchanged.
                if (value is null)
                {
                    return;
                }

                // The item is stored before dispatch, so the getter returns it even when its name
                // changes no setting.
                selectedListBoxItem = value;
                // Dispatch goes by the ListBoxItem's Name as given in the view; a name not listed
                // here falls to default and does nothing.
                switch (selectedListBoxItem.Name)
                {
                    // These three names are recognised but change no setting in this class.
                    case "Standard":
                    case "Full":
                    case "StandardHigh":
                        break;
                    // Example: choosing the item named LeftRight stores LeftRight in
                    // graphOrientation and in ActiveConfig. RefreshGraphOrientation then makes
                    // IsLeftRight true and IsRightLeft and IsCombined false.
                    case "LeftRight":
                        SetGraphOrientation(GraphOrientationType.LeftRight);
                        break;
                    case "RightLeft":
                        SetGraphOrientation(GraphOrientationType.RightLeft);
                        break;
                    case "Combined":
                        SetGraphOrientation(GraphOrientationType.Combined);
                        break;
                    case "Table":
                        SetSpeechPrintMode(SpeechPrintType.Table);
                        break;
                    case "Graph":
                        SetSpeechPrintMode(SpeechPrintType.Graph);
                        break;
                    case "GraphTable":
                        SetSpeechPrintMode(SpeechPrintType.GraphTable);
                        break;
                    case "AddInfo":
                        AddFacilityInfoToReport(true);
                        break;
                    case "RemoveInfo":
                        AddFacilityInfoToReport(false);
                        break;
                    // Color and GrayScale both go through SetPrinterColor, so choosing GrayScale
                    // gives UseColor false and UseGrayScale true.
                    case "Color":
                        SetPrinterColor(true);
                        break;
                    case "GrayScale":
                        SetPrinterColor(false);
                        break;
                    case "Letter":
                        SetPrinterSize(PaperSizeType.Letter);
                        break;
                    case "A4":
                        SetPrinterSize(PaperSizeType.A4);
                        break;
                    default:
                        break;
                }
            }
        }

        #endregion //Properties

        #region --- Methods ---

        /// ************************************************************
        /// <summary>
        /// Set the graph orientation configuration and refresh
        /// the visual representation
        /// </summary>
        /// ************************************************************
        private void SetGraphOrientation(GraphOrientationType go)
        {
            log.Info("SetGraphOrientation method");
            // The false argument turns off messenger broadcast. The following steps run whether or
            // not the value changed, so ActiveConfig and the flags are rewritten on every call.
            Set(ref graphOrientation, go, false);
            ActiveConfig.DeviceSettings.Print.GraphOrientation = go;
            RefreshGraphOrientation();
        }

        /// ************************************************************
        /// <summary>
        /// Set the speech print mode configuration and refresh the
        /// visual representation
        /// </summary>
        /// ************************************************************
        private void SetSpeechPrintMode(SpeechPrintType sp)
        {
            log.Info("SetSpeechPrintMode method");
            // Assigning through the property notifies the view and writes ActiveConfig.
            // RefreshSpeechPrint reads the property, so this assignment has to come before it.
            SpeechPrintMode = sp;
            ActiveConfig.DeviceSettings.Print.SpeechPrintMode = sp;
            RefreshSpeechPrint();
        }

        /// ************************************************************
        /// <summary>
        /// Sets information added to the reports
        /// </summary>
        /// ************************************************************
        private void AddFacilityInfoToReport(bool b)
        {
            log.Info("AddFacilityInfoToReport method");
            // isAddFacilityInfoToReport is the only store of this choice in the view model;
            // RefreshFacilityInfo derives both IsAddInfo and IsRemoveInfo from it.
            Set(ref isAddFacilityInfoToReport, b, false);
            ActiveConfig.DeviceSettings.Print.PrintLogo.AddFacilityInfoToLogo = b;
            RefreshFacilityInfo();
        }

        private void SetPrinterProtocol(PrinterProtocolType ppt)
        {
            log.Info("SetPrinterProtocol method");
            // Going through the property keeps the view's selected protocol in step when
            // Initialize calls this. When the value changes, the setter calls this method again
            // before this call continues. With the field at Pdf and ppt HpPcl5E, the inner call
            // writes HpPcl5E and refreshes, then this call writes and refreshes once more with the
            // same value.
            SelectedProtocolType = ppt;
            ActiveConfig.DeviceSettings.Print.PrinterSettings.Protocol = ppt;
            RefreshPrinterProtocol();
        }

        /// ************************************************************
        /// <summary>
        /// Sets the printer color
        /// </summary>
        /// ************************************************************
        private void SetPrinterColor(bool b)
        {
            log.Info("SetPrinterColor method");
            UseColor = b;
            ActiveConfig.DeviceSettings.Print.PrinterSettings.UseColor = UseColor;
            // Derived from the stored UseColor, so the two end opposite here: b true gives
            // UseColor true and UseGrayScale false.
            UseGrayScale = !UseColor;
        }

        /// ************************************************************
        /// <summary>
        /// Sets the printer paper size
        /// </summary>
        /// ************************************************************
        private void SetPrinterSize(PaperSizeType ps)
        {
            log.Info("SetPrinterSize method");
            // Same pattern as SetGraphOrientation: messenger broadcast is off, and the write and
            // refresh run even when the size is unchanged.
            Set(ref pageSize, ps, false);
            ActiveConfig.DeviceSettings.Print.PrinterSettings.PageSize = ps;
            RefreshPaperSize();
        }

        /// ************************************************************
        /// <summary>
        /// Called when the ReloadConfigMessage event occurs
        /// </summary>
        /// ************************************************************
        private void ReloadConfig(ReloadConfigMessage obj)
        {
            // Overwrites the print settings in ActiveConfig with those of Config and refreshes
            // every flag, dropping any print choices made since the last load.
            Initialize();
        }

        /// ************************************************************
        /// <summary>
        /// Initialize method for this instance
        /// </summary>
        /// ************************************************************
        private void Initialize()
        {
            log.Info("Initialize method");
            // Values come from Config, but each setting method writes ActiveConfig. Afterwards the
            // protocol, page size, color, graph orientation, speech print mode and facility info
            // in ActiveConfig match Config.
            SetPrinterProtocol(Config.DeviceSettings.Print.PrinterSettings.Protocol);
            SetPrinterSize(Config.DeviceSettings.Print.PrinterSettings.PageSize);
            SetPrinterColor(Config.DeviceSettings.Print.PrinterSettings.UseColor);
            SetGraphOrientation(Config.DeviceSettings.Print.GraphOrientation);
            SetSpeechPrintMode(Config.DeviceSettings.Print.SpeechPrintMode);
            AddFacilityInfoToReport(Config.DeviceSettings.Print.PrintLogo.AddFacilityInfoToLogo);
        }

        /// ************************************************************
        /// <summary>
        /// Refreshes the visual representation of the graph
        /// orientation configuration
        /// </summary>
        /// ************************************************************
        private void RefreshGraphOrientation()
        {
            log.Info("RefreshGraphOrientation method");
            // Exactly one flag is true when graphOrientation is one of the three listed values;
            // any other value leaves all three false.
            IsLeftRight = graphOrientation == GraphOrientationType.LeftRight;
            IsRightLeft = graphOrientation == GraphOrientationType.RightLeft;
            IsCombined = graphOrientation == GraphOrientationType.Combined;
        }

        /// ************************************************************
        /// <summary>
        /// Refreshes the visual representation of the speech print
        /// mode configuration
        /// </summary>
        /// ************************************************************
        private void RefreshSpeechPrint()
        {
            log.Info("RefreshSpeechPrint method");
            // Reads the SpeechPrintMode property, which must already hold the new mode; a mode
            // other than these three leaves all three flags false.
            IsTable = SpeechPrintMode == SpeechPrintType.Table;
            IsGraph = SpeechPrintMode == SpeechPrintType.Graph;
            IsGraphTable = SpeechPrintMode == SpeechPrintType.GraphTable;
        }

        private void RefreshPrinterProtocol()
        {
            log.Info("RefreshPrinterProtocol method");
            // The four flags match the four entries in PrintProtocols; a protocol outside that
            // list leaves all four false.
            IsHpPcl3 = SelectedProtocolType == PrinterProtocolType.HpPcl3;
            IsHpPcl5E = SelectedProtocolType == PrinterProtocolType.HpPcl5E;
            IsHpPcl3Gui = SelectedProtocolType == PrinterProtocolType.HpPcl3Gui;
            IsPDF = SelectedProtocolType == PrinterProtocolType.Pdf;
        }

        private void RefreshPaperSize()
        {
            log.Info("RefreshPaperSize method");
            // A page size other than Letter or A4 leaves both flags false.
            IsLetter = pageSize == PaperSizeType.Letter;
            IsA4 = pageSize == PaperSizeType.A4;
        }

        private void RefreshFacilityInfo()
        {
            log.Info("RefreshFacilityInfo method");
            // The two flags are always opposite, matching the AddInfo and RemoveInfo items handled
            // in SelectedListBoxItem.
            IsRemoveInfo = !isAddFacilityInfoToReport;
            IsAddInfo = isAddFacilityInfoToReport;
        }
        #endregion //Methods

        #region --- Member Variables ---

        /// <summary>
        /// The last non-null item chosen in the view; it is kept only so the getter can return it.
        /// </summary>
        private ListBoxItem selectedListBoxItem;

        private bool isLeftRight;
        private bool isRightLeft;
        private bool isCombined;
        private bool isTable;
        private bool isGraph;
        private bool isGraphTable;
        private bool isAddInfo;
        private bool isRemoveInfo;
        private bool isHpPcl3;
        private bool isHpPcl5E;
        private bool isHpPcl3Gui;
        private bool isPDF;
        private bool useGrayScale;
        private bool isLetter;
        private bool isA4;

        /// <summary>
        /// Backing values of the settings themselves. graphOrientation, isAddFacilityInfoToReport
        /// and pageSize have no public property and reach the view only through the flags the
        /// Refresh methods derive.
        /// </summary>
        private GraphOrientationType graphOrientation;
        private SpeechPrintType speechPrintMode;
        private bool isAddFacilityInfoToReport;
        private PrinterProtocolType selectedProtocolType;
        private bool useColor;
        private PaperSizeType pageSize;
        /// <summary>
        /// Static, so every instance shares one logger.
        /// </summary>
        private static readonly NLog.Logger log = GsiLogger.Instance.GetLogger(typeof(InstrumentPrintingViewModel));

        #endregion //Member Variables
    }
}
