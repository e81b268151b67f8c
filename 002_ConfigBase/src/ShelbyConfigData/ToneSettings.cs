/*
 * Holds the pure tone part of the configuration: view and range, default signal, automatic
 * frequencies, per-channel start levels, start frequencies, and the PTA frequency and weight
 * lists. Nested objects are created by field initializers, so a fresh or partly read configuration
 * has them all. Set raises PropertyChanged only when a property is assigned a different value or
 * object. Edits to a list, and edits to DefaultSignalType, which is a plain class, raise nothing.
 */
using System.Collections.Generic;

namespace ShelbyConfigData
{
    /// <summary>
    /// Pure tone test settings. Each PTA weight list runs parallel to its frequency list.
    /// </summary>
    public class ToneSettingsType : NotifyBase
    {
        private ToneViewModeType viewMode;
        private RangeType range;
        private DefaultSignalType defaultSignal = new DefaultSignalType();
        private bool allowMaskedUnmaskedCohabit;
        private AutoFrequencyType autoFrequency = new AutoFrequencyType();
        private int dBStepField;
        private ToneChannelDefaultType ch1Default = new ToneChannelDefaultType();
        private ToneChannelDefaultType ch2Default = new ToneChannelDefaultType();
        private StartFrequencyType startFrequency = new StartFrequencyType();
        /// <summary>
        /// Index i of a weight list belongs to index i of its frequency list, for example
        /// frequencies 500, 1000 and 2000 with weights 1, 1 and 1. These setters accept lists of
        /// any length, so keeping the counts equal rests on whoever assigns them.
        /// </summary>
        private List<int> ptaAcFrequencies = new List<int>();
        private List<double> ptaAcFrequencyWeights = new List<double>();
        private List<int> ptaBcFrequencies = new List<int>();
        private List<double> ptaBcFrequencyWeights = new List<double>();

        public ToneViewModeType ViewMode { get => viewMode; set => Set(ref viewMode, value); }
        /// <summary>
        /// Range starts at Standard and ViewMode at Audiogram, the first members of their enums.
        /// </summary>
        public RangeType Range { get => range; set => Set(ref range, value); }
        public DefaultSignalType DefaultSignal { get => defaultSignal; set => Set(ref defaultSignal, value); }
        public bool AllowMaskedUnmaskedCohabit { get => allowMaskedUnmaskedCohabit; set => Set(ref allowMaskedUnmaskedCohabit, value); }
        public AutoFrequencyType AutoFrequency { get => autoFrequency; set => Set(ref autoFrequency, value); }
        /// <summary>
        /// As in the speech settings, the XML element is named after the property, dBStep.
        /// </summary>
        public int dBStep { get => dBStepField; set => Set(ref dBStepField, value); }
        public ToneChannelDefaultType Ch1Default { get => ch1Default; set => Set(ref ch1Default, value); }
        public ToneChannelDefaultType Ch2Default { get => ch2Default; set => Set(ref ch2Default, value); }
        public StartFrequencyType StartFrequency { get => startFrequency; set => Set(ref startFrequency, value); }
        public List<int> PtaAcFrequencies { get => ptaAcFrequencies; set => Set(ref ptaAcFrequencies, value); }
        public List<double> PtaAcFrequencyWeights { get => ptaAcFrequencyWeights; set => Set(ref ptaAcFrequencyWeights, value); }
        public List<int> PtaBcFrequencies { get => ptaBcFrequencies; set => Set(ref ptaBcFrequencies, value); }
        public List<double> PtaBcFrequencyWeights { get => ptaBcFrequencyWeights; set => Set(ref ptaBcFrequencyWeights, value); }
    }

    /// <summary>
    /// Default tone signal and whether it is pulsed.
    /// </summary>
    public class DefaultSignalType
    {
        /// <summary>
        /// Steady and not pulsed until set.
        /// </summary>
        public ToneSignalType Signal { get; set; }
        public bool IsPulsed { get; set; }
    }

    /// <summary>
    /// Automatic test frequencies, in test order; a frequency may repeat.
    /// </summary>
    public class AutoFrequencyType : NotifyBase
    {
        private bool doAutoFreq;
        /// <summary>
        /// The order is kept as written to XML, so the list's order is the test order when read
        /// back.
        /// </summary>
        private List<int> autoFrequencyList = new List<int>();

        public bool DoAutoFreq { get => doAutoFreq; set => Set(ref doAutoFreq, value); }
        public List<int> AutoFrequencyList { get => autoFrequencyList; set => Set(ref autoFrequencyList, value); }
    }

    /// <summary>
    /// A tone channel's input and its start level for each frequency range.
    /// </summary>
    public class ToneChannelDefaultType : NotifyBase
    {
        /// <summary>
        /// Holds one level per RangeType member, named to match; this class does not choose among
        /// them by Range.
        /// </summary>
        private InputType input;
        private int standardHzLevel;
        private int fullHzLevel;
        private int highHzLevel;

        public InputType Input { get => input; set => Set(ref input, value); }
        public int StandardHzLevel { get => standardHzLevel; set => Set(ref standardHzLevel, value); }
        public int FullHzLevel { get => fullHzLevel; set => Set(ref fullHzLevel, value); }
        public int HighHzLevel { get => highHzLevel; set => Set(ref highHzLevel, value); }
    }

    /// <summary>
    /// Start frequency in Hz for each frequency range.
    /// </summary>
    public class StartFrequencyType : NotifyBase
    {
        /// <summary>
        /// All three are zero until set, and no range of Hz values is checked here.
        /// </summary>
        private int standardHz;
        private int fullHz;
        private int highHz;

        public int StandardHz { get => standardHz; set => Set(ref standardHz, value); }
        public int FullHz { get => fullHz; set => Set(ref fullHz, value); }
        public int HighHz { get => highHz; set => Set(ref highHz, value); }
    }
}
