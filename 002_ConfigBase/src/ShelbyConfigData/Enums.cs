namespace ShelbyConfigData
{
    /// <summary>
    /// Login rule. The spellings used across the program are aliases of three values:
    /// 0 no login, 1 examiner name only, 2 examiner name and password. XML stores the first
    /// name of each group and reads any of them.
    /// </summary>
    public enum LoginPolicyEnum
    {
        None = 0,
        AnyoneWithNoPassword = 0,
        AutomaticAdmin = 0,
        ExaminerRequired = 1,
        Examiner = 1,
        ExaminerProctor = 1,
        LoginIdOnly = 1,
        RequireLoginId = 1,
        ExaminerWithPasswordRequired = 2,
        Users = 2,
        ExaminerProctorPassword = 2,
        LoginIdAndPassword = 2,
        RequireAuthentication = 2
    }

    public enum DateFormatType { DATE_MMDDYYYY, DATE_DDMMYYY, DATE_YYYYMMDD }

    public enum SymbolSetType { Pt, Ra, Ick, De, Ea, Pf }

    public enum HorizontalAlignType { Left, Center, Right }

    public enum OutputType { StandardHeadphones, BoneOscillator, InsertHeadphones, FreeField, ExtendedHeadPhones, BcForehead }

    public enum RoutingType { Left, Right, Both }

    public enum StartScreenType { PureTone, Speech }

    public enum GraphOrientationType { LeftRight, RightLeft, Combined }

    public enum BoneType { Mastoid, Forehead }

    public enum PatientResponseType { ONE, TWO }

    public enum SpeechPrintType { Table, Graph, GraphTable }

    public enum PrinterProtocolType { Pdf, HpPcl3, HpPcl5E, HpPcl3Gui }

    public enum PaperSizeType { Letter, A4 }

    public enum ToneViewModeType { Audiogram, Table }

    public enum RangeType { Standard, Full, High }

    /// <summary>
    /// Default tone signal; Steady is 0, so a fresh configuration holds a valid signal.
    /// </summary>
    public enum ToneSignalType { Steady, Fm, PEDNoise }

    /// <summary>
    /// Channel inputs: the tone page lists Tone to PassthroughIAR, the speech page Aux to Unknown.
    /// </summary>
    public enum InputType
    {
        Tone,
        Monaural,
        TwoTonePulsed,
        Warble,
        Headphone,
        PassthroughIAR,
        Aux,
        SoundFieldLeft,
        Headphones,
        InsertPhones,
        SoundFieldRight,
        Bone,
        Unknown
    }

    public enum SpeechFilterModeType { None, Low, Band }

    public enum SpeechPlayModeType { Continuous, Manual, ContinuousRms, Automatic }

    /// <summary>
    /// Speech test. 0 (Auto) lies outside SRT..QuickSIN: a favourite with the default test takes
    /// its test from the CD name.
    /// </summary>
    public enum SpeechTestType2
    {
        Auto,
        Manual,
        AutoStep,
        Guided,
        AutoGuided,
        EnglishAsl,
        SRT,
        SDT,
        WRS,
        SRS,
        MCL,
        UCL,
        BKBSIN,
        QuickSIN
    }

    public enum SpeechSource { Internal, External, Mic }

    public enum SpeechViewModeType { Graph, Table }
}
