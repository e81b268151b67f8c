/*
 * Holds the speech audiometry settings page state and keeps it in step with two configuration
 * objects: values are read from Config and every setter writes back into ActiveConfig. The
 * constructor registers for ReloadConfigMessage and queues Initialize on the UI dispatcher, and a
 * reload re-runs the same Initialize. Initialize loads flags, selections and the word-limit list,
 * and many of its property assignments immediately write their values into ActiveConfig. The
 * word-limit list is kept as a comma-separated string, edited in memory through the commands, and
 * written back by SaveWordLimits. Most backing fields are static, so every instance of this view
 * model shares and overwrites the same selection state.
 */
using ConfigBase.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AudioStarProConfigApp.Events.EventClasses;
using AudioStarProConfigApp.Helpers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GsiConfigurationResources.Properties;
using NLog;
using ShelbyConfigData;
using InputType = ShelbyConfigData.InputType;

namespace AudioStarProConfigApp.ViewModel
{
  public class AudiometrySpeechViewModel : ViewModelBase
  {
    #region Data/Ctor

    private static readonly NLog.Logger log = ConfigBase.Logging.GsiLogger.Instance.GetLogger(typeof(AudiometrySpeechViewModel));

    private ListBoxItem selectedListBoxItem;

    /// <summary>
    /// These static fields are shared by all instances, so a value set through one instance is what
    /// another instance's getter returns.
    /// </summary>
    private static bool isGraph;
    private static bool isTable;
    private static bool isDisabled;
    private static SpeechFilterModeType selectedFilterMode;
    private static SpeechPlayModeType selectedPlayMode;
    public bool isButtonUpEnabled;
    public bool isButtonDownEnabled;
    public bool wordLimitTextBoxEnabled;
    /// <summary>
    /// Entries of the comma-separated word-limit list; stays null until Initialize builds it.
    /// </summary>
    private ObservableCollection<string> autoPlayWordLimits;
    private TextBox wordLimitTextBox;
    private int selectedWordLimitListIndex;
    private bool isDeleteSelectedWordLimitListButtonEnabled;
    private static int selectedTimeOut;
    private bool isTimeoutEnabled;
    private ObservableCollection<InputType> channel1Stimuli;
    /// <summary>
    /// Full input list offered when IsAsp is true; the properties that use it copy it into a new
    /// collection rather than handing this instance out.
    /// </summary>
    private static readonly ObservableCollection<InputType> fullStimuli = new ObservableCollection<InputType>
    {
      InputType.Aux,
      InputType.SoundFieldLeft,
      InputType.Headphones,
      InputType.InsertPhones,
      InputType.SoundFieldRight,
      InputType.Bone,
      InputType.Unknown
    };
    private static InputType selectedChannel1Stimulus;
    private static InputType selectedChannel2Stimulus;
    private static int selectedDbStep;
    private static SpeechTestType2 speechTestType;
    private static SpeechSource speechSource;
    private static bool isInternal;
    private static bool isExternal;
    private static bool isMic;
    private static bool isIncorrect;
    private static bool isCorrect;
    private static bool isAutoAdvWlfEnabled;
    private static bool isAutoAdvWlfDisabled;
    private bool isEnterWordLimitButtonEnabled;

    public IEnumerable<SpeechFilterModeType> FilterMode { get; } = new ObservableCollection<SpeechFilterModeType>
    {
      SpeechFilterModeType.None,
      SpeechFilterModeType.Low,
      SpeechFilterModeType.Band
    };

    public static IEnumerable<SpeechPlayModeType> PlayMode { get; } = new ObservableCollection<SpeechPlayModeType>
    {
      SpeechPlayModeType.Continuous,
      SpeechPlayModeType.Manual,
      SpeechPlayModeType.ContinuousRms,
      SpeechPlayModeType.Automatic
    };

    /// <summary>
    /// Used when no list is stored; splitting it on commas gives four entries: the localized Off
    /// text, 10, 25 and 50.
    /// </summary>
    private static string DefaultAutoPlayWordLimits { get; } = $"{Resources.Off},10,25,50";

