/*
 * Holds the speech test part of the configuration: view and playback options, the two channel
 * defaults, norm curves, external CD names and favourite word lists. Objects derived from
 * NotifyBase report a replaced value through PropertyChanged. XYDataListXYData and
 * SpeechFavoriteTypeFavorite are plain classes, so editing a curve point or a favourite raises
 * nothing. Adding to any of the lists raises nothing either, because Set compares only the list
 * reference.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ShelbyConfigData
{
    /// <summary>
    /// Speech test settings, external CD names and favourite word lists.
    /// </summary>
    public class SpeechSettingsType : NotifyBase
    {
        private SpeechViewModeType viewMode;
        private bool autoAdvanceOnScore;
        private bool autoAdvanceWordList;
        private SpeechSource source;
        private SpeechFilterModeType filterMode;
        private SpeechWaveSettingsType speechWaveSettings = new SpeechWaveSettingsType();
        private SpeechChannelDefaultType ch1Default = new SpeechChannelDefaultType();
        private SpeechChannelDefaultType ch2Default = new SpeechChannelDefaultType();
        private int dBStepField;
        /// <summary>
        /// A fresh instance holds Auto, the first member; the other enum fields likewise start at
        /// Graph, Internal and None.
        /// </summary>
        private SpeechTestType2 testType;
        private NormCurvesType normCurves = new NormCurvesType();
        private List<string> externalCd = new List<string>();
        private List<SpeechFavoriteTypeFavorite> wordListFavorites = new List<SpeechFavoriteTypeFavorite>();

        public SpeechViewModeType ViewMode { get => viewMode; set => Set(ref viewMode, value); }
        public bool AutoAdvanceOnScore { get => autoAdvanceOnScore; set => Set(ref autoAdvanceOnScore, value); }
        public bool AutoAdvanceWordList { get => autoAdvanceWordList; set => Set(ref autoAdvanceWordList, value); }
        public SpeechSource Source { get => source; set => Set(ref source, value); }
        public SpeechFilterModeType FilterMode { get => filterMode; set => Set(ref filterMode, value); }
        public SpeechWaveSettingsType SpeechWaveSettings { get => speechWaveSettings; set => Set(ref speechWaveSettings, value); }
        public SpeechChannelDefaultType Ch1Default { get => ch1Default; set => Set(ref ch1Default, value); }
        public SpeechChannelDefaultType Ch2Default { get => ch2Default; set => Set(ref ch2Default, value); }
        /// <summary>
        /// The property is named dBStep, so that is the XML element name; the field name plays no
        /// part in the XML.
        /// </summary>
        public int dBStep { get => dBStepField; set => Set(ref dBStepField, value); }
        public SpeechTestType2 TestType { get => testType; set => Set(ref testType, value); }
        public NormCurvesType NormCurves { get => normCurves; set => Set(ref normCurves, value); }
        /// <summary>
        /// XmlSerializer writes each entry of a List&lt;string&gt; as a string element inside
        /// ExternalCd.
        /// </summary>
        public List<string> ExternalCd { get => externalCd; set => Set(ref externalCd, value); }

        /// <summary>
        /// Names each list entry's element Favorite rather than using the class name.
        /// </summary>
        [XmlArrayItem("Favorite", IsNullable = false)]
        public List<SpeechFavoriteTypeFavorite> WordListFavorites { get => wordListFavorites; set => Set(ref wordListFavorites, value); }
    }

    /// <summary>
    /// A speech channel's input and start level.
    /// </summary>
    public class SpeechChannelDefaultType : NotifyBase
    {
        /// <summary>
        /// Starts at Tone, the first InputType member, until set.
        /// </summary>
        private InputType input;
        private int level;

        public InputType Input { get => input; set => Set(ref input, value); }
        public int Level { get => level; set => Set(ref level, value); }
    }

    /// <summary>
    /// Recorded speech playback. SpeechWordLimits is the comma-joined limit list and
    /// SpeechWordLimit its first entry; MsWaitForAnswer is in milliseconds.
    /// </summary>
    public class SpeechWaveSettingsType : NotifyBase
    {
        private SpeechPlayModeType mode;
        /// <summary>
        /// The two strings are stored separately and neither setter updates the other, so limits of
        /// "25,50" pair with a limit of "25" only if both are assigned.
        /// </summary>
        private string speechWordLimit = string.Empty;
        private string speechWordLimits = string.Empty;
        /// <summary>
        /// A value of 1500 is one and a half seconds; the field is zero until set.
        /// </summary>
        private int msWaitForAnswer;

        public SpeechPlayModeType Mode { get => mode; set => Set(ref mode, value); }
        public string SpeechWordLimit { get => speechWordLimit; set => Set(ref speechWordLimit, value); }
        public string SpeechWordLimits { get => speechWordLimits; set => Set(ref speechWordLimits, value); }
        public int MsWaitForAnswer { get => msWaitForAnswer; set => Set(ref msWaitForAnswer, value); }
    }

    /// <summary>
    /// Speech norm curves, up to 10 points each.
    /// </summary>
    public class NormCurvesType : NotifyBase
    {
        private bool displayNormCurves;
        /// <summary>
        /// Each curve starts as an empty list, so a configuration with no curves still writes empty
        /// curve elements.
        /// </summary>
        private List<XYDataListXYData> phoneMultiCurve = new List<XYDataListXYData>();
        private List<XYDataListXYData> phoneSingleCurve = new List<XYDataListXYData>();
        private List<XYDataListXYData> ffMultiCurve = new List<XYDataListXYData>();
        private List<XYDataListXYData> ffSingleCurve = new List<XYDataListXYData>();

        public bool DisplayNormCurves { get => displayNormCurves; set => Set(ref displayNormCurves, value); }

        /// <summary>
        /// Changes the item element from the class name to XYData, so files hold XYData entries;
        /// removing this attribute would change the file format.
        /// </summary>
        [XmlArrayItem("XYData", IsNullable = false)]
        public List<XYDataListXYData> PhoneMultiCurve { get => phoneMultiCurve; set => Set(ref phoneMultiCurve, value); }

        [XmlArrayItem("XYData", IsNullable = false)]
        public List<XYDataListXYData> PhoneSingleCurve { get => phoneSingleCurve; set => Set(ref phoneSingleCurve, value); }

        [XmlArrayItem("XYData", IsNullable = false)]
        public List<XYDataListXYData> FFMultiCurve { get => ffMultiCurve; set => Set(ref ffMultiCurve, value); }

        [XmlArrayItem("XYData", IsNullable = false)]
        public List<XYDataListXYData> FFSingleCurve { get => ffSingleCurve; set => Set(ref ffSingleCurve, value); }
    }

    /// <summary>
    /// One norm curve point.
    /// </summary>
    public class XYDataListXYData
    {
        /// <summary>
        /// These are plain properties without NotifyBase, so a changed coordinate raises no event.
        /// </summary>
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// A favourite word list: CD, track and test.
    /// </summary>
    public class SpeechFavoriteTypeFavorite
    {
        public string CD { get; set; } = string.Empty;
        public string WordList { get; set; } = string.Empty;
        /// <summary>
        /// Starts at Auto, the first member, and a favourite read from XML without a Test element
        /// keeps that value.
        /// </summary>
        public SpeechTestType2 Test { get; set; }
    }
}
