/*
 * Keeps the general audiometry settings screen and the active configuration in step. It covers the
 * start screen, graph orientation, ear switching, bone transducer placement (mastoid or forehead),
 * the UseColoredSF and UseBoneSymbolConnection flags, the startup transducer, routing and level of
 * two channels, a reliability word list, and the PTA frequencies and their weights. Initialize
 * reads every value from AppSupport's active configuration, both at construction and whenever a
 * ReloadConfigMessage arrives. The property setters write changes straight back to that
 * configuration, in most cases only when the backing field actually changed. Radio-style choices
 * arrive as a selected ListBoxItem and are dispatched by its Name. PTA frequencies are toggled
 * through CheckCommand and UnCheckCommand, which keep the configuration's frequency and weight
 * lists parallel and sorted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using AudioStarProConfigApp.Events.EventClasses;
using AudioStarProConfigApp.Helpers;
using ConfigBase.Logging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GsiConfigurationResources;
using GsiConfigurationResources.Properties;
using NLog;
using ShelbyConfigData;

namespace AudioStarProConfigApp.ViewModel
{
    public class AudiometryGeneralViewModel : ViewModelBase
    {
        private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(AudiometryGeneralViewModel));
        /// <summary>
        /// Static, like several other backing fields here, so the value is shared by all instances
        /// of this view model rather than held per instance.
        /// </summary>
        private static bool useColoredSf = true;
        /// <summary>
        /// Static fields initialize in textual order and earSwitchingAllowed is declared further
        /// down, so it is still false here and this starts as true; SetRoutingBehavior sets it from
        /// config during Initialize.
        /// </summary>
        private static bool isNoSwitching = !earSwitchingAllowed;
        private ListBoxItem selectedListBoxItem;
        /// <summary>
        /// Offered as the channel level list for any transducer that is not a bone transducer.
        /// </summary>
        private readonly ObservableCollection<int> fullChannelLevels;
        /// <summary>
        /// Shorter list offered when a channel's transducer is BoneOscillator or BcForehead.
        /// </summary>
        private readonly ObservableCollection<int> boneChannelLevels;
        /// <summary>
        /// Level a channel is reset to whenever a bone transducer is chosen for it.
        /// </summary>
        private readonly int boneDefaultLevel;
        /// <summary>
        /// Compared against the new value in SetStartupScreen, so config is written only on a real
        /// change.
        /// </summary>
        private StartScreenType startScreen;
        private static bool isPureTone;
        private static bool isSpeech;
        private static bool useBoneSymbolConnection;
        private GraphOrientationType graphOrientation;
        private static bool isLeftRight;
        private static bool isRightLeft;
        private static bool isCombined;
        private OutputType selectedChannel1Transducer;
        private RoutingType selectedChannel1Routing;
        private ObservableCollection<int> channel1Levels;
        private int selectedChannel1Level;
        private OutputType selectedChannel2Transducer;
        private RoutingType selectedChannel2Routing;
        private ObservableCollection<int> channel2Levels;
        private int selectedChannel2Level;
        private ObservableCollection<string> reliability;
        private TextBox reliabilityTextBox;
        private bool isReliabilityTexBoxEnabled;
        private int selectedReliabilityListIndex;
        private bool isDeleteSelectedReliabilityListButtonEnabled;
        private bool isReplaceSelectedReliabilityListButtonEnabled;
        private bool isEnterReliabilityButtonEnabled;
        /// <summary>
        /// Placement loaded by SetBoneType; the channel transducer setters read it to decide
        /// whether config gets BoneOscillator or BcForehead.
        /// </summary>
        private BoneType boneDefault;
        private static bool isBc;
        private static bool isBcForeHead;
        /// <summary>
        /// Backing value used by SetRoutingBehavior; isearSwitchingAllowed below is only the bound
        /// copy of it.
        /// </summary>
        private static bool earSwitchingAllowed;
        private static bool isearSwitchingAllowed;

        /// <summary>
        /// BcForehead is not offered here; the transducer setters fold it into BoneOscillator so a
        /// forehead selection still matches one of these items.
        /// </summary>
        public ObservableCollection<OutputType> Channel1Transducers { get; } = new ObservableCollection<OutputType>
        {
            OutputType.StandardHeadphones,
            OutputType.BoneOscillator,
            OutputType.InsertHeadphones,
            OutputType.FreeField,
            OutputType.ExtendedHeadPhones
        };

        public ObservableCollection<RoutingType> Channel1Routing { get; } = new ObservableCollection<RoutingType>
        {
            RoutingType.Left,
            RoutingType.Right,
            RoutingType.Both
        };

        public ObservableCollection<OutputType> Channel2Transducers { get; } = new ObservableCollection<OutputType>
        {
            OutputType.StandardHeadphones,
            OutputType.BoneOscillator,
            OutputType.InsertHeadphones,
            OutputType.FreeField,
            OutputType.ExtendedHeadPhones
        };

        public ObservableCollection<RoutingType> Channel2Routing { get; } = new ObservableCollection<RoutingType>
        {
            RoutingType.Left,
            RoutingType.Right,
            RoutingType.Both
        };

        /// <summary>
        /// Commands are created first, then the reload subscription, the level lists and the AC/BC
        /// item tables. Initialize comes only after these, because it needs the level lists for the
        /// channel properties and the item tables for InitializePtaFrequencies. During this first
        /// Initialize the reliability text box is still null, so the ReliabilityTextBox setter
        /// fills it once it is assigned.
        /// </summary>
        public AudiometryGeneralViewModel()
        {
            log.Info("AudiometryGeneralViewModel constructor");

            DeleteSelectedReliabilityListCommand = new RelayCommand<TextBox>(OnDeleteSelectedReliabilityCommand);
            NewReliabilityListCommand = new RelayCommand<TextBox>(OnNewReliabilityCommand);
            EnterReliabilityListCommand = new RelayCommand<TextBox>(OnEnterReliabilityCommand);
            ReliabilityTextBoxSelectionChangedCommand = new RelayCommand<RoutedEventArgs>(OnReliabilityTextBoxSelectionChangedCommand);
            MoveReliabilityUpCommand = new RelayCommand(OnMoveReliabilityUpCommand);
            MoveReliabilityDownCommand = new RelayCommand(OnMoveReliabilityDownCommand);
            CheckCommand = new RelayCommand<RoutedEventArgs>(OnChecked);
            UnCheckCommand = new RelayCommand<RoutedEventArgs>(OnUnChecked);
            TextboxTextPasted = new RelayCommand<object>(OnTextboxTextPasted, OnCanTextboxTextPasted);
            PreviewTextInputCommand = new RelayCommand<TextCompositionEventArgs>(OnPreviewTextInput);
            LostFocusCommand = new RelayCommand<RoutedEventArgs>(OnLostFocus);

            // Each reload message re-runs Initialize, re-reading every setting from whichever
            // configuration is active at that moment.
            Messenger.Default.Register<ReloadConfigMessage>(this, ReloadConfig);

            // Both lists step by 5 starting at -10; the full list ends at 40 and the bone list at
            // 15.
            fullChannelLevels = new ObservableCollection<int> { -10, -5, 0, 5, 10, 15, 20, 25, 30, 35, 40 };
            boneChannelLevels = new ObservableCollection<int> { -10, -5, 0, 5, 10, 15 };
            // Formatted with the invariant culture so the text is 1.00 with a dot in any locale,
            // matching how weights are parsed back with the invariant culture elsewhere.
            var weightingFactor = (1.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            // One item per AC frequency; Name is matched against weight text box names and
            // Frequency against config. These starting weights do not last:
            // InitializePtaFrequencies, run from Initialize, clears every item and refills only
            // the frequencies listed in config.
            AcItems = new ObservableCollection<PtaItem>
            {
                new PtaItem { Frequency = 125, Name = "AC125" }, 
                new PtaItem { Frequency = 250, Name = "AC250" },
                new PtaItem { Frequency = 500, Name = "AC500", WeightingFactor = weightingFactor },
                new PtaItem { Frequency = 750, Name = "AC750" },
                new PtaItem { Frequency = 1000, Name = "AC1000", WeightingFactor = weightingFactor },
                new PtaItem { Frequency = 1500, Name = "AC1500" },
                new PtaItem { Frequency = 2000, Name = "AC2000", WeightingFactor = weightingFactor },
                new PtaItem { Frequency = 3000, Name = "AC3000" },
                new PtaItem { Frequency = 4000, Name = "AC4000" },
                new PtaItem { Frequency = 6000, Name = "AC6000" },
                new PtaItem { Frequency = 8000, Name = "AC8000" },
                new PtaItem { Frequency = 12000, Name = "AC12000" }
            };

            // Same layout for BC, without 125 and 12000. OnLostFocus, OnChecked and OnUnChecked
            // treat any text box name not starting with "A" as BC.
            BcItems = new ObservableCollection<PtaItem>
            {
                new PtaItem { Frequency = 250, Name = "BC250" },
                new PtaItem { Frequency = 500, Name = "BC500", WeightingFactor = weightingFactor },
                new PtaItem { Frequency = 750, Name = "BC750" },
                new PtaItem { Frequency = 1000, Name = "BC1000", WeightingFactor = weightingFactor },
                new PtaItem { Frequency = 1500, Name = "BC1500" },
                new PtaItem { Frequency = 2000, Name = "BC2000", WeightingFactor = weightingFactor },
                new PtaItem { Frequency = 3000, Name = "BC3000" },
                new PtaItem { Frequency = 4000, Name = "BC4000" },
                new PtaItem { Frequency = 6000, Name = "BC6000" },
                new PtaItem { Frequency = 8000, Name = "BC8000" }
            };

            Initialize();

            // Design-time override applied after Initialize, which otherwise sets IsAsp from
            // AppSupport.
            if (IsInDesignModeStatic)
            {
                IsAsp = true;
            }
        }

        /// <summary>
        /// Looked up on every access, so after a reload all reads and writes go to the
        /// configuration active at that moment.
        /// </summary>
        private static GsiAudConfiguration ActiveConfig => AppSupport.Instance.ActiveConfig;

        /// <summary>
        /// Private setter with no change notification; assigned at the end of Initialize and forced
        /// true in the designer.
        /// </summary>
        public bool IsAsp { get; private set; }

        public bool IsPureTone
        {
            get => isPureTone;
            set => Set(ref isPureTone, value);
        }

        public bool IsSpeech
        {
            get => isSpeech;
            set => Set(ref isSpeech, value);
        }

        /// <summary>
        /// Config is written only when the value changes; when Initialize assigns the config value,
        /// any write just stores that same value back.
        /// </summary>
        public bool UseColoredSf
        {
            get => useColoredSf;

            set
            {
                if (Set(ref useColoredSf, value))
                {
                    ActiveConfig.AudTestProtocol.CommonSettings.UseColoredSF = value;
                }
            }
        }

        public bool UseBoneSymbolConnection
        {
            get => useBoneSymbolConnection;

            set
            {
                if (Set(ref useBoneSymbolConnection, value))
                {
                    ActiveConfig.AudTestProtocol.CommonSettings.UseBoneSymbolConnection = value;
                }
            }
        }

        public bool IsLeftRight
        {
            get => isLeftRight;
            set => Set(ref isLeftRight, value);
        }

        public bool IsRightLeft
        {
            get => isRightLeft;
            set => Set(ref isRightLeft, value);
        }

        public bool IsCombined
        {
            get => isCombined;
            set => Set(ref isCombined, value);
        }

        /// <summary>
        /// A bone choice swaps the level list to the bone list and resets the level to
        /// boneDefaultLevel, which also writes that level to config. Example with Forehead
        /// placement: setting BoneOscillator gives newValue BcForehead, config receives BcForehead,
        /// and the field keeps BoneOscillator. Any other transducer restores the full level list
        /// but keeps the current level.
        /// </summary>
        public OutputType SelectedChannel1Transducer
        {
            get => selectedChannel1Transducer;

            set
            {
                var newValue = value;

                if (newValue == OutputType.BoneOscillator || newValue == OutputType.BcForehead)
                {
                    Channel1Levels = boneChannelLevels;
                    SelectedChannel1Level = boneDefaultLevel;

                    if (boneDefault == BoneType.Forehead)
                    {
                        newValue = OutputType.BcForehead;
                    }
                }
                else
                {
                    Channel1Levels = fullChannelLevels;
                }

                // Config gets the value after the forehead substitution, before the fold below.
                var configValue = newValue;

                if (newValue == OutputType.BcForehead)
                {
                    newValue = OutputType.BoneOscillator;
                }

                if (Set(ref selectedChannel1Transducer, newValue))
                {
                    // The unfolded value is stored, so a BcForehead loaded from config is written
                    // back unchanged. This happens only when the field actually changed.
                    ActiveConfig.AudTestProtocol.CommonSettings.StartUp.Ch1Output = configValue;
                }
            }
        }

        public RoutingType SelectedChannel1Routing
        {
            get => selectedChannel1Routing;

            set
            {
                if (Set(ref selectedChannel1Routing, value))
                {
                    ActiveConfig.AudTestProtocol.CommonSettings.StartUp.Ch1Routing = value;
                }
            }
        }

        public ObservableCollection<int> Channel1Levels
        {
            get => channel1Levels;
            set => Set(ref channel1Levels, value);
        }

        /// <summary>
        /// One channel level drives four config values: the standard, full and high tone levels and
        /// the speech default level of channel 1.
        /// </summary>
        public int SelectedChannel1Level
        {
            get => selectedChannel1Level;

            set
            {
                if (Set(ref selectedChannel1Level, value))
                {
                    ActiveConfig.AudTestProtocol.ToneSettings.Ch1Default.StandardHzLevel = value;
                    ActiveConfig.AudTestProtocol.ToneSettings.Ch1Default.FullHzLevel = value;
                    ActiveConfig.AudTestProtocol.ToneSettings.Ch1Default.HighHzLevel = value;
                    ActiveConfig.AudTestProtocol.SpeechSettings.Ch1Default.Level = value;
                }
            }
        }

        /// <summary>
        /// Mirrors SelectedChannel1Transducer for channel 2, including the forehead substitution
        /// for config and the fold back to BoneOscillator for the bound field.
        /// </summary>
        public OutputType SelectedChannel2Transducer
        {
            get => selectedChannel2Transducer;

            set
            {
                var newValue = value;

                if (newValue == OutputType.BoneOscillator || newValue == OutputType.BcForehead)
                {
                    Channel2Levels = boneChannelLevels;
                    SelectedChannel2Level = boneDefaultLevel;

                    if (boneDefault == BoneType.Forehead)
                    {
                        newValue = OutputType.BcForehead;
                    }
                }
                else
                {
                    Channel2Levels = fullChannelLevels;
                }

                // As for channel 1, config receives the value before BcForehead is folded into
                // BoneOscillator.
                var configValue = newValue;

                if (newValue == OutputType.BcForehead)
                {
                    newValue = OutputType.BoneOscillator;
                }

                if (Set(ref selectedChannel2Transducer, newValue))
                {
                    ActiveConfig.AudTestProtocol.CommonSettings.StartUp.Ch2Output = configValue;
                }
            }
        }

        public RoutingType SelectedChannel2Routing
        {
            get => selectedChannel2Routing;

            set
            {
                if (Set(ref selectedChannel2Routing, value))
                {
                    ActiveConfig.AudTestProtocol.CommonSettings.StartUp.Ch2Routing = value;
                }
            }
        }

        public ObservableCollection<int> Channel2Levels
        {
            get => channel2Levels;
            set => Set(ref channel2Levels, value);
        }

        /// <summary>
        /// Same four-way write as SelectedChannel1Level, into the channel 2 defaults.
        /// </summary>
        public int SelectedChannel2Level
        {
            get => selectedChannel2Level;

            set
            {
                if (Set(ref selectedChannel2Level, value))
                {
                    ActiveConfig.AudTestProtocol.ToneSettings.Ch2Default.StandardHzLevel = value;
                    ActiveConfig.AudTestProtocol.ToneSettings.Ch2Default.FullHzLevel = value;
                    ActiveConfig.AudTestProtocol.ToneSettings.Ch2Default.HighHzLevel = value;
                    ActiveConfig.AudTestProtocol.SpeechSettings.Ch2Default.Level = value;
                }
            }
        }

        /// <summary>
        /// Only replacing the whole collection saves here. In-place edits such as Add, Move,
        /// RemoveAt or index assignment do not pass through this setter, so every command that
        /// edits the list calls SaveReliability itself.
        /// </summary>
        public ObservableCollection<string> Reliability
        {
            get => reliability;

            set
            {
                if (Set(ref reliability, value))
                {
                    SaveReliability();
                }
            }
        }

        /// <summary>
        /// When the box is assigned and the list has entries, the first entry is selected and
        /// shown. The text is also set directly because SelectedReliabilityListIndex does nothing
        /// when it is already 0. Reliability must already be loaded, which the constructor's
        /// Initialize ensures.
        /// </summary>
        public TextBox ReliabilityTextBox
        {
            get => reliabilityTextBox;

            set
            {
                if (Set(ref reliabilityTextBox, value) && reliability.Count > 0)
                {
                    SelectedReliabilityListIndex = 0;
                    reliabilityTextBox.Text = reliability[0];
                }
            }
        }

        public bool IsReliabilityTexBoxEnabled
        {
            get => isReliabilityTexBoxEnabled;
            set => Set(ref isReliabilityTexBoxEnabled, value);
        }

        /// <summary>
        /// -1 means no entry is selected: the delete button state turns false and the box is
        /// emptied. Any other value must be a valid index into Reliability, and ReliabilityTextBox
        /// must be assigned. These side effects run only when the index actually changes.
        /// </summary>
        public int SelectedReliabilityListIndex
        {
            get => selectedReliabilityListIndex;

            set
            {
                if (!Set(ref selectedReliabilityListIndex, value))
                {
                    return;
                }

                IsDeleteSelectedReliabilityListButtonEnabled = value != -1;
                ReliabilityTextBox.Text = value == -1 ? string.Empty : Reliability[value];
            }
        }

        public bool IsDeleteSelectedReliabilityListButtonEnabled
        {
            get => isDeleteSelectedReliabilityListButtonEnabled;
            set => Set(ref isDeleteSelectedReliabilityListButtonEnabled, value);
        }

        /// <summary>
        /// Sets both the replace and the enter button state; the second Set names
        /// IsEnterReliabilityButtonEnabled explicitly so that binding is notified too.
        /// </summary>
        public bool IsReplaceSelectedReliabilityEnabled
        {
            get => isReplaceSelectedReliabilityListButtonEnabled;

            set
            {
                Set(ref isReplaceSelectedReliabilityListButtonEnabled, value); 

                Set(ref isEnterReliabilityButtonEnabled, value, nameof(IsEnterReliabilityButtonEnabled));
            }
        }

        public bool IsEnterReliabilityButtonEnabled
        {
            get => isEnterReliabilityButtonEnabled;
            set => Set(ref isEnterReliabilityButtonEnabled, value);
        }

        public BoneType BoneDefault
        {
            get => boneDefault;

            // The device setting is written on every call, even when the value has not changed.
            // Then any channel whose start output in config is a bone transducer is rewritten to
            // match: BoneOscillator for mastoid, BcForehead otherwise. Config is read rather than
            // the channel fields, which still hold the previous configuration during a reload.
            set
            {
                Set(ref boneDefault, value);
                ActiveConfig.DeviceSettings.BoneDefault = value;
                var startUp = ActiveConfig.AudTestProtocol.CommonSettings.StartUp;

                if (value == BoneType.Mastoid)
                {
                    if (startUp.Ch1Output == OutputType.BoneOscillator ||
                        startUp.Ch1Output == OutputType.BcForehead)
                    {
                        ActiveConfig.AudTestProtocol.CommonSettings.StartUp.Ch1Output = OutputType.BoneOscillator;
                    }

                    if (startUp.Ch2Output == OutputType.BoneOscillator ||
                        startUp.Ch2Output == OutputType.BcForehead)
                    {
                        ActiveConfig.AudTestProtocol.CommonSettings.StartUp.Ch2Output = OutputType.BoneOscillator;
                    }
                }
                else
                {
                    if (startUp.Ch1Output == OutputType.BcForehead ||
                        startUp.Ch1Output == OutputType.BoneOscillator)
                    {
                        ActiveConfig.AudTestProtocol.CommonSettings.StartUp.Ch1Output = OutputType.BcForehead;
                    }

                    if (startUp.Ch2Output == OutputType.BcForehead ||
                        startUp.Ch2Output == OutputType.BoneOscillator)
                    {
                        ActiveConfig.AudTestProtocol.CommonSettings.StartUp.Ch2Output = OutputType.BcForehead;
                    }
                }
            }
        }

        /// <summary>
        /// Display flags for the two placements; SetBoneType sets both from boneDefault, so at most
        /// one is true.
        /// </summary>
        public bool IsBc
        {
            get => isBc;
            set => Set(ref isBc, value);
        }

        public bool IsBcForeHead
        {
            get => isBcForeHead;
            set => Set(ref isBcForeHead, value);
        }

        /// <summary>
        /// Bound copy of earSwitchingAllowed, refreshed together with IsNoSwitching by
        /// SetRoutingBehavior.
        /// </summary>
        public bool IsEarSwitchingAllowed
        {
            get => isearSwitchingAllowed;
            set => Set(ref isearSwitchingAllowed, value);
        }

        public bool IsNoSwitching
        {
            get => isNoSwitching;
            set => Set(ref isNoSwitching, value);
        }

        /// <summary>
        /// The code here changes each item's IsChecked and WeightingFactor but never adds or
        /// removes items.
        /// </summary>
        public ObservableCollection<PtaItem> AcItems { get; }

        public ObservableCollection<PtaItem> BcItems { get; }

        /// <summary>
        /// The selected item's Name picks the setting. Example: an item named BCForeHead calls
        /// SetBoneType(Forehead), which also rewrites bone start outputs in config. Null is
        /// ignored; an unknown name is stored but changes nothing else.
        /// </summary>
        public ListBoxItem SelectedListBoxItem
        {
            get => selectedListBoxItem;

            set
            {
                if (value == null)
                {
                    return;
                }

                selectedListBoxItem = value;
                switch (value.Name)
                {
                    case "PureTone":
                        SetStartupScreen(StartScreenType.PureTone);
                        break;

                    case "Speech":
                        SetStartupScreen(StartScreenType.Speech);
                        break;

                    case "LeftRight":
                        SetGraphOrientation(GraphOrientationType.LeftRight);
                        break;

                    case "RightLeft":
                        SetGraphOrientation(GraphOrientationType.RightLeft);
                        break;

                    case "Combined":
                        SetGraphOrientation(GraphOrientationType.Combined);
                        break;

                    case "BC":
                        SetBoneType(BoneType.Mastoid);
                        break;

                    case "BCForeHead":
                        SetBoneType(BoneType.Forehead);
                        break;

                    case "Yes":
                        SetRoutingBehavior(true);
                        break;

                    case "No":
                        SetRoutingBehavior(false);
                        break;
                }
            }
        }

        // Reliability
        public ICommand DeleteSelectedReliabilityListCommand { get; }
        public ICommand NewReliabilityListCommand { get; }
        public ICommand EnterReliabilityListCommand { get; }
        public ICommand ReliabilityTextBoxSelectionChangedCommand { get; set; }

        /// <summary>
        /// Both are replaced with new instances by InitializePtaFrequencies on each Initialize.
        /// </summary>
        public ICommand CheckCommand { get; set; }
        public ICommand UnCheckCommand { get; set; }
        public ICommand MoveReliabilityUpCommand { get; }
        public ICommand MoveReliabilityDownCommand { get; }

        // PTA
        public ICommand TextboxTextPasted { get; set; }
        public ICommand PreviewTextInputCommand { get; set; }

        public ICommand LostFocusCommand { get; set; }

        private void OnTextboxTextPasted(object e)
        {
        }

        /// <summary>
        /// CanExecute for paste. The sender is cast to TextBox, so it must be one. Its current text
        /// must pass IsTextAllowed for 0 to 100, and its name must match an AC or BC item; any
        /// other name disallows the paste.
        /// </summary>
        private bool OnCanTextboxTextPasted(object sender)
        {
            var tb = (TextBox) sender;
            var ac = AcItems.FirstOrDefault(d => d.Name.Equals(tb.Name));
            if (ac != null)
                return IsTextAllowed(tb.Text, 0, 100);
            var bc = BcItems.FirstOrDefault(d => d.Name.Equals(tb.Name));
            return bc != null && IsTextAllowed(tb.Text, 0, 100);
        }

        /// <summary>
        /// Validates weight text as it is typed. The partial entries ".", "0" and "0." pass even
        /// though "." alone would not parse, and anything longer than five characters fails. The
        /// rest must parse invariantly with NumberStyles.Float, which lets "1e2" pass as 100, and
        /// must lie within [min, max]. A five-character zero such as "0.000" fails. Examples:
        /// "12.5" passes, "100.5" fails on range, and "" fails to parse.
        /// </summary>
        private static bool IsTextAllowed(string text, int min, int max)
        {
            if (text.Length <= 2)
            {
                if (text.Equals(".") || text.Equals("0") || text.Equals("0."))
                    return true;
            }
            if (text.Length > 5)
                return false;

            if (!double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var result))
                return false;

            if (text.Length == 5 && result == 0.0)
                return false;

            return result >= min && result <= max;
        }

        /// <summary>
        /// Runs before a keystroke lands. The candidate text is the current text with the typed
        /// characters inserted at the caret, and marking the event handled rejects the keystroke.
        /// Example: with "9" and the caret at the end, typing "5" gives "95", which is allowed;
        /// another "5" gives "955", which is over 100 and blocked.
        /// </summary>
        private void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            var tb = e.Source as TextBox;
            var s = tb?.Text;
            s = s?.Insert(tb.CaretIndex, e.Text);
            e.Handled = !IsTextAllowed(s, 0, 100);
        }

        /// <summary>
        /// Normalizes the box text to two decimals with a dot, stores it on the matching item, then
        /// pushes every configured weight to config. Empty, unparseable, or below 0.01 all become
        /// "1.00"; for example, "2.5" becomes "2.50" and "0.004" becomes "1.00". The box name must
        /// match an item, or ptaItem is null.
        /// </summary>
        private void OnLostFocus(RoutedEventArgs e)
        {
            var tb = e.Source as TextBox;
            var text = tb.Text;
            var ptaItem = tb.Name.StartsWith("A")
                ? AcItems.FirstOrDefault(f => f.Name.Equals(tb.Name))
                : BcItems.FirstOrDefault(f => f.Name.Equals(tb.Name));
            if (string.IsNullOrEmpty(text))
            {
                tb.Text = (1.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                ptaItem.WeightingFactor = tb.Text;
                UpdatePtaWeightingFactorsForActiveConfig();

                return;
            }

            double result;
            if (double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result))
            {
                tb.Text = result < .01 ? (1.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture) : result.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                ptaItem.WeightingFactor = tb.Text;
                UpdatePtaWeightingFactorsForActiveConfig();

                return;
            }
            tb.Text = (1.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
            ptaItem.WeightingFactor = tb.Text;
            UpdatePtaWeightingFactorsForActiveConfig();
        }

        /// <summary>
        /// Rewrites the AC and BC weight lists from the items, by position in the parallel
        /// frequency lists. Each configured frequency needs a matching item whose WeightingFactor
        /// parses as an invariant number, and each weight list must be at least as long as its
        /// frequency list. IndexOf returns the first position, so a frequency listed twice writes
        /// only its first slot.
        /// </summary>
        private void UpdatePtaWeightingFactorsForActiveConfig()
        {
            foreach (var freq in ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencies)
            {
                var index = ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencies.IndexOf(freq);
                var a = AcItems.FirstOrDefault(f => f.Frequency.Equals(freq));
                ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencyWeights[index] = Convert.ToDouble(a.WeightingFactor, System.Globalization.CultureInfo.InvariantCulture);
            }

            foreach (var freq in ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencies)
            {
                var index = ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencies.IndexOf(freq);
                var a = BcItems.FirstOrDefault(f => f.Frequency.Equals(freq));
                ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencyWeights[index] = Convert.ToDouble(a.WeightingFactor, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        // Reliability
        private void OnMoveReliabilityDownCommand()
        {
            log.Info("OnMoveReliabilityDownCommand method");
            // Swaps the selected entry with the one below it. Nothing happens with no selection,
            // fewer than two entries, or the last entry selected. Move edits the collection in
            // place, so the result is saved explicitly; the selection then follows the entry, and
            // the replace and enter buttons are enabled.
            if (SelectedReliabilityListIndex == -1 || Reliability.Count <= 1)
            {
                return;
            }

            var newId = SelectedReliabilityListIndex + 1;
            if (newId > Reliability.Count - 1)
            {
                return;
            }

            Reliability.Move(SelectedReliabilityListIndex, newId);
            SaveReliability();
            SelectedReliabilityListIndex = newId;
            ReliabilityTextBox.Text = Reliability[newId];
            IsReplaceSelectedReliabilityEnabled = true;
        }

        /// <summary>
        /// Mirror of the move-down command, doing nothing at index 0. Example: entries [a, b, c]
        /// with b selected become [b, a, c] with index 0 selected and config updated.
        /// </summary>
        private void OnMoveReliabilityUpCommand()
        {
            log.Info("OnMoveReliabilityUpCommand method");

            if (SelectedReliabilityListIndex == -1 || Reliability.Count <= 1)
            {
                return;
            }

            var newId = SelectedReliabilityListIndex - 1;
            if (newId < 0)
            {
                return;
            }

            Reliability.Move(SelectedReliabilityListIndex, newId);
            SaveReliability();
            SelectedReliabilityListIndex = newId;
            ReliabilityTextBox.Text = Reliability[newId];
            IsReplaceSelectedReliabilityEnabled = true;
        }

        /// <summary>
        /// Deletes the selected entry after a Yes/No prompt; the index must be valid here. An empty
        /// entry returns before the prompt. After removal the list is saved, the box cleared, and
        /// the first entry selected, or -1 when none remain. If index 0 was already selected the
        /// setter does not fire, so the box stays empty. The box is enabled again once fewer than
        /// 10 entries remain.
        /// </summary>
        private void OnDeleteSelectedReliabilityCommand(TextBox tb)
        {
            log.Info("OnDeleteSelectedReliabilityCommand method");

            if (string.IsNullOrEmpty(reliability[SelectedReliabilityListIndex]))
            {
                return;
            }

            var result = MessageBox.Show(Resources.DeleteSelectedWord, Resources.Configuration,
                MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            reliability.RemoveAt(SelectedReliabilityListIndex);
            SaveReliability();
            tb.Clear();
            SelectedReliabilityListIndex = reliability.Count > 0 ? 0 : -1;
            IsReliabilityTexBoxEnabled = reliability.Count < 10;
        }

        /// <summary>
        /// Prepares the box for a new entry. Setting the index to -1 drops the selection and the
        /// box is enabled and focused. Replace and enter are disabled until
        /// ReliabilityTextBoxSelectionChangedCommand re-enables enter for non-empty text.
        /// </summary>
        public void OnNewReliabilityCommand(TextBox tb)
        {
            log.Info("OnNewReliabilityCommand method");

            tb.Text = string.Empty;
            SelectedReliabilityListIndex = -1;
            IsReliabilityTexBoxEnabled = true;
            tb.Focus();
            IsReplaceSelectedReliabilityEnabled = false;
        }

        /// <summary>
        /// Adds or replaces an entry, matching case-insensitively. Example: with ["Good"], typing
        /// "good" replaces the entry with "good", while typing "Fair" appends it. Empty text is
        /// ignored. An append is refused once the list holds 10 entries, but a replacement is still
        /// allowed. The list is then saved and the entry selected by its exact text.
        /// </summary>
        public void OnEnterReliabilityCommand(TextBox tb)
        {
            log.Info("OnEnterReliabilityCommand method");
            var s = reliability.FirstOrDefault(f => f.ToString().ToLower().Equals(tb.Text.ToLower()));
            if (string.IsNullOrEmpty(tb.Text))
            {
                return;
            }

            if (s == null)
            {
                if (reliability.Count > 9)
                {
                    return;
                }

                reliability.Add(tb.Text);
            }
            else
            {
                reliability[reliability.IndexOf(s)] = tb.Text;
            }

            SaveReliability();
            SelectedReliabilityListIndex = reliability.IndexOf(tb.Text);
            IsReliabilityTexBoxEnabled = reliability.Count < 10;
        }

        /// <summary>
        /// Enter is enabled only for non-empty text while the list has fewer than 10 entries; a
        /// source that is not a TextBox counts as empty.
        /// </summary>
        private void OnReliabilityTextBoxSelectionChangedCommand(RoutedEventArgs e)
        {
            var tb = e.Source as TextBox;
            IsEnterReliabilityButtonEnabled = !string.IsNullOrEmpty(tb?.Text) && reliability.Count < 10;
        }

        /// <summary>
        /// ToList gives config its own list, so later edits to the collection reach config only
        /// through another call here.
        /// </summary>
        private void SaveReliability()
        {
            log.Info("SaveReliability method");
            ActiveConfig.AudTestProtocol.CommonSettings.Reliability = reliability.ToList();
        } // Reliability

        // AudiometryGeneral
        private void SetStartupScreen(StartScreenType ss)
        {
            log.Info("SetStartupScreen method");

            // Config is written only on a real change, but both flags are recomputed every time so
            // they match startScreen; a screen type other than PureTone or Speech leaves both
            // false.
            if (Set(ref startScreen, ss, false, "SetStartupScreen"))
            {
                ActiveConfig.AudTestProtocol.CommonSettings.StartUp.StartScreen = ss;
            }

            IsPureTone = startScreen == StartScreenType.PureTone;
            IsSpeech = startScreen == StartScreenType.Speech;
        }

        private void SetGraphOrientation(GraphOrientationType go)
        {
            log.Info("SetGraphOrientation method");

            // Same pattern as SetStartupScreen: config is written on change only, and the three
            // flags are always recomputed so that at most one is true.
            if (Set(ref graphOrientation, go, false, "SetGraphOrientation"))
            {
                ActiveConfig.AudTestProtocol.CommonSettings.GraphOrientation = go;
            }

            IsLeftRight = graphOrientation == GraphOrientationType.LeftRight;
            IsRightLeft = graphOrientation == GraphOrientationType.RightLeft;
            IsCombined = graphOrientation == GraphOrientationType.Combined;
        }

        /// <summary>
        /// Goes through BoneDefault rather than the field, so the device setting and any bone start
        /// outputs in config are rewritten; the two flags then mirror the result.
        /// </summary>
        private void SetBoneType(BoneType bt)
        {
            log.Info("SetBoneType method");

            BoneDefault = bt;
            IsBc = boneDefault == BoneType.Mastoid;
            IsBcForeHead = boneDefault == BoneType.Forehead;
        }

        private void SetRoutingBehavior(bool b)
        {
            log.Info("SetRoutingBehavior method");

            // earSwitchingAllowed is static, so a value already set by another instance counts as
            // unchanged and config is not rewritten; the bound pair is refreshed regardless.
            if (Set(ref earSwitchingAllowed, b, false, "SetRoutingBehavior"))
            {
                ActiveConfig.AudTestProtocol.CommonSettings.Channel2EarSwitching = b;
            }

            IsEarSwitchingAllowed = earSwitchingAllowed;
            IsNoSwitching = !earSwitchingAllowed;
        } // AudiometryGeneral

        // Audiometry - PTA Frequencies
        private void OnChecked(RoutedEventArgs e)
        {
            // Adds a PTA frequency when its toggle is checked. The frequency comes from the button
            // content: "1.5k" gives 1.5 × 1000 = 1500, "500" gives 500, and the int cast truncates
            // any fraction. The button's Tag must be its weight TextBox, whose name selects AC or
            // BC. DisableNotification makes the handler return early while
            // InitializePtaFrequencies rebuilds the items.
            if (!(e.Source is ToggleButton tb))
            {
                return;
            }

            var frequency = tb.Content.ToString().Contains("k")
                ? Convert.ToDouble(tb.Content.ToString().Replace("k", ""), System.Globalization.CultureInfo.InvariantCulture) * 1000.0
                : Convert.ToDouble(tb.Content);
            int freq = (int) frequency;
            PtaItem ptaItem;

            if (((TextBox) tb.Tag).Name.StartsWith("A"))
            {
                ptaItem = AcItems.FirstOrDefault(f => f.Frequency == freq);
                if (ptaItem.DisableNotification)
                {
                    return;
                }

                ptaItem.WeightingFactor = (1.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                // A frequency already listed just has its weight reset. A new one is added, the
                // list sorted, and its weight inserted at the sorted position so both lists stay
                // parallel. Example: frequencies [500, 2000] with weights [1.0, 1.5]; checking
                // 1000 gives [500, 1000, 2000] and [1.0, 1.0, 1.5].
                var index = ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencies.IndexOf(freq);
                if (index > -1)
                {
                    ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencyWeights[index] = 1.0;
                }
                else
                {
                    ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencies.Add(freq);
                    ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencies.Sort();
                    index = ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencies.IndexOf(freq);
                    ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencyWeights.Insert(index, 1.0);
                }
            }
            else
            {
                ptaItem = BcItems.FirstOrDefault(f => f.Frequency == freq);
                if (ptaItem.DisableNotification)
                {
                    return;
                }

                ptaItem.WeightingFactor = (1.0).ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                // Same insertion as for AC, on the BC lists.
                var index = ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencies.IndexOf(freq);
                if (index > -1)
                {
                    ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencyWeights[index] = 1.0;
                }
                else
                {
                    ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencies.Add(freq);
                    ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencies.Sort();
                    index = ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencies.IndexOf(freq);
                    ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencyWeights.Insert(index, 1.0);
                }
            }

            ptaItem.IsChecked = true;
        }

        /// <summary>
        /// Removes a PTA frequency, with the same content parsing and Tag rule as OnChecked. The
        /// frequency and the weight at the same index are removed together so the lists stay
        /// parallel. A frequency not in config is only unchecked, and the cleared WeightingFactor
        /// leaves its weight box empty.
        /// </summary>
        private void OnUnChecked(RoutedEventArgs e)
        {
            if (!(e.Source is ToggleButton tb))
            {
                return;
            }

            var frequency = tb.Content.ToString().Contains("k")
                ? Convert.ToDouble(tb.Content.ToString().Replace("k", ""), System.Globalization.CultureInfo.InvariantCulture) * 1000.0
                : Convert.ToDouble(tb.Content);

            int freq = (int) frequency;
            PtaItem ptaItem;
            if (((TextBox) tb.Tag).Name.StartsWith("A"))
            {
                ptaItem = AcItems.FirstOrDefault(f => f.Frequency == freq);
                if (ptaItem.DisableNotification)
                {
                    return;
                }

                var index = ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencies.IndexOf(ptaItem.Frequency);
                if (index > -1)
                {
                    ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencies.RemoveAt(index);
                    ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencyWeights.RemoveAt(index);
                }
            }
            else
            {
                ptaItem = BcItems.FirstOrDefault(f => f.Frequency == freq);
                if (ptaItem.DisableNotification)
                {
                    return;
                }

                var index = ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencies.IndexOf(ptaItem.Frequency);
                if (index > -1)
                {
                    ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencies.RemoveAt(index);
                    ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencyWeights.RemoveAt(index);
                }
            }

            ptaItem.IsChecked = false;
            ptaItem.WeightingFactor = string.Empty;
        }

        /// <summary>
        /// Rebuilds item state from config. The commands are dropped and every item's
        /// DisableNotification is set, so toggles firing while IsChecked changes below make the
        /// handlers return without editing config. Items are reset to unchecked with no weight.
        /// Those whose frequency is in config are then checked and given the weight at the same
        /// index, and both guards are lifted at the end.
        /// </summary>
        private void InitializePtaFrequencies()
        {
            CheckCommand = null;
            UnCheckCommand = null;
            log.Info("InitializePtaFrequencies method");

            foreach (var item in AcItems)
            {
                item.DisableNotification = true;
                item.IsChecked = false;
                item.WeightingFactor = string.Empty;
            }

            foreach (var item in BcItems)
            {
                item.DisableNotification = true;
                item.IsChecked = false;
                item.WeightingFactor = string.Empty;
            }

            var toneSettings = ActiveConfig.AudTestProtocol.ToneSettings;

            // Initialize all weighting factors to 1.0
            if (toneSettings.PtaAcFrequencyWeights.Count == 0)
            {
                // Only an empty weight list is filled, with one 1.0 per frequency; a weight list
                // that is shorter but not empty is left as it is and handled by the catch below.
                var ptaAcFrequencyWeights = new List<double>();
                toneSettings.PtaAcFrequencies.ForEach((f) => { ptaAcFrequencyWeights.Add(1.0); });
                toneSettings.PtaAcFrequencyWeights = ptaAcFrequencyWeights;
                ActiveConfig.AudTestProtocol.ToneSettings.PtaAcFrequencyWeights = ptaAcFrequencyWeights;
            }

            if (toneSettings.PtaBcFrequencyWeights.Count == 0)
            {
                var ptaBcFrequencyWeights = new List<double>();
                toneSettings.PtaBcFrequencies.ForEach((f) => { ptaBcFrequencyWeights.Add(1.0); });
                toneSettings.PtaBcFrequencyWeights = ptaBcFrequencyWeights;
                ActiveConfig.AudTestProtocol.ToneSettings.PtaBcFrequencyWeights = ptaBcFrequencyWeights;
            }

            // Config frequencies with no matching item are skipped. Example: frequencies [500,
            // 1000, 2000] with weights [1.2] check all three items, showing 1.20, 1.00 and 1.00;
            // the last two come through the caught out-of-range index.
            foreach (var freq in toneSettings.PtaAcFrequencies)
            {
                var item = AcItems.FirstOrDefault(f => f.Frequency == freq);
                if (item != null)
                {
                    var index = toneSettings.PtaAcFrequencies.IndexOf(freq);
                    item.IsChecked = true;
                    double weight = 1.0;
                    try
                    {
                        weight = toneSettings.PtaAcFrequencyWeights[index];
                    }
                    catch (Exception e)
                    {
                        log.Info(e, "Caught exception. Setting ptaItem.WeightingFactor to a default value of 1.0");
                        weight = 1.0;
                    }
                    finally
                    {
                        item.WeightingFactor = weight.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }

            // The BC counterpart; a configured 125 or 12000 has no BC item and would be skipped
            // here.
            foreach (var freq in toneSettings.PtaBcFrequencies)
            {
                var item = BcItems.FirstOrDefault(f => f.Frequency == freq);
                if (item != null)
                {
                    var index = toneSettings.PtaBcFrequencies.IndexOf(freq);
                    item.IsChecked = true;
                    double weight = 1.0;
                    try
                    {
                        weight = toneSettings.PtaBcFrequencyWeights[index];
                    }
                    catch (Exception e)
                    {
                        log.Info(e, "Caught exception. Setting ptaItem.WeightingFactor to a default value of 1.0");
                        weight = 1.0;
                    }
                    finally
                    {
                        item.WeightingFactor = weight.ToString("F2", System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }

            // Recreated only after every item holds its config state, and notifications are
            // re-enabled after that.
            CheckCommand = new RelayCommand<RoutedEventArgs>(OnChecked);
            UnCheckCommand = new RelayCommand<RoutedEventArgs>(OnUnChecked);

            foreach (var item in AcItems)
            {
                item.DisableNotification = false;
            }

            foreach (var item in BcItems)
            {
                item.DisableNotification = false;
            }
        } // PTA Frequencies

        // Startup Channels
        private void InitializeChannels()
        {
            log.Info("InitializeChannels method");
            // Order matters here. Setting a bone transducer overwrites the level with
            // boneDefaultLevel, in the field and in config, so each level is taken from config
            // before its transducer is set and applied only after.
            var ch1Level = ActiveConfig.AudTestProtocol.ToneSettings.Ch1Default.StandardHzLevel;
            var ch2Level = ActiveConfig.AudTestProtocol.ToneSettings.Ch2Default.StandardHzLevel;
            SelectedChannel1Transducer = ActiveConfig.AudTestProtocol.CommonSettings.StartUp.Ch1Output;
            SelectedChannel1Routing = ActiveConfig.AudTestProtocol.CommonSettings.StartUp.Ch1Routing;
            SelectedChannel1Level = ch1Level;
            SelectedChannel2Transducer = ActiveConfig.AudTestProtocol.CommonSettings.StartUp.Ch2Output;
            SelectedChannel2Routing = ActiveConfig.AudTestProtocol.CommonSettings.StartUp.Ch2Routing;
            SelectedChannel2Level = ch2Level;
        } // StartupChannels

        // Overall
        private void ReloadConfig(ReloadConfigMessage obj)
        {
            // Handler for the reload message; the message content is not used.
            Initialize();
        }

        /// <summary>
        /// Loads every setting from the active configuration. SetBoneType runs before
        /// InitializeChannels, so the bone start outputs in config are already rewritten for the
        /// placement and the transducer setters see the loaded placement. Both level lists are
        /// reset to the full list first, and InitializeChannels swaps in the bone list where
        /// needed.
        /// </summary>
        private void Initialize()
        {
            log.Info("Initialize method");

            SetStartupScreen(ActiveConfig.AudTestProtocol.CommonSettings.StartUp.StartScreen);
            SetGraphOrientation(ActiveConfig.AudTestProtocol.CommonSettings.GraphOrientation);
            SetRoutingBehavior(ActiveConfig.AudTestProtocol.CommonSettings.Channel2EarSwitching);
            SetBoneType(ActiveConfig.DeviceSettings.BoneDefault);
            Channel2Levels = fullChannelLevels;
            Channel1Levels = fullChannelLevels;
            UseColoredSf = ActiveConfig.AudTestProtocol.CommonSettings.UseColoredSF;
            UseBoneSymbolConnection = ActiveConfig.AudTestProtocol.CommonSettings.UseBoneSymbolConnection;

            InitializePtaFrequencies();

            // A new collection always replaces the old reference, so the Reliability setter saves
            // a copy back to config.
            Reliability = ActiveConfig.AudTestProtocol.CommonSettings.Reliability.Count == 0
                ? new ObservableCollection<string>()
                : new ObservableCollection<string>(ActiveConfig.AudTestProtocol.CommonSettings.Reliability);
            // Assigned to the field, so no change notification is raised for the text box state
            // here.
            isReliabilityTexBoxEnabled = reliability.Count < 10 && reliability.Count > 0;
            IsDeleteSelectedReliabilityListButtonEnabled = reliability.Count > 0;
            // During the constructor's Initialize the box is still null and these steps are
            // skipped, since the ReliabilityTextBox setter covers that case. The text is set
            // before the index because the index setter does nothing when it is already 0.
            if (ReliabilityTextBox != null)
            {
                ReliabilityTextBox.Text = string.Empty;
            }

            if (ReliabilityTextBox != null && reliability.Count > 0)
            {
                ReliabilityTextBox.Text = Reliability[0];
                SelectedReliabilityListIndex = 0;
            }

            InitializeChannels();

            // Set last, and overridden by the constructor in design mode.
            IsAsp = AppSupport.Instance.IsAsp;
        }
    }
}
