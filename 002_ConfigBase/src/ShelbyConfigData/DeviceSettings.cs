/*
 * Holds the instrument, free field and printing settings of the configuration. DeviceSettingsType
 * owns one FreeFieldType and one PrintType, and PrintType owns the printer and logo settings. Each
 * is created by a field initializer, so the tree is complete before any XML is read. Every setter
 * passes through NotifyBase.Set, so watchers learn of a replaced value on the object that owns it,
 * and a nested object's own changes are raised on that nested object.
 */
namespace ShelbyConfigData
{
    /// <summary>
    /// Instrument settings: date and time, patient response, symbols, bone default, free field
    /// and printing.
    /// </summary>
    public class DeviceSettingsType : NotifyBase
    {
        /// <summary>
        /// Until a value is stored, the enum fields hold their first member, for example
        /// DATE_MMDDYYYY, ONE, Pt and Mastoid. XmlSerializer writes enum values by member name, so
        /// renaming a member breaks reading older files.
        /// </summary>
        private DateFormatType dateFormat;
        private bool is24HourTime;
        private bool assistantMonitorIsToggle;
        private PatientResponseType numberOfPatientResponse;
        private SymbolSetType symbolSet;
        private BoneType boneDefault;
        private FreeFieldType freeField = new FreeFieldType();
        /// <summary>
        /// Replacing Print swaps the whole subtree, and watchers of the old PrinterSettings or
        /// PrintLogo are then left holding objects that are no longer in the configuration.
        /// </summary>
        private PrintType print = new PrintType();

        public DateFormatType DateFormat { get => dateFormat; set => Set(ref dateFormat, value); }
        public bool Is24HourTime { get => is24HourTime; set => Set(ref is24HourTime, value); }
        public bool AssistantMonitorIsToggle { get => assistantMonitorIsToggle; set => Set(ref assistantMonitorIsToggle, value); }
        public PatientResponseType NumberOfPatientResponse { get => numberOfPatientResponse; set => Set(ref numberOfPatientResponse, value); }
        public SymbolSetType SymbolSet { get => symbolSet; set => Set(ref symbolSet, value); }
        public BoneType BoneDefault { get => boneDefault; set => Set(ref boneDefault, value); }
        public FreeFieldType FreeField { get => freeField; set => Set(ref freeField, value); }
        public PrintType Print { get => print; set => Set(ref print, value); }
    }

    /// <summary>
    /// Free field speaker names and the routing default, a bit mask: 0x01-0x08 column 1,
    /// 0x10-0x80 column 2.
    /// </summary>
    public class FreeFieldType : NotifyBase
    {
        /// <summary>
        /// Strings start empty rather than null. XmlSerializer leaves a null string out of the XML,
        /// so the empty start keeps each element written.
        /// </summary>
        private string ff1Description = string.Empty;
        private string ff2Description = string.Empty;
        private string ff3Description = string.Empty;
        private string ff4Description = string.Empty;
        /// <summary>
        /// Stored as written: this class neither checks nor splits the bits, so any int is kept.
        /// </summary>
        private int freeFieldRoutingDefault;

        public string FF1Description { get => ff1Description; set => Set(ref ff1Description, value); }
        public string FF2Description { get => ff2Description; set => Set(ref ff2Description, value); }
        public string FF3Description { get => ff3Description; set => Set(ref ff3Description, value); }
        public string FF4Description { get => ff4Description; set => Set(ref ff4Description, value); }
        public int FreeFieldRoutingDefault { get => freeFieldRoutingDefault; set => Set(ref freeFieldRoutingDefault, value); }
    }

    /// <summary>
    /// Report printing settings.
    /// </summary>
    public class PrintType : NotifyBase
    {
        /// <summary>
        /// This is separate from CommonSettingsType.GraphOrientation in the test protocol; the two
        /// are stored and raised independently.
        /// </summary>
        private GraphOrientationType graphOrientation;
        private SpeechPrintType speechPrintMode;
        private PrinterSettingsType printerSettings = new PrinterSettingsType();
        private PrintLogoType printLogo = new PrintLogoType();

        public GraphOrientationType GraphOrientation { get => graphOrientation; set => Set(ref graphOrientation, value); }
        public SpeechPrintType SpeechPrintMode { get => speechPrintMode; set => Set(ref speechPrintMode, value); }
        public PrinterSettingsType PrinterSettings { get => printerSettings; set => Set(ref printerSettings, value); }
        public PrintLogoType PrintLogo { get => printLogo; set => Set(ref printLogo, value); }
    }

    /// <summary>
    /// Defaults to Pdf, Letter and no colour until set.
    /// </summary>
    public class PrinterSettingsType : NotifyBase
    {
        private PrinterProtocolType protocol;
        private PaperSizeType pageSize;
        private bool useColor;

        public PrinterProtocolType Protocol { get => protocol; set => Set(ref protocol, value); }
        public PaperSizeType PageSize { get => pageSize; set => Set(ref pageSize, value); }
        public bool UseColor { get => useColor; set => Set(ref useColor, value); }
    }

    /// <summary>
    /// Report logo layout, font and image path.
    /// </summary>
    public class PrintLogoType : NotifyBase
    {
        /// <summary>
        /// Both alignments start at Left, the first HorizontalAlignType member.
        /// </summary>
        private HorizontalAlignType logoAlignmentHorizontal;
        private HorizontalAlignType textAlignmentHorizontal;
        private bool addFacilityInfoToLogo;
        private string fontName = string.Empty;
        /// <summary>
        /// Zero until set, and no range is applied here.
        /// </summary>
        private int fontSize;
        private string reportLogoPath = string.Empty;

        public HorizontalAlignType LogoAlignmentHorizontal { get => logoAlignmentHorizontal; set => Set(ref logoAlignmentHorizontal, value); }
        public HorizontalAlignType TextAlignmentHorizontal { get => textAlignmentHorizontal; set => Set(ref textAlignmentHorizontal, value); }
        public bool AddFacilityInfoToLogo { get => addFacilityInfoToLogo; set => Set(ref addFacilityInfoToLogo, value); }
        public string FontName { get => fontName; set => Set(ref fontName, value); }
        public int FontSize { get => fontSize; set => Set(ref fontSize, value); }
        public string ReportLogoPath { get => reportLogoPath; set => Set(ref reportLogoPath, value); }
    }
}
