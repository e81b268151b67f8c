/*
 * Holds the test protocol part of the configuration as a tree of NotifyBase objects, which
 * XmlSerializer writes and reads by property name. Each setter goes through Set, which compares
 * with the default equality. These classes do not override Equals, so assigning a different object
 * always raises PropertyChanged. A change inside a nested object is raised only on that object,
 * not on its parent.
 */
using System.Collections.Generic;

namespace ShelbyConfigData
{
    /// <summary>
    /// Test protocol settings: SIN, speech, tone and common settings.
    /// </summary>
    public class AudTestProtocolType : NotifyBase
    {
        /// <summary>
        /// Field initializers give every nested object a value, so a new instance, or one read from
        /// XML that lacks an element, still has all four.
        /// </summary>
        private SinSettingsType sinSettings = new SinSettingsType();
        private SpeechSettingsType speechSettings = new SpeechSettingsType();
        private ToneSettingsType toneSettings = new ToneSettingsType();
        private CommonSettingsType commonSettings = new CommonSettingsType();

        /// <summary>
        /// The property names are the XML element names, so renaming one stops existing files from
        /// reading that element.
        /// </summary>
        public SinSettingsType SINSettings { get => sinSettings; set => Set(ref sinSettings, value); }
        public SpeechSettingsType SpeechSettings { get => speechSettings; set => Set(ref speechSettings, value); }
        public ToneSettingsType ToneSettings { get => toneSettings; set => Set(ref toneSettings, value); }
        public CommonSettingsType CommonSettings { get => commonSettings; set => Set(ref commonSettings, value); }
    }

    public class SinSettingsType : NotifyBase
    {
        private bool incorrectButtonDeactivated;

        public bool IncorrectButtonDeactivated { get => incorrectButtonDeactivated; set => Set(ref incorrectButtonDeactivated, value); }
    }

    /// <summary>
    /// Settings shared by the tone and speech tests. Reliability holds up to 10 words.
    /// </summary>
    public class CommonSettingsType : NotifyBase
    {
        private bool useColoredSF;
        private bool useBoneSymbolConnection;
        private GraphOrientationType graphOrientation;
        private bool channel2EarSwitching;
        /// <summary>
        /// Adding to or removing from this list raises no event, since Set sees only the list
        /// reference being replaced.
        /// </summary>
        private List<string> reliability = new List<string>();
        private StartUpType startUp = new StartUpType();

        public bool UseColoredSF { get => useColoredSF; set => Set(ref useColoredSF, value); }
        public bool UseBoneSymbolConnection { get => useBoneSymbolConnection; set => Set(ref useBoneSymbolConnection, value); }
        public GraphOrientationType GraphOrientation { get => graphOrientation; set => Set(ref graphOrientation, value); }
        public bool Channel2EarSwitching { get => channel2EarSwitching; set => Set(ref channel2EarSwitching, value); }
        public List<string> Reliability { get => reliability; set => Set(ref reliability, value); }
        public StartUpType StartUp { get => startUp; set => Set(ref startUp, value); }
    }

    /// <summary>
    /// Start screen and the channels' start outputs and routings.
    /// </summary>
    public class StartUpType : NotifyBase
    {
        /// <summary>
        /// Enum fields start at their first member and stay there until set: PureTone for the start
        /// screen, StandardHeadphones for the outputs and Left for the routings.
        /// </summary>
        private StartScreenType startScreen;
        private OutputType ch1Output;
        private RoutingType ch1Routing;
        private OutputType ch2Output;
        private RoutingType ch2Routing;

        public StartScreenType StartScreen { get => startScreen; set => Set(ref startScreen, value); }
        public OutputType Ch1Output { get => ch1Output; set => Set(ref ch1Output, value); }
        public RoutingType Ch1Routing { get => ch1Routing; set => Set(ref ch1Routing, value); }
        public OutputType Ch2Output { get => ch2Output; set => Set(ref ch2Output, value); }
        public RoutingType Ch2Routing { get => ch2Routing; set => Set(ref ch2Routing, value); }
    }
}