    public IEnumerable<int> DbSteps { get; } = new ObservableCollection<int>
    {
      1,
      2,
      5
    };

    /// <summary>
    /// Timeout choices in whole seconds, 1 to 30; SelectedTimeOut stores them in the configuration
    /// as milliseconds.
    /// </summary>
    public static IEnumerable<int> TimeOut { get; } = Enumerable.Range(1, 30).ToList();

    public IEnumerable<SpeechTestType2> SpeechTestTypes { get; } = new ObservableCollection<SpeechTestType2>
    {
      SpeechTestType2.Auto,
      SpeechTestType2.Manual,
      SpeechTestType2.AutoStep,
      SpeechTestType2.Guided,
      SpeechTestType2.AutoGuided,
      SpeechTestType2.EnglishAsl
    };

    public AudiometrySpeechViewModel()
    {
      log.Info("AudiometrySpeechViewModel constructor");
      Messenger.Default.Register<ReloadConfigMessage>(this, ReloadConfig);
      // RunAsync queues Initialize on the dispatcher rather than running it here, so until it runs
      // the list, stimulus and selection properties hold their defaults and Channel1Stimuli is
      // null.
      DispatcherHelper.RunAsync(Initialize);

      IsAsp = AppSupport.Instance.IsAsp;

      //WordLimit
      DeleteSelectedWordLimitListCommand = new RelayCommand<TextBox>(OnDeleteSelectedWordLimitListCommand);
      EditSelectedWordLimitListCommand = new RelayCommand<TextBox>(OnNewWordLimitListCommand);
      MoveWordLimitUpCommand = new RelayCommand(OnMoveWordLimitUpCommand);
      MoveWordLimitDownCommand = new RelayCommand(OnMoveWordLimitDownCommand);
      WordLimitsTextBoxSelectionChangedCommand = new RelayCommand<RoutedEventArgs>(OnWordLimitsTextBoxSelectionChangedCommand);
      EnterWordLimitListCommand = new RelayCommand<TextBox>(OnEnterWordLimitCommand);
    }

    #endregion Data/Ctor

    #region Properties

    #region Portable Properties

    /// <summary>
    /// Config is the source Initialize reads from; ActiveConfig is the object every setter writes
    /// to.
    /// </summary>
    private static GsiAudConfiguration Config => AppSupport.Instance.Config;
    private static GsiAudConfiguration ActiveConfig => AppSupport.Instance.ActiveConfig;

    #endregion

    private bool IsAsp { get; }

    #region SpeechView

    public bool IsGraph
    {
      get => isGraph;
      set => Set(ref isGraph, value);
    }

    public bool IsTable
    {
      get => isTable;
      set => Set(ref isTable, value);
    }

    public bool IsDisabled
    {
      get => isDisabled;
      set => Set(ref isDisabled, value);
    }

    #endregion

    /// <summary>
    /// Maps the Name of the chosen item onto a configuration flag; null is ignored, and an unknown
    /// name only stores the item. Note that "IsCorrect" sets IncorrectButtonDeactivated to true and
    /// "IsIncorrect" sets it to false. The IsGraph, IsTable, IsDisabled and other display flags are
    /// not updated here; only Initialize and SetSpeechSource set them.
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
          case "Graph":
            ActiveConfig.AudTestProtocol.SpeechSettings.ViewMode = SpeechViewModeType.Graph;
            break;

          case "Table":
            ActiveConfig.AudTestProtocol.SpeechSettings.ViewMode = SpeechViewModeType.Table;
            break;

          case "Disable":
            ActiveConfig.AudTestProtocol.SpeechSettings.AutoAdvanceOnScore = false;
            break;

          case "Enable":
            ActiveConfig.AudTestProtocol.SpeechSettings.AutoAdvanceOnScore = true;
            break;

          case "Internal":
            SetSpeechSource(SpeechSource.Internal);
            break;

          case "External":
            SetSpeechSource(SpeechSource.External);
            break;

