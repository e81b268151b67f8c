/*
 * Backs the tone audiometry settings page. Most bindable properties mirror one field of
 * ActiveConfig.AudTestProtocol.ToneSettings and write changes straight back to it, while
 * Initialize seeds them from AppSupport.Instance.Config. The constructor builds the commands and
 * the fixed frequency lists, subscribes to ReloadConfigMessage and queues Initialize on the UI
 * dispatcher; a reload message reruns the same seeding. Radio-style choices arrive through
 * SelectedListBoxItem, whose item Name selects a view mode, start frequency, signal, masking or
 * auto-frequency setting. The auto-frequency editor keeps an ordered list of FrequencyItem copies.
 * Two commands capture list-box selections, and the add, remove and move commands consume them and
 * then assign a new collection, so its setter rewrites the stored frequency list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using AudioStarProConfigApp.Events.EventClasses;
using AudioStarProConfigApp.Helpers;
using ConfigBase.Logging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using NLog;
using ShelbyConfigData;
using InputType = ShelbyConfigData.InputType;

#pragma warning disable IDE1006

namespace AudioStarProConfigApp.ViewModel
{
	public class AudiometryToneViewModel : ViewModelBase
    {
		// ReSharper disable StringLiteralTypo
		private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(AudiometryToneViewModel));

		#region Properties

		/// <summary>
		/// Order matters here: autoHzFrequencies and SelectedAutoHzFrequencies are created before
		/// Initialize is queued. Initialize clears the first, and the remove command and
		/// IsMoveFrequencyUpDownEnabled read Count on the second.
		/// </summary>
		public AudiometryToneViewModel()
		{
			log.Info("AudiometryToneViewModel constructor");
			// The add command takes a two-element list of list boxes: the available list first and
			// the chosen list second.
			AddFrequencyCommand = new RelayCommand<List<ListBox>>(OnAddSelectedFrequenciesCommand);
			RemoveFrequencyCommand = new RelayCommand(OnRemoveFrequencyCommand);
			AddAllFrequenciesCommand = new RelayCommand(OnAddAllFrequenciesCommand);
			RemoveAllFrequenciesCommand = new RelayCommand(OnRemoveAllFrequenciesCommand);
			MoveFrequencyUpCommand = new RelayCommand<ListBox>(OnMoveFrequencyUpCommand);
			MoveFrequencyDownCommand = new RelayCommand<ListBox>(OnMoveFrequencyDownCommand);

			SelectedAvailableAutoHzFrequenciesCommand = new RelayCommand<IList>(OnSelectedAvailableAutoHzFrequenciesCommand);
			SelectedAutoHzFrequenciesCommand = new RelayCommand<IList>(OnSelectedAutoHzFrequenciesCommand);
			SelectedAutoHzFrequencies = new ObservableCollection<AudiometryToneViewModel.FrequencyItem>();
			
			// Each ReloadConfigMessage reruns Initialize through ReloadConfig, so the page rereads
			// its settings from Config.
			Messenger.Default.Register<ReloadConfigMessage>(this, ReloadConfig);
			
			StandardRangeFrequencies = new ObservableCollection<int>
			{
				125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000
			};

			FullRangeFrequencies = new ObservableCollection<int>
			{
				125, 250, 500, 750, 1000, 1500, 2000, 3000, 4000, 6000, 8000, 9000, 10000, 11200, 12500, 14000, 16000
			};

			HighRangeFrequencies = new ObservableCollection<int>
			{
				8000, 9000, 10000, 11200, 12500, 14000, 16000
			};
			
			// Holds 19 items: every FullRangeFrequencies value plus 18000 and 20000. The add-all
			// command appends copies of every one.
			AllAutoHzFrequencies = new ObservableCollection<FrequencyItem>
			{
				new FrequencyItem(125), new FrequencyItem(250), new FrequencyItem(500), new FrequencyItem(750), 
				new FrequencyItem(1000), new FrequencyItem(1500), new FrequencyItem(2000), new FrequencyItem(3000), 
				new FrequencyItem(4000), new FrequencyItem(6000), new FrequencyItem(8000), new FrequencyItem(9000),
				new FrequencyItem(10000), new FrequencyItem(11200), new FrequencyItem(12500), new FrequencyItem(14000), 
				new FrequencyItem(16000), new FrequencyItem(18000), new FrequencyItem(20000)
			};

			autoHzFrequencies = new ObservableCollection<FrequencyItem>();

			// -1 means no row is chosen in the auto-frequency list. In that case the add command
			// appends at the end and the move commands do nothing.
			selectedFreqsSelectedIndex = -1;

			RangeTypes = new ObservableCollection<RangeType>
			{
				RangeType.Full, RangeType.High, RangeType.Standard
			};
			
			// Initialize runs asynchronously on the UI dispatcher, so right after construction the
			// properties still hold their defaults.
			DispatcherHelper.RunAsync(Initialize);
			
			// add some dummy test data
			if (IsInDesignModeStatic)
			{
				IsAsp = true;
			}
	}

		//instance variables

		private ListBoxItem selectedListBoxItem;
		/// <summary>
		/// These backing fields are static, so every instance of this view model reads and writes
		/// the same values.
		/// </summary>
		private static ToneViewModeType viewMode;
		private static bool isAudiogram;
		private static bool isTable;

		private RangeType selectedRangeType;
		private static int selectedDbStep;
		/// <summary>
		/// Stays null until Initialize fills it from fullStimuli.
		/// </summary>
		private ObservableCollection<InputType> channel1Stimuli;
		private InputType selectedChannel1Stimulus;
		private ObservableCollection<InputType> channel2Stimuli;
		private InputType selectedChannel2Stimulus;

		private static ToneSignalType defaultSignal;
		private static bool isFmPulsed;
		private static bool isFm;
		private static bool isPedNoise;
		private static bool isPedNPulsed;
		private static bool isPulsed;
		/// <summary>
		/// Static initializers run in textual order, and isPulsed is still false at this point, so
		/// isSteady starts true. The same holds for disallowMaskedUnmaskedCohabit and isNotAutoHz
		/// below.
		/// </summary>
		private static bool isSteady = !isPulsed;

		private static bool allowMaskedUnmaskedCohabit;
		private static bool disallowMaskedUnmaskedCohabit = !allowMaskedUnmaskedCohabit;

		private static bool doAutoFreq;
		private static bool isAutoHz;
		private static bool isNotAutoHz = !isAutoHz;
		private ObservableCollection<FrequencyItem> autoHzFrequencies;
		private int selectedFreqsSelectedIndex;


		//collections

		private static readonly ObservableCollection<InputType> fullStimuli = new ObservableCollection<InputType>
		{
			InputType.Tone, InputType.Monaural, InputType.TwoTonePulsed, InputType.Warble, InputType.Headphone, InputType.PassthroughIAR
		};

		public IEnumerable<int> DbSteps { get; } = new ObservableCollection<int> {1, 2, 5};

		/// <summary>
		/// Pairs a frequency with a fresh Guid, so two entries with the same Hz remain distinct
		/// objects for selection and for Except.
		/// </summary>
		public class FrequencyItem
		{
			public FrequencyItem(int frequency)
			{
				Frequency = frequency;
				Id = Guid.NewGuid();
			}

			public int Frequency { get; }
			private Guid Id { get; }

			/// <summary>
			/// Each instance gets its own Guid, so two items are equal only when they share that
			/// Guid. Calling new FrequencyItem(1000) twice gives two unequal items.
			/// </summary>
			public override bool Equals(object obj)
			{
				var other = obj as FrequencyItem;
				if(other != null)
					return Frequency == other.Frequency && Id == other.Id;
				else
					return false;
			}

			public override int GetHashCode()
			{
				unchecked
				{
					// unchecked lets the multiply wrap instead of throwing in a checked build. For
					// example, 1000 * 397 = 397000, which is then XORed with the Guid hash.
					return (Frequency * 397) ^ Id.GetHashCode();
				}
			}

			public override string ToString() => Frequency.ToString();
		}

		//AutoHz methods and Frequencies

		private ObservableCollection<FrequencyItem> AvailableAutoHzFrequencies { get; set; }
		public ObservableCollection<FrequencyItem> AllAutoHzFrequencies { get; set; }

		public ObservableCollection<FrequencyItem> AutoHzFrequencies
		{
			get => autoHzFrequencies;
			set
			{
				// Set returns true only when a different collection reference is assigned, and
				// only then is the frequency list written to ActiveConfig. Adding to or moving
				// within the current collection never reaches this code, which is why the commands
				// build a new collection.
				if(Set(ref autoHzFrequencies, value))
				{
					ActiveConfig.AudTestProtocol.ToneSettings.AutoFrequency.AutoFrequencyList = autoHzFrequencies.Select(s => s.Frequency)
						.ToList();
				}
			}
		}

		/// <summary>
		/// Holds the rows currently highlighted in the chosen list.
		/// OnSelectedAutoHzFrequenciesCommand replaces it, and it starts out as the empty
		/// collection made in the constructor.
		/// </summary>
		private ObservableCollection<FrequencyItem> SelectedAutoHzFrequencies { get; set; }
		
		public int SelectedFreqsSelectedIndex
		{
			get => selectedFreqsSelectedIndex;

			set => Set(ref selectedFreqsSelectedIndex, value);
		}

		/// <summary>
		/// True only when exactly one row is highlighted. The selection command raises this name so
		/// the binding rereads it.
		/// </summary>
		public bool IsMoveFrequencyUpDownEnabled => SelectedAutoHzFrequencies.Count == 1;

		// ReSharper restore StringLiteralTypo
		
		public ListBoxItem SelectedListBoxItem
		{
			get => selectedListBoxItem;
			set
			{
				// A null selection is ignored, so the last stored item stays in place.
				if(value == null)
					return;

				selectedListBoxItem = value;
				// Cases match the item's Name. Any other name is stored without changing a
				// setting. The signal cases write ActiveConfig directly and leave the Is... flags
				// unchanged.
				switch(value.Name)
				{
					case "Audiogram":
						SetViewMode(ToneViewModeType.Audiogram);
						break;
					case "Table":
						SetViewMode(ToneViewModeType.Table);
						break;
					case "Standard":
						// Reads the current start frequency from ActiveConfig and writes it back
						// through the property, which raises a change so the bound list shows it.
						SelectedStandardFrequency = GetStartFrequency(RangeType.Standard, ActiveConfig);
						break;
					case "Full":
						SelectedFullFrequency = GetStartFrequency(RangeType.Full, ActiveConfig);
						break;
					case "High":
						SelectedHighFrequency = GetStartFrequency(RangeType.High, ActiveConfig);
						break;
					case "Tone":
						ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.Signal = ToneSignalType.Steady;
						ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.IsPulsed = false;
						break;
					case "Fm":
						ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.Signal = ToneSignalType.Fm;
						ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.IsPulsed = false;
						break;
					case "Pulsed":
						ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.Signal = ToneSignalType.Steady;
						ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.IsPulsed = true;
						break;
					case "FmPulsed":
						ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.Signal = ToneSignalType.Fm;
						ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.IsPulsed = true;
						break;
					case "PedNoise":
						ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.Signal = ToneSignalType.PEDNoise;
						ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.IsPulsed = false;
						break;
					case "PedNPulsed":
						ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.Signal = ToneSignalType.PEDNoise;
						ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.IsPulsed = true;
						break;
					case "MaskingReplacesUnmasked":
						SetMasking(true);
						break;
					case "MaskingDisplaysBoth":
						SetMasking(false);
						break;
					case "Yes":
						SetAutoFreq(true);
						break;
					case "No":
						SetAutoFreq(false);
						break;
				}
			}
		}
        #endregion
        #region Icommands

            public ICommand SelectedAvailableAutoHzFrequenciesCommand { get; set; }
			public ICommand SelectedAutoHzFrequenciesCommand { get; set; }
			public ICommand AddFrequencyCommand { get; set; }
			public ICommand RemoveFrequencyCommand { get; set; }
			public ICommand AddAllFrequenciesCommand { get; set; }
			public ICommand RemoveAllFrequenciesCommand { get; set; }
			public ICommand MoveFrequencyUpCommand { get; set; }
			public ICommand MoveFrequencyDownCommand { get; set; }

			#endregion
			
			/// <summary>
			/// Captures the rows highlighted in the available list; the add command consumes them
			/// later.
			/// </summary>
			private void OnSelectedAvailableAutoHzFrequenciesCommand(IList obj)
			{
				log.Info("OnSelectedAvailableAutoHzFrequenciesCommand method");
				AvailableAutoHzFrequencies = new ObservableCollection<FrequencyItem>(obj.Cast<FrequencyItem>());
			}

			private void OnAddSelectedFrequenciesCommand(List<ListBox> frequencyListBoxes)
			{
				var lbAvailable = frequencyListBoxes[0];
				var lbSelected = frequencyListBoxes[1];

				log.Info("OnAddSelectedFrequenciesCommand method");

				// Nothing is added until the available list has reported a selection. Before the
				// first one the property is null.
				if(AvailableAutoHzFrequencies == null || AvailableAutoHzFrequencies.Count <= 0)
					return;

				var idx = new int();
				
				var l = AutoHzFrequencies.ToList();

				// The insert point is the end of the list when no row is chosen, otherwise the
				// position right after the chosen row.
				if (SelectedFreqsSelectedIndex == -1)
				{
					idx = l.Count;
				}
				else
				{
					idx = SelectedFreqsSelectedIndex + 1;
				}
				foreach(var item in AvailableAutoHzFrequencies)
				{
					// Copies get new Guids, so the same frequency can appear more than once.
					// Trace: with list [1000, 2000, 4000], chosen index 0 and available [250,
					// 500], items are inserted at 1 and 2, idx ends at 3, and the result is [1000,
					// 250, 500, 2000, 4000].
					l.Insert(idx++, new FrequencyItem(item.Frequency));
				}
				
				// Assigning a new collection makes the setter write the new list to ActiveConfig.
				AutoHzFrequencies = new ObservableCollection<FrequencyItem>(l);

				lbAvailable.SelectedItems.Clear();

				// idx - 1 is the last inserted row. In the trace above it is 2, the 500 entry,
				// which becomes the chosen row and is scrolled into view. With no chosen row in a
				// three-item list, the two inserts go to 3 and 4, and 4 is chosen.
				SelectedFreqsSelectedIndex = idx = idx - 1;
				
				var item2 = AutoHzFrequencies[idx];
				lbSelected.ScrollIntoView(item2);
			}

			/// <summary>
			/// Swaps the chosen row with the one below. Nothing moves when no row is chosen, when
			/// the list has one entry, or when the row is last (index 3 of 4 gives 4, past the
			/// end). The list box gets focus back in every case.
			/// </summary>
			private void OnMoveFrequencyDownCommand(ListBox lb)
			{
				log.Info("OnMoveFrequencyDownCommand method");

				//An (could be a multi-select) item in the element SelectedFrequency listbox has been selected
                
				if(SelectedFreqsSelectedIndex != -1)
				{
					if(AutoHzFrequencies.Count > 1)
					{
						var index = SelectedFreqsSelectedIndex + 1;
						if(index <= AutoHzFrequencies.Count - 1)
						{
							AutoHzFrequencies.Move(SelectedFreqsSelectedIndex, index); //the base collection needs to be updated
							// A new collection is assigned so the setter fires and the stored
							// frequency list takes the new order.
							AutoHzFrequencies = new ObservableCollection<FrequencyItem>(AutoHzFrequencies.ToList());

							lb.SelectedIndex = index; //needed for highlighting next item, otherwise 1st item returned
							lb.ScrollIntoView(lb.SelectedItem);
						}
					}
				}

				lb.Focus();
			}

			/// <summary>
			/// Mirrors the move down command in the other direction: row 0 gives -1, so nothing
			/// moves.
			/// </summary>
			private void OnMoveFrequencyUpCommand(ListBox lb)
			{
				log.Info("OnMoveFrequencyUpCommand method");

				//An (could be a multi-select) item in the element SelectedFrequency listbox has been selected.

				if(SelectedFreqsSelectedIndex != -1)
				{
					if(AutoHzFrequencies.Count > 1)
					{
						var index = SelectedFreqsSelectedIndex - 1;
						if(index >= 0)
						{
							AutoHzFrequencies.Move(SelectedFreqsSelectedIndex, index); //the base collection needs to be updated
							AutoHzFrequencies = new ObservableCollection<FrequencyItem>(AutoHzFrequencies.ToList());

							lb.SelectedIndex = index; //needed for highlighting next item, otherwise 1st item returned
							lb.ScrollIntoView(lb.SelectedItem);
						}
					}
				}
				
				lb.Focus();
			}

			private void OnSelectedAutoHzFrequenciesCommand(IList obj)
			{
				log.Info("OnSelectedAutoHzFrequenciesCommand method");
				
				var l = obj.Cast<FrequencyItem>();
				// The selection is copied into a new collection, so later changes to the list
				// box's own list do not alter it.
				SelectedAutoHzFrequencies = new ObservableCollection<FrequencyItem>(l.ToList());
				RaisePropertyChanged("IsMoveFrequencyUpDownEnabled");
			}

			/// <summary>
			/// The collection is replaced only when it has entries, so an already empty list leaves
			/// ActiveConfig untouched.
			/// </summary>
			private void OnRemoveAllFrequenciesCommand()
			{
				log.Info("OnRemoveAllFrequenciesCommand method");

				// Not that the listbox supports EXTENDED select mode, it is easy to delete everything in the list
				if(AutoHzFrequencies.Count > 0)
				{
					AutoHzFrequencies = new ObservableCollection<FrequencyItem>();
				}
			}

			/// <summary>
			/// Appends copies of all 19 frequencies at the end, ignoring the chosen row. Entries
			/// already present are kept, so duplicates result.
			/// </summary>
			private void OnAddAllFrequenciesCommand()
			{
				log.Info("OnAddAllFrequenciesCommand method");

				if(AllAutoHzFrequencies.Count <= 0)
					return;

				var l = AutoHzFrequencies.ToList();
				foreach(var item in AllAutoHzFrequencies)
				{
					l.Add(new FrequencyItem(item.Frequency));
				}

				AutoHzFrequencies = new ObservableCollection<FrequencyItem>(l);
			}

			public void OnRemoveFrequencyCommand()
			{
				log.Info("OnRemoveFrequencyCommand method");

				// Except matches through FrequencyItem.Equals, that is by Guid, so only the
				// highlighted instances are removed: in [1000a, 2000, 1000b], removing 1000a keeps
				// 1000b. Except also drops repeats, but each Guid is unique, so no entries
				// collapse.
				if(SelectedAutoHzFrequencies.Count <= 0)
					return;
				
				// remove the selected few
				var l = AutoHzFrequencies.Except(SelectedAutoHzFrequencies).ToList();
				AutoHzFrequencies = new ObservableCollection<FrequencyItem>(l);
			}

		/// <summary>
		/// Stores the mode in the shared field with broadcast off and writes it to ActiveConfig. It
		/// then sets the flag for the chosen mode true and the other false; a mode other than these
		/// two clears both.
		/// </summary>
		private void SetViewMode(ToneViewModeType tvmt)
		{
			log.Info("SetViewMode method");
			Set(ref viewMode, tvmt, false);
			ActiveConfig.AudTestProtocol.ToneSettings.ViewMode = tvmt;
			IsAudiogram = viewMode == ToneViewModeType.Audiogram;
			IsTable = viewMode == ToneViewModeType.Table;
		}

		public bool IsAudiogram
		{
			get => isAudiogram;
			set => Set(ref isAudiogram, value);
		}

		public bool IsTable
		{
			get => isTable;
			set => Set(ref isTable, value);
		}

		/// <summary>
		/// Turns on only the flag for the new signal and leaves the others as they were. A signal
		/// outside Steady, Fm and PEDNoise throws after ActiveConfig has already been written.
		/// Initialize follows this call with SetIsPulsed, which reads defaultSignal and recomputes
		/// all six flags.
		/// </summary>
		private void SetDefaultSignal(ToneSignalType tst)
		{
			log.Info("SetDefaultSignal method");
			Set(ref defaultSignal, tst, false);

			ActiveConfig.AudTestProtocol.ToneSettings.DefaultSignal.Signal = tst;
			switch(defaultSignal)
			{
				case ToneSignalType.Steady:
					IsSteady = true;
					break;
				case ToneSignalType.Fm:
					IsFm = true;
					break;
				case ToneSignalType.PEDNoise:
					IsPedNoise = true;
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
		
		public ObservableCollection<int> StandardRangeFrequencies  { get; set; }
		public ObservableCollection<int> FullRangeFrequencies { get; set; }
		public ObservableCollection<int> HighRangeFrequencies { get; set; }

		public ObservableCollection<RangeType> RangeTypes { get;  set; }

		public RangeType SelectedRangeType
		{
			get => selectedRangeType;
			set
			{
				// ActiveConfig is written only when the value differs from the one held.
				if (Set(ref selectedRangeType, value))
					ActiveConfig.AudTestProtocol.ToneSettings.Range = value;
			}
		}

		public int SelectedStandardFrequency
		{
			// This property has no backing field; it reads and writes ActiveConfig's
			// StartFrequency, so the change is raised on every set, even when the value is
			// unchanged.
			get => StdStartFrequency;
			set
			{
				StdStartFrequency = value;
				RaisePropertyChanged("SelectedStandardFrequency");
			}
		}

		public int SelectedFullFrequency
		{
			get => FullStartFrequency;
			set
			{
				FullStartFrequency = value;
				RaisePropertyChanged("SelectedFullFrequency");
			}
		}

		public int SelectedHighFrequency
		{
			get => HighStartFrequency;
			set
			{
				HighStartFrequency = value;
				RaisePropertyChanged("SelectedHighFrequency");
			}
		}

		private static int StdStartFrequency
		{
			get => ActiveConfig.AudTestProtocol.ToneSettings.StartFrequency.StandardHz;
			set => ActiveConfig.AudTestProtocol.ToneSettings.StartFrequency.StandardHz = value;
		}

		private static int FullStartFrequency
		{
			get => ActiveConfig.AudTestProtocol.ToneSettings.StartFrequency.FullHz;
			set => ActiveConfig.AudTestProtocol.ToneSettings.StartFrequency.FullHz = value;
		}

		private static int HighStartFrequency
		{
			get => ActiveConfig.AudTestProtocol.ToneSettings.StartFrequency.HighHz;
			set => ActiveConfig.AudTestProtocol.ToneSettings.StartFrequency.HighHz = value;
		}

		/// <summary>
		/// Returns -1 when config is null. Standard, and any value other than Full or High, falls
		/// through to the standard start frequency.
		/// </summary>
		private static int GetStartFrequency(RangeType range, GsiAudConfiguration config)
		{
			log.Info("GetStartFrequency method");
			if(config == null)
				return -1;
			switch(range)
			{
				case RangeType.Full:
					return config.AudTestProtocol.ToneSettings.StartFrequency.FullHz;
				case RangeType.High:
					return config.AudTestProtocol.ToneSettings.StartFrequency.HighHz;
				default:
					return config.AudTestProtocol.ToneSettings.StartFrequency.StandardHz;
			}
		}

		public int SelectedDbStep
		{
			get => selectedDbStep;
			set
			{
				// The field is static and only a change writes ActiveConfig, so setting the same
				// step again, even from another instance, leaves ActiveConfig as it is.
				if (Set(ref selectedDbStep, value))
					ActiveConfig.AudTestProtocol.ToneSettings.dBStep = value;
			}
		}

		public ObservableCollection<InputType> Channel1Stimuli => channel1Stimuli;

		public InputType SelectedChannel1Stimulus
		{
			get => selectedChannel1Stimulus;
			set
			{
				// Raising Channel2Stimuli makes the binding rebuild that list without the channel
				// 1 choice.
				if(Set(ref selectedChannel1Stimulus, value))
				{
					ActiveConfig.AudTestProtocol.ToneSettings.Ch1Default.Input = value;
					RaisePropertyChanged("Channel2Stimuli");
				}
			}
		}
		
		public ObservableCollection<InputType> Channel2Stimuli
		{
			get
			{
				// The list is built fresh from the six full stimuli on every read. If channel 1 is
				// TwoTonePulsed or Warble, that entry is removed; Warble, for example, leaves
				// Tone, Monaural, TwoTonePulsed, Headphone and PassthroughIAR.
				channel2Stimuli = new ObservableCollection<InputType>(fullStimuli);

				if(SelectedChannel1Stimulus == InputType.TwoTonePulsed)
				{
					var idx = channel2Stimuli.IndexOf(InputType.TwoTonePulsed);
					channel2Stimuli.RemoveAt(idx);
				}
				else if(SelectedChannel1Stimulus == InputType.Warble)
				{
					var idx = channel2Stimuli.IndexOf(InputType.Warble);
					channel2Stimuli.RemoveAt(idx);
				}

				return channel2Stimuli;
			
			}
		}

		public InputType SelectedChannel2Stimulus
		{
			get => selectedChannel2Stimulus;
			set
			{
				if (Set(ref selectedChannel2Stimulus, value))
				{
					ActiveConfig.AudTestProtocol.ToneSettings.Ch2Default.Input = value;
					RaisePropertyChanged("Channel1Stimuli");
				}
			}
		}

		/// <summary>
		/// Reads defaultSignal, so it must run after SetDefaultSignal; calling it the other way
		/// round would set flags for the previous signal.
		/// </summary>
		private void SetIsPulsed(bool b)
		{
			log.Info("SetIsPulsed method");

			// One flag per pair of signal and pulsing, so the page shows only the stored choice.
			IsSteady = defaultSignal == ToneSignalType.Steady && !b;
			IsPulsed = defaultSignal == ToneSignalType.Steady && b;
			IsFm = defaultSignal == ToneSignalType.Fm && !b;
			IsFmPulsed = defaultSignal == ToneSignalType.Fm && b;
			IsPedNoise = defaultSignal == ToneSignalType.PEDNoise && !b;
			IsPedNPulsed = defaultSignal == ToneSignalType.PEDNoise && b;
		}

		public bool IsFmPulsed
		{
			get => isFmPulsed;
			set => Set(ref isFmPulsed, value);
		}

		public bool IsFm
		{
			get => isFm;
			set => Set(ref isFm, value);
		}

		public bool IsPedNoise
		{
			get => isPedNoise;
			set => Set(ref isPedNoise, value);
		}

		public bool IsPedNPulsed
		{
			get => isPedNPulsed;
			set => Set(ref isPedNPulsed, value);
		}

		public bool IsPulsed
		{
			get => isPulsed;
			set => Set(ref isPulsed, value);
		}

		public bool IsSteady
		{
			get => isSteady;
			set => Set(ref isSteady, value);
		}

		private void SetMasking(bool b)
		{
			log.Info("SetMasking method");
			
			// Both setters write the same value b to ActiveConfig, because the second one stores
			// the negation of !b.
			AllowMaskedUnmaskedCohabit= b;
			DisallowMaskedUnmaskedCohabit = !b;
		}

		public bool AllowMaskedUnmaskedCohabit
		{
			get => allowMaskedUnmaskedCohabit;
			set
			{
				// Unlike the Set-guarded setters, this one writes ActiveConfig even when the value
				// is unchanged.
				Set(ref allowMaskedUnmaskedCohabit, value);
				ActiveConfig.AudTestProtocol.ToneSettings.AllowMaskedUnmaskedCohabit = value;
			}
		}

		public bool DisallowMaskedUnmaskedCohabit
		{
			get => disallowMaskedUnmaskedCohabit;
			set
			{
				Set(ref disallowMaskedUnmaskedCohabit, value);
				ActiveConfig.AudTestProtocol.ToneSettings.AllowMaskedUnmaskedCohabit = !value; 
			}
		}

		private void SetAutoFreq(bool b)
		{
			log.Info("SetAutoFreq method");
			// Broadcast is off. IsAutoHz writes DoAutoFreq to ActiveConfig again, while
			// IsNotAutoHz only updates its own flag.
			Set(ref doAutoFreq, b, false);
			ActiveConfig.AudTestProtocol.ToneSettings.AutoFrequency.DoAutoFreq = b;
			IsAutoHz = doAutoFreq;
			IsNotAutoHz = !doAutoFreq;
		}

		public bool IsAutoHz
		{
			get => isAutoHz;
			set
			{
				Set(ref isAutoHz, value);
				ActiveConfig.AudTestProtocol.ToneSettings.AutoFrequency.DoAutoFreq = value;
			} 
		}

		public bool IsNotAutoHz
		{
			get => isNotAutoHz;
			set => Set(ref isNotAutoHz, value);
		}

		/// <summary>
		/// Calls Initialize directly rather than through the dispatcher, then sets the three start
		/// frequencies from Config once more.
		/// </summary>
		private void ReloadConfig(ReloadConfigMessage obj)
		{
			log.Info("ReloadConfig method");
			Initialize();
			SelectedStandardFrequency = GetStartFrequency(RangeType.Standard, Config);
			SelectedFullFrequency = GetStartFrequency(RangeType.Full, Config);
			SelectedHighFrequency = GetStartFrequency(RangeType.High, Config);
		}

		/// <summary>
		/// Config is the source that Initialize and ReloadConfig read; ActiveConfig is where the
		/// setters and commands write.
		/// </summary>
		private static GsiAudConfiguration Config => AppSupport.Instance.Config;
		private static GsiAudConfiguration ActiveConfig => AppSupport.Instance.ActiveConfig;

		private bool IsAsp { get; set; }

		/// <summary>
		/// Copies settings from Config into the properties, whose setters push them into
		/// ActiveConfig. Set-guarded setters write only when the value differs from the one held,
		/// and the static fields keep their values between instances.
		/// </summary>
		private void Initialize()
		{
			log.Info("Initialize method");
			
			IsAsp = AppSupport.Instance.IsAsp;

			SetViewMode(Config.AudTestProtocol.ToneSettings.ViewMode);
			
			SelectedRangeType = Config.AudTestProtocol.ToneSettings.Range;
			
			SetDefaultSignal(Config.AudTestProtocol.ToneSettings.DefaultSignal.Signal);
			SetIsPulsed(Config.AudTestProtocol.ToneSettings.DefaultSignal.IsPulsed);

			SetMasking(Config.AudTestProtocol.ToneSettings.AllowMaskedUnmaskedCohabit);
			SetAutoFreq(Config.AudTestProtocol.ToneSettings.AutoFrequency.DoAutoFreq);

			SelectedDbStep = Config.AudTestProtocol.ToneSettings.dBStep;

			// Channel1Stimuli is filled only here, from the same six stimuli that Channel2Stimuli
			// starts from.
			channel1Stimuli = new ObservableCollection<InputType>(fullStimuli);

			SelectedChannel1Stimulus = Config.AudTestProtocol.ToneSettings.Ch1Default.Input;
			SelectedChannel2Stimulus = Config.AudTestProtocol.ToneSettings.Ch2Default.Input;

			StdStartFrequency = Config.AudTestProtocol.ToneSettings.StartFrequency.StandardHz;
			FullStartFrequency = Config.AudTestProtocol.ToneSettings.StartFrequency.FullHz;
			HighStartFrequency = Config.AudTestProtocol.ToneSettings.StartFrequency.HighHz;

			// These read Config again and pass through the Selected... setters, so change notices
			// reach the bound frequency lists.
			SelectedStandardFrequency = GetStartFrequency(RangeType.Standard, Config);
			SelectedFullFrequency = GetStartFrequency(RangeType.Full, Config);
			SelectedHighFrequency = GetStartFrequency(RangeType.High, Config);
			
			// Clear and Add change the current collection in place, so the setter does not run and
			// ActiveConfig's list is not rewritten in this branch.
			AutoHzFrequencies.Clear();
			if(Config.AudTestProtocol.ToneSettings.AutoFrequency.AutoFrequencyList.Count > 0)
			{
				foreach(var item in Config.AudTestProtocol.ToneSettings.AutoFrequency.AutoFrequencyList)
				{
					AutoHzFrequencies.Add(new FrequencyItem(item));
				}
			}
			else
			{
				// An empty stored list is replaced by seven defaults through the setter, which
				// writes them to ActiveConfig. 1000 appears twice, as two distinct items.
				AutoHzFrequencies = new ObservableCollection<FrequencyItem>()
				{
					new FrequencyItem(1000), new FrequencyItem(2000), new FrequencyItem(4000), new FrequencyItem(8000)
					, new FrequencyItem(500), new FrequencyItem(250), new FrequencyItem(1000)
				};
			}
			
			// The backing field is set directly, so no change notice is raised for the index.
			selectedFreqsSelectedIndex = -1;

		}
	}
}