          case "Mic":
            SetSpeechSource(SpeechSource.Mic);
            break;

          case "IsIncorrect":
            ActiveConfig.AudTestProtocol.SINSettings.IncorrectButtonDeactivated = false;
            break;

          case "IsCorrect":
            ActiveConfig.AudTestProtocol.SINSettings.IncorrectButtonDeactivated = true;
            break;

          case "DisableAutoAdvance":
            ActiveConfig.AudTestProtocol.SpeechSettings.AutoAdvanceWordList = false;
            break;

          case "EnableAutoAdvance":
            ActiveConfig.AudTestProtocol.SpeechSettings.AutoAdvanceWordList = true;
            break;
        }
      }
    }

    #region SpeechSource

    public SpeechFilterModeType SelectedFilterMode
    {
      get => selectedFilterMode;
      // Set is called first and the configuration is written whether or not the value changed; the
      // same pattern holds for the other Selected* setters.
      set
      {
        Set(ref selectedFilterMode, value);
        ActiveConfig.AudTestProtocol.SpeechSettings.FilterMode = selectedFilterMode;
      }
    }

    public SpeechPlayModeType SelectedPlayMode
    {
      get => selectedPlayMode;
      set
      {
        Set(ref selectedPlayMode, value);
        ActiveConfig.AudTestProtocol.SpeechSettings.SpeechWaveSettings.Mode = selectedPlayMode;
        // The answer timeout can be edited for every play mode except Continuous.
        IsTimeoutEnabled = value != SpeechPlayModeType.Continuous;
      }
    }

    /// <summary>
    /// Caps the list at five entries; while the list is null the lifted comparison yields false, so
    /// nothing can be added.
    /// </summary>
    private bool canAddLimit => AutoPlayWordLimits?.Count < 5;

    #region Word limits

    public bool IsButtonUpEnabled
    {
      get => isButtonUpEnabled;
      set => Set(ref isButtonUpEnabled, value);
    }

    public bool IsButtonDownEnabled
    {
      get => isButtonDownEnabled;
      set => Set(ref isButtonDownEnabled, value);
    }

    public bool WordLimitTextBoxEnabled
    {
      get => wordLimitTextBoxEnabled;
      set => Set(ref wordLimitTextBoxEnabled, value);
    }

    public ObservableCollection<string> AutoPlayWordLimits
    {
      get => autoPlayWordLimits;
      set => Set(ref autoPlayWordLimits, value);
    }

    public TextBox WordLimitTextBox
    {
      get => wordLimitTextBox;
      set
      {
        // Set is called without raising PropertyChanged; when a new box is attached and the list
        // has entries, index 0 is selected and its text shown.
        if (Set(ref wordLimitTextBox, value, false))
        {
          if (autoPlayWordLimits.Count > 0)
          {
            SelectedWordLimitListIndex = 0;
            wordLimitTextBox.Text = autoPlayWordLimits[0];
          }
        }
      }
    }

    /// <summary>
    /// An index of -1 means no entry is selected, as used while a new limit is typed; setting the
    /// same index again returns early and leaves the text box and buttons untouched.
    /// </summary>
    public int SelectedWordLimitListIndex
    {
      get => selectedWordLimitListIndex;
      set
      {
        if (!Set(ref selectedWordLimitListIndex, value))
        {
          return;
        }

        // The comparison with the localized Off text is ordinal, so only an exact match disables
        // editing.
        var off = value != -1 && string.Equals(AutoPlayWordLimits[value], Resources.Off, StringComparison.Ordinal);
        if (WordLimitTextBox != null)
        {
          WordLimitTextBox.Text = value == -1 ? string.Empty : AutoPlayWordLimits[value];
        }
        SetButtonState(value, off);
      }
    }

    /// <summary>
    /// Derives every word-limit button from the selection. With Off,10,25,50 and index 1: delete
    /// on, enter on (4 &lt; 5), up off (needs index &gt; 1), down on (1 &lt; 3), text box on. With
    /// index 0 (Off): only down is on. With -1: only enter, and only while under the cap.
    /// </summary>
    private void SetButtonState(int value, bool off)
    {
      IsDeleteSelectedWordLimitListButtonEnabled = (value != -1 && !off);
      IsEnterWordLimitButtonEnabled = (!off && canAddLimit);
      IsButtonUpEnabled = (value > 1);
      IsButtonDownEnabled = (value < AutoPlayWordLimits.Count - 1 && value > -1);
      WordLimitTextBoxEnabled = value > 0;
    }

    public ICommand DeleteSelectedWordLimitListCommand { get; }
    public ICommand EditSelectedWordLimitListCommand { get; }
    public ICommand MoveWordLimitUpCommand { get; }
    public ICommand MoveWordLimitDownCommand { get; }
    public ICommand WordLimitsTextBoxSelectionChangedCommand { get; set; }
    public ICommand EnterWordLimitListCommand { get; }
    public bool IsDeleteSelectedWordLimitListButtonEnabled
    {
      get => isDeleteSelectedWordLimitListButtonEnabled;
      set => Set(ref isDeleteSelectedWordLimitListButtonEnabled, value);
    }

    public bool IsEnterWordLimitButtonEnabled
    {
      get => isEnterWordLimitButtonEnabled;
      set => Set(ref isEnterWordLimitButtonEnabled, value);
    }

    /// <summary>
    /// Refuses to delete the Off entry, asks for confirmation otherwise, then removes the selected
    /// entry, selects index 0, saves the list and clears the text box passed in.
    /// </summary>
    private void OnDeleteSelectedWordLimitListCommand(TextBox tb)
    {
      log.Info("OnDeleteSelectedWordLimitListCommand method");
      var itemToDelete = AutoPlayWordLimits[SelectedWordLimitListIndex];
      if (string.IsNullOrEmpty(itemToDelete))
      {
        return;
      }

      if (itemToDelete.Equals(Resources.Off))
      {
        MessageBox.Show(Resources.DeleteWordLimitOffDenied,
          Resources.Configuration,
          MessageBoxButton.OK, MessageBoxImage.Exclamation);
        return;
      }

      var result = MessageBox.Show(
        Resources.DeleteSelectedWordLimit,
        Resources.Configuration,
        MessageBoxButton.YesNo,
        MessageBoxImage.Question);
      if (result != MessageBoxResult.Yes)
      {
        return;
      }

      var index = SelectedWordLimitListIndex;
      AutoPlayWordLimits.RemoveAt(index);
      if (AutoPlayWordLimits.Count > 0)
      {
        // When the removed entry was not at index 0 this changes the index, so the setter
        // refreshes the text box and buttons for the new selection.
        SelectedWordLimitListIndex = 0;
      }

      SaveWordLimits();

      tb.Clear();
    }

    /// <summary>
    /// Setting the index to -1 clears the bound text box through the setter; the text box is then
    /// enabled and focused so a new limit can be typed.
    /// </summary>
    private void OnNewWordLimitListCommand(TextBox tb)
    {
      log.Info("OnNewWordLimitListCommand method");
      SelectedWordLimitListIndex = -1;
      tb.Text = string.Empty;
      WordLimitTextBoxEnabled = true;
      tb.Focus();
    }

    /// <summary>
    /// Moves the selected entry one slot down and keeps it selected. For example, index 2 in a list
    /// of four becomes index 3; the last entry stays put. A null entry is treated like Off, so it
    /// is never moved.
    /// </summary>
    private void OnMoveWordLimitDownCommand()
    {
      log.Info("OnMoveWordLimitDownCommand method");
      var off = AutoPlayWordLimits[SelectedWordLimitListIndex]?.Equals(Resources.Off) ?? true;
      if (SelectedWordLimitListIndex != -1 && AutoPlayWordLimits.Count > 1 && !off)
      {
        var newIndex = SelectedWordLimitListIndex + 1;
        if (newIndex <= AutoPlayWordLimits.Count - 1)
        {
          AutoPlayWordLimits.Move(SelectedWordLimitListIndex, newIndex);
          SelectedWordLimitListIndex = newIndex;
          SaveWordLimits();
        }
      }
    }

    /// <summary>
    /// Moves the selected entry one slot up, but newIndex must stay above 0, so nothing ever moves
    /// into slot 0 and the entry at index 1 cannot go higher.
    /// </summary>
    private void OnMoveWordLimitUpCommand()
    {
      log.Info("OnMoveWordLimitUpCommand method");
      var off = AutoPlayWordLimits[SelectedWordLimitListIndex].Equals(Resources.Off);
      if (SelectedWordLimitListIndex != -1 && AutoPlayWordLimits.Count > 1 && !off)
      {
        var newIndex = SelectedWordLimitListIndex - 1;
        if (newIndex > 0)
        {
          AutoPlayWordLimits.Move(SelectedWordLimitListIndex, newIndex);
          SelectedWordLimitListIndex = newIndex;
          SaveWordLimits();
        }
      }
    }

    /// <summary>
    /// Enables the enter button whenever the text box has any text; the five-entry cap is checked
    /// again when the entry is submitted.
    /// </summary>
    private void OnWordLimitsTextBoxSelectionChangedCommand(RoutedEventArgs e)
    {
      var tb = e.Source as TextBox;
      IsEnterWordLimitButtonEnabled = !string.IsNullOrEmpty(tb?.Text);
    }

    public void OnEnterWordLimitCommand(TextBox tb)
    {
      log.Info("OnEnterWordLimitCommand method");
      // The match ignores case. If the typed text matches an entry, it overwrites the selected
      // slot, or the matching entry when nothing is selected, instead of being appended. New text
      // is appended only while under the five-entry cap.
      var existing = AutoPlayWordLimits.FirstOrDefault(f => f.ToLower().Equals(tb.Text.ToLower()));

      // The match is looked up before this empty check, but nothing changes when the text is
      // empty.
      if (string.IsNullOrEmpty(tb.Text))
      {
        return;
      }

      if (existing != null)
      {
        AutoPlayWordLimits[SelectedWordLimitListIndex < 0 ? AutoPlayWordLimits.IndexOf(existing) : SelectedWordLimitListIndex] = tb.Text;
      }
      else
      {
        // don't exceed max limit
        if (!canAddLimit)
        {
          return;
        }

        AutoPlayWordLimits.Add(tb.Text);
      }
      // IndexOf uses an exact, case-sensitive match, so this selects the first entry equal to the
      // typed text, which is the slot just written or appended unless an earlier entry holds the
      // same text.
      SelectedWordLimitListIndex = AutoPlayWordLimits.IndexOf(tb.Text);
      SaveWordLimits();
    }

    /// <summary>
    /// Writes entry 0 as the single stored word limit and the whole list joined by commas. For
    /// example, a list holding Off, 10 and 25 becomes "Off,10,25" with the localized Off text,
    /// which Initialize splits back into the same entries.
    /// </summary>
    private void SaveWordLimits()
    {
      log.Info("SaveWordLimits method");
      ActiveConfig.AudTestProtocol.SpeechSettings.SpeechWaveSettings.SpeechWordLimit = AutoPlayWordLimits[0];
      ActiveConfig.AudTestProtocol.SpeechSettings.SpeechWaveSettings.SpeechWordLimits =
        string.Join(",", AutoPlayWordLimits);
    }

    #endregion Word limits

    /// <summary>
    /// The value is in seconds and is stored in milliseconds; 5 is written as 5000.
    /// </summary>
    public int SelectedTimeOut
    {
      get => selectedTimeOut;
      set
      {
        Set(ref selectedTimeOut, value);
        ActiveConfig.AudTestProtocol.SpeechSettings.SpeechWaveSettings.MsWaitForAnswer = selectedTimeOut * 1000;
      }
    }

    public bool IsTimeoutEnabled
    {
      get => isTimeoutEnabled;
      set => Set(ref isTimeoutEnabled, value);
    }

    /// <summary>
    /// Returns the field built by Initialize; reassigning that field raises no notification here,
    /// so the view only refreshes when Channel1Stimuli is raised elsewhere.
    /// </summary>
    public ObservableCollection<InputType> Channel1Stimuli => channel1Stimuli;

    public InputType SelectedChannel1Stimulus
    {
      get => selectedChannel1Stimulus;
      set
      {
        Set(ref selectedChannel1Stimulus, value);
        ActiveConfig.AudTestProtocol.SpeechSettings.Ch1Default.Input = selectedChannel1Stimulus;
        // Raising Channel2Stimuli makes the view read it again, which builds a fresh collection.
        RaisePropertyChanged(nameof(Channel2Stimuli));
      }
    }

    /// <summary>
    /// Builds a new collection on every read: four fixed inputs when IsAsp is false, otherwise a
    /// copy of the full list.
    /// </summary>
    public ObservableCollection<InputType> Channel2Stimuli
    {
      get
      {
        if (!IsAsp)
        {
          return new ObservableCollection<InputType>
          {
            InputType.Headphones, InputType.SoundFieldRight, InputType.Bone, InputType.Unknown
          };
        }

        return new ObservableCollection<InputType>(fullStimuli);
      }
    }

    public InputType SelectedChannel2Stimulus
    {
      get => selectedChannel2Stimulus;
      set
      {
        Set(ref selectedChannel2Stimulus, value);
        ActiveConfig.AudTestProtocol.SpeechSettings.Ch2Default.Input = selectedChannel2Stimulus;
        // Raising Channel1Stimuli makes bound views read the list again; the getter returns the
        // same collection the field holds.
        RaisePropertyChanged(nameof(Channel1Stimuli));
      }
    }

    public int SelectedDbStep
    {
      get => selectedDbStep;
      set
      {
        Set(ref selectedDbStep, value);
        ActiveConfig.AudTestProtocol.SpeechSettings.dBStep = selectedDbStep;
      }
    }

    public SpeechTestType2 SpeechTestType
    {
      get => speechTestType;
      set
      {
        Set(ref speechTestType, value);
        ActiveConfig.AudTestProtocol.SpeechSettings.TestType = speechTestType;
      }
    }

    public bool IsInternal
    {
      get => isInternal;
      set => Set(ref isInternal, value);
    }

    public bool IsExternal
    {
      get => isExternal;
      set => Set(ref isExternal, value);
    }

    public bool IsMic
    {
      get => isMic;
      set => Set(ref isMic, value);
    }

    public bool IsIncorrect
    {
      get => isIncorrect;
      set => Set(ref isIncorrect, value);
    }

    public bool IsCorrect
    {
      get => isCorrect;
      set => Set(ref isCorrect, value);
    }

    public bool IsAutoAdvWlfEnabled
    {
      get => isAutoAdvWlfEnabled;
      set => Set(ref isAutoAdvWlfEnabled, value);
    }

    public bool IsAutoAdvWlfDisabled
    {
      get => isAutoAdvWlfDisabled;
      set => Set(ref isAutoAdvWlfDisabled, value);
    }

    #endregion SpeechSource

    #endregion Properties

    #region Methods

    /// <summary>
    /// Set is called without raising PropertyChanged, and the configuration is written only when
    /// the source differs from the shared static value. The three source flags are refreshed on
    /// every call, so exactly one of them ends up true.
    /// </summary>
    private void SetSpeechSource(SpeechSource source)
    {
      if (Set(ref speechSource, source, false))
      {
        ActiveConfig.AudTestProtocol.SpeechSettings.Source = speechSource;
      }

      IsInternal = speechSource == SpeechSource.Internal;
      IsExternal = speechSource == SpeechSource.External;
      IsMic = speechSource == SpeechSource.Mic;
    }

    #endregion Methods

    #region Message Event handling

    private void ReloadConfig(ReloadConfigMessage obj)
    {
      // Runs Initialize synchronously on the thread that delivers the message, unlike the
      // dispatcher call made in the constructor.
      Initialize();
    }

    #endregion Message Event handling

    #region Init

    /// <summary>
    /// Copies Config into the view state; because the Selected* and SpeechTestType setters write to
    /// ActiveConfig, this also copies those values into ActiveConfig. The list must exist before
    /// the index is selected, and channel1Stimuli must be filled before the stimulus selections
    /// that raise change notifications.
    /// </summary>
    private void Initialize()
    {
      log.Info("Initialize method");
      //Auto Advance
      if (Config.AudTestProtocol.SpeechSettings.AutoAdvanceWordList)
      {
        IsAutoAdvWlfEnabled = true;
        IsAutoAdvWlfDisabled = false;
      }
      else
      {
        IsAutoAdvWlfDisabled = true;
        IsAutoAdvWlfEnabled = false;
      }

      //SpeechView
      if (Config.AudTestProtocol.SpeechSettings.ViewMode == SpeechViewModeType.Graph)
      {
        IsGraph = true;
        IsTable = false;
      }
      else
      {
        IsTable = true;
        IsGraph = false;
      }

      if (!Config.AudTestProtocol.SpeechSettings.AutoAdvanceOnScore)
      {
        IsDisabled = true;
      }
      else
      {
        IsDisabled = false;
      }

      SetSpeechSource(Config.AudTestProtocol.SpeechSettings.Source);

      if (Config.AudTestProtocol.SINSettings.IncorrectButtonDeactivated)
      {
        IsCorrect = true;
        // The correct and incorrect flags are always left as opposites.
        IsIncorrect = !IsCorrect;
      }
      else
      {
        IsIncorrect = true;
        IsCorrect = !IsIncorrect;
      }

      SelectedFilterMode = Config.AudTestProtocol.SpeechSettings.FilterMode;
      SelectedPlayMode = Config.AudTestProtocol.SpeechSettings.SpeechWaveSettings.Mode;
      // An empty or missing stored list falls back to the default; for example, "Off,5,20" gives
      // three entries, Off, 5 and 20.
      AutoPlayWordLimits = new ObservableCollection<string>(string.IsNullOrEmpty(Config.AudTestProtocol.SpeechSettings.SpeechWaveSettings.SpeechWordLimits)
        ? DefaultAutoPlayWordLimits.Split(',')
        : Config.AudTestProtocol.SpeechSettings.SpeechWaveSettings.SpeechWordLimits.Split(',')
      );
      var selectedLimit = Config.AudTestProtocol.SpeechSettings.SpeechWaveSettings.SpeechWordLimit;
      // The field is first set to an index no list gives, so the setter refreshes the text box and
      // the buttons for the new list even when the index is unchanged.
      selectedWordLimitListIndex = -2;
      // A stored limit that is not in the list gives -1, so nothing is selected and the text box
      // is cleared.
      SelectedWordLimitListIndex = AutoPlayWordLimits.IndexOf(selectedLimit);

      // Integer division drops any fraction of a second: 2500 ms becomes 2, and the setter then
      // writes 2000 back to ActiveConfig.
      SelectedTimeOut = Config.AudTestProtocol.SpeechSettings.SpeechWaveSettings.MsWaitForAnswer / 1000;

      // Without ASP, channel 1 offers only these three inputs; with ASP it offers a copy of the
      // full list.
      channel1Stimuli = IsAsp
        ? new ObservableCollection<InputType>(fullStimuli)
        : new ObservableCollection<InputType>
        {
          InputType.SoundFieldLeft, InputType.InsertPhones, InputType.Aux
        };

      SelectedChannel1Stimulus = Config.AudTestProtocol.SpeechSettings.Ch1Default.Input;

      // Besides storing channel 2, this raises Channel1Stimuli, which makes bound views read the
      // list just assigned to the field.
      SelectedChannel2Stimulus = Config.AudTestProtocol.SpeechSettings.Ch2Default.Input;

      SelectedDbStep = Config.AudTestProtocol.SpeechSettings.dBStep;

      SpeechTestType = Config.AudTestProtocol.SpeechSettings.TestType;

    }

    #endregion Init
  }
}
