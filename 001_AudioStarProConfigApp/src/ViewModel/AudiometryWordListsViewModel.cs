/*
 * Runs the speech word list settings screen, which holds three lists: the instrument's internal
 * word lists, the external CD names the user types in, and favourites made of a CD, a track and a
 * test type. Initialize reads everything from Config. It runs once from the constructor and again
 * on each ReloadConfigMessage. Every edit after that is written into ActiveConfig. Favourites are
 * held twice, as the FavoriteWordLists screen collection and as ActiveConfig's WordListFavorites
 * list, and each favourite command keeps the two in step. Deleting internal word lists runs on a
 * background task over a device connection, between a StartOperation and a StopOperation event,
 * and the screen lists change only after the device reports success.
 */
using AudioStarProConfigApp.Device;
using AudioStarProConfigApp.Events.EventClasses;
using AudioStarProConfigApp.Helpers;
using ConfigBase;
using ConfigBase.Events;
using ConfigBase.Logging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Ixtador.Spirit.ClinicInformation.Interface;
using Ixtador.Wpf.Properties;
using ZALNERO.Common.CommonTools.CollectionTools;
using NLog;
using ShelbyConfigData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AudioStarProConfigApp.ViewModel
{
    /// <summary>
    /// View model bound to the word list screen. Its commands receive WPF controls such as TextBox,
    /// ListBox and DataGrid as parameters, and it reads and writes the configurations held by
    /// AppSupport.Instance.
    /// </summary>
    public class AudiometryWordListsViewModel : ViewModelBase
    {
        #region Constructor
        /// <summary>
        /// The collections are created before Initialize runs, because Initialize calls Clear and
        /// Add on them. Without them it would throw a NullReferenceException.
        /// </summary>
        public AudiometryWordListsViewModel()
        {
            log.Info("AudiometryWordListsViewModel constructor");
            SelectedInternalWordlistsCommand = new RelayCommand<IList>(OnSelectedInternalWordlistsCommand);
            DeleteSelectedInternalWordlistsCommand = new RelayCommand(OnDeleteSelectedInternalWordlistsCommand);
            DeleteSelectedExternalWordListCommand = new RelayCommand<System.Windows.Controls.TextBox>(OnDeleteSelectedExternalWordlistCommand);
            EnterExternalWordListCommand = new RelayCommand<System.Windows.Controls.TextBox>(OnEnterExternalWordListCommand);
            ExternalCdTextBoxSelectionChangedCommand = new RelayCommand<RoutedEventArgs>(OnExternalCdTextBoxSelectionChangedCommand);
            AddFavoriteCommand = new RelayCommand<System.Windows.Controls.ListBox>(OnAddFavoriteCommand);
            MoveUpCommand = new RelayCommand<System.Windows.Controls.DataGrid>(OnMoveUpCommand);
            MoveDownCommand = new RelayCommand<System.Windows.Controls.DataGrid>(OnMoveDownCommand);
            DeleteWordListFavCommand = new RelayCommand(OnDeleteWordListFavCommand);
            ClearListCommand = new RelayCommand(OnClearListCommand);

            // externalWordLists, cdTracks and selectedCdTracks are created at their field
            // declarations. These three are created here. All six must exist before Initialize.
            favoriteWordLists = new ObservableCollection<SpeechFavoriteTypeFavorite>();
            selectedFavorites = new ObservableCollection<SpeechFavoriteTypeFavorite>();
            CdList = new ObservableCollection<string>();

            // Each ReloadConfigMessage reruns Initialize. That discards any screen state not taken
            // from Config and rebuilds ActiveConfig's favourite list.
            Messenger.Default.Register<ReloadConfigMessage>(this, ReloadConfig);

            Initialize();
        }

        #endregion

        #region Member Variables

        private ObservableCollection<string> externalWordLists = new ObservableCollection<string>();
        /// <summary>
        /// -1 means nothing is selected. The index setter treats -1 as the case that disables the
        /// delete button and leaves the text box alone.
        /// </summary>
        private int selectedExternalWordListIndex = -1;
        private ListBoxItem selectedListBoxItem;
        /// <summary>
        /// Set only by the SelectedCdItem setter and read by OnAddFavoriteCommand. When true,
        /// favourites are added with the default test type and the check boxes are ignored.
        /// </summary>
        private bool doesNotRequireTest;

        private bool isSrtChecked;
        private bool isSrtEnabled;

        private bool isSdtChecked;
        private bool isSdtEnabled;

        private bool isWrsChecked;
        private bool isWrsEnabled;

        private bool isWrtChecked;
        private bool isWrtEnabled;

        private bool isCAPDChecked;
        private bool isCAPDEnabled;

        private bool isSrsChecked;
        private bool isSrsEnabled;

        private bool isMclChecked;
        private bool isMclEnabled;

        private bool isUclChecked;
        private bool isUclEnabled;

        /// <summary>
        /// Null until Initialize assigns a new collection.
        /// </summary>
        private ObservableCollection<string> internalWordLists;

        private string selectedExternalWordList;
        private bool isDeleteSelectedExternalWordListButtonEnabled;
        private bool isEnterWordListButtonEnabled;
        private ObservableCollection<string> cdList;
        private string selectedCdItem;
        private ObservableCollection<string> cdTracks = new ObservableCollection<string>();
        private ObservableCollection<string> selectedCdTracks = new ObservableCollection<string>();
        private ObservableCollection<SpeechFavoriteTypeFavorite> favoriteWordLists;
        private ObservableCollection<SpeechFavoriteTypeFavorite> selectedFavorites;
        private string externalCdTextBoxText;

        #endregion

        #region Public Properties

        /// <summary>
        /// Config is the source that Initialize reads. ActiveConfig is the target of every edit
        /// this screen makes.
        /// </summary>
        private static GsiAudConfiguration Config => AppSupport.Instance.Config;
        private static GsiAudConfiguration ActiveConfig => AppSupport.Instance.ActiveConfig;

        public ObservableCollection<string> InternalWordLists
        {
            get => internalWordLists;
            set => Set(ref internalWordLists, value);
        }

        /// <summary>
        /// Static, so every instance of this view model shares it. It is null until the first
        /// selection command arrives, and the delete command returns early while it is null.
        /// </summary>
        private static ObservableCollection<string> SelectedInternalWordLists { get; set; }

        
        public ObservableCollection<string> ExternalWordLists
        {
            get => externalWordLists;
            set => Set(ref externalWordLists, value);
        }

        public string SelectedExternalWordList
        {
            get => selectedExternalWordList;
            set
            {
                Set(ref selectedExternalWordList, value);
            }
        }

        /// <summary>
        /// Set returns false when the value is unchanged, so picking the index already selected
        /// does nothing. For example, choosing index 2 copies ExternalWordLists[2] into the text
        /// box, puts the caret at its end and focuses the box. Choosing -1 only disables the delete
        /// button.
        /// </summary>
        public int SelectedExternalWordListIndex
        {
            get => selectedExternalWordListIndex;
            set
            {
                if (!Set(ref selectedExternalWordListIndex, value)) return;
                IsDeleteSelectedExternalWordListButtonEnabled = value != -1;
                if (selectedExternalWordListIndex != -1)
                {
                    ExternalCdTextBoxText = ExternalWordLists[selectedExternalWordListIndex];
                    if (ExternalCdTextBox != null)
                    {
                        // With the caret at the end, typing extends the chosen name instead of
                        // inserting into it.
                        ExternalCdTextBox.CaretIndex = ExternalCdTextBoxText.Length;
                        ExternalCdTextBox.Focus();
                    }
                }
            }
        }

        public bool IsDeleteSelectedExternalWordListButtonEnabled
        {
            get => isDeleteSelectedExternalWordListButtonEnabled;
            set => Set(ref isDeleteSelectedExternalWordListButtonEnabled, value);
        }

        public string ExternalCdTextBoxText
        {
            get => externalCdTextBoxText;
            set => Set(ref externalCdTextBoxText, value);
        }

        public bool IsEnterWordListButtonEnabled
        {
            get => isEnterWordListButtonEnabled;
            set => Set(ref isEnterWordListButtonEnabled, value);
        }
        public Dictionary<string, List<string>> SpeechTracksByCd => AppSupport.Instance.SpeechTracksByCd;

        public ObservableCollection<string> CdList
        {
            get => cdList;
            set => Set(ref cdList, value);
        }
        /// <summary>
        /// Each change unticks all eight test boxes, so ticks chosen for the previous CD never
        /// carry over. A null value returns after the unticking and leaves the enabled states and
        /// doesNotRequireTest as they were.
        /// </summary>
        public string SelectedCdItem
        {
            get => selectedCdItem;
            set
            {
                if (Set(ref selectedCdItem, value))
                {
                    IsSrtChecked = IsSdtChecked = IsWrsChecked = IsWrtChecked = IsCAPDChecked = IsSrsChecked =
                        IsMclChecked = IsUclChecked = false;

                    if (selectedCdItem == null) return;

                    // "quicksin" or "bkb-sin" may appear anywhere in the name, case-insensitive, as
                    // in GetTestTypeNotRequired. Either one disables every test box and makes
                    // favourites be added with no test type.
                    if (selectedCdItem.ToLower().Contains("quicksin") || selectedCdItem.ToLower().Contains("bkb-sin"))
                    {
                        IsSrtEnabled = IsSdtEnabled = IsWrsEnabled = IsWrtEnabled = IsCAPDEnabled = IsSrsEnabled = IsMclEnabled = IsUclEnabled = false;
                        doesNotRequireTest = true;
                    }
                    else
                    {
                        IsSrtEnabled = IsSdtEnabled = IsWrsEnabled = IsWrtEnabled = IsCAPDEnabled = IsSrsEnabled = IsMclEnabled = IsUclEnabled = true;
                        doesNotRequireTest = false;
                    }
                }
            }
        }

        public ObservableCollection<string> CdTracks
        {
            get => cdTracks;
            set => Set(ref cdTracks, value);
        }

        /// <summary>
        /// Notifies IsAddFavoritesEnabled only when the whole collection is replaced. Items added
        /// to or removed from the same collection raise nothing here.
        /// </summary>
        public ObservableCollection<string> SelectedCdTracks
        {
            get => selectedCdTracks;
            set
            {
                Set(ref selectedCdTracks, value);
                RaisePropertyChanged("IsAddFavoritesEnabled");
            }
        }

        /// <summary>
        /// Each check setter also raises IsAddFavoritesEnabled, because that value depends on
        /// whether any box is ticked.
        /// </summary>
        public bool IsSrtChecked
        {
            get => isSrtChecked;
            set
            {
                Set(ref isSrtChecked, value);
                RaisePropertyChanged("IsAddFavoritesEnabled");
            }
        }

        public bool IsSdtChecked
        {
            get => isSdtChecked;
            set
            {
                Set(ref isSdtChecked, value);
                RaisePropertyChanged("IsAddFavoritesEnabled");
            }
        }

        public bool IsWrsChecked
        {
            get => isWrsChecked;
            set
            {
                Set(ref isWrsChecked, value);
                RaisePropertyChanged("IsAddFavoritesEnabled");
            }
        }

        public bool IsWrtChecked
        {
            get => isWrtChecked;
            set
            {
                Set(ref isWrtChecked, value);
                RaisePropertyChanged("IsAddFavoritesEnabled");
            }
        }

        public bool IsCAPDChecked
        {
            get => isCAPDChecked;
            set
            {
                Set(ref isCAPDChecked, value);
                RaisePropertyChanged("IsAddFavoritesEnabled");
            }
        }

        public bool IsSrsChecked
        {
            get => isSrsChecked;
            set
            {
                Set(ref isSrsChecked, value);
                RaisePropertyChanged("IsAddFavoritesEnabled");
            }
        }
        public bool IsMclChecked
        {
            get => isMclChecked;
            set
            {
                Set(ref isMclChecked, value);
                RaisePropertyChanged("IsAddFavoritesEnabled");
            }
        }

        public bool IsUclChecked
        {
            get => isUclChecked;
            set
            {
                Set(ref isUclChecked, value);
                RaisePropertyChanged("IsAddFavoritesEnabled");
            }
        }

        /// <summary>
        /// The eight enabled flags are only ever set together, by the SelectedCdItem setter. They
        /// are all true for a normal CD and all false for a QuickSIN or BKB-SIN one.
        /// </summary>
        public bool IsSrtEnabled
        {
            get => isSrtEnabled;
            set => Set(ref isSrtEnabled, value);
        }

        public bool IsSdtEnabled
        {
            get => isSdtEnabled;
            set => Set(ref isSdtEnabled, value);
        }

        public bool IsWrsEnabled
        {
            get => isWrsEnabled;
            set => Set(ref isWrsEnabled, value);
        }

        public bool IsWrtEnabled
        {
            get => isWrtEnabled;
            set => Set(ref isWrtEnabled, value);
        }

        public bool IsCAPDEnabled
        {
            get => isCAPDEnabled;
            set => Set(ref isCAPDEnabled, value);
        }

        public bool IsSrsEnabled
        {
            get => isSrsEnabled;
            set => Set(ref isSrsEnabled, value);
        }

        public bool IsMclEnabled
        {
            get => isMclEnabled;
            set => Set(ref isMclEnabled, value);
        }

        public bool IsUclEnabled
        {
            get => isUclEnabled;
            set => Set(ref isUclEnabled, value);
        }

        /// <summary>
        /// Needs at least one selected track, plus either a ticked box or a CD that takes no test
        /// type. For example, one track on a CD named "QuickSIN 1" with no box ticked gives true,
        /// while zero tracks gives false whatever is ticked. Because of short-circuiting,
        /// GetTestTypeNotRequired is reached only when no box is ticked.
        /// </summary>
        public bool IsAddFavoritesEnabled => selectedCdTracks.Count > 0 && (IsAnyTestTypeSelected || GetTestTypeNotRequired());

        /// <summary>
        /// Repeats the substring test from the SelectedCdItem setter on the current CD name instead
        /// of reading the doesNotRequireTest flag.
        /// </summary>
        private bool GetTestTypeNotRequired()
        {
            return selectedCdItem.ToLower().Contains("quicksin") || selectedCdItem.ToLower().Contains("bkb-sin");
        }

        private bool IsAnyTestTypeSelected => isSrtChecked || isSdtChecked || isWrsChecked || isWrtChecked || isCAPDChecked || isSrsChecked ||
                                              isMclChecked || isUclChecked;


        public ObservableCollection<SpeechFavoriteTypeFavorite> FavoriteWordLists
        {
            get => favoriteWordLists;
            set => Set(ref favoriteWordLists, value);
        }
        public ObservableCollection<SpeechFavoriteTypeFavorite> SelectedFavorites
        {
            get => selectedFavorites;
            set => Set(ref selectedFavorites, value);
        }

        /// <summary>
        /// Null assignments are ignored, so the last non-null item is kept.
        /// </summary>
        public ListBoxItem SelectedListBoxItem
        {
            get => selectedListBoxItem;
            set
            {
                if (value == null) return;
                selectedListBoxItem = value;
            }
        }
        public ICommand SelectedInternalWordlistsCommand { get; set; }
        public ICommand DeleteSelectedInternalWordlistsCommand { get; set; }
        public ICommand DeleteSelectedExternalWordListCommand { get; set; }
        public ICommand EditSelectedExternalWordListCommand { get; set; }
        public ICommand ReplaceSelectedExternalWordListCommand { get; set; }
        public ICommand EnterExternalWordListCommand { get; set; }
        public ICommand ExternalCdTextBoxSelectionChangedCommand { get; set; }
        public ICommand AddFavoriteCommand { get; set; }
        public ICommand MoveUpCommand { get; set; }
        public ICommand MoveDownCommand { get; set; }
        public ICommand DeleteWordListFavCommand { get; set; }
        public ICommand ClearListCommand { get; set; }
        /// <summary>
        /// Assigned from outside this class. SelectedExternalWordListIndex uses it only for caret
        /// and focus, and only when it is not null.
        /// </summary>
        public TextBox ExternalCdTextBox { get; set; }

        #endregion

        #region Commands
        /// <summary>
        /// Copies the selected items into a new collection, so later changes to the view's
        /// selection list do not reach it. Cast&lt;string&gt; throws InvalidCastException if any
        /// selected item is not a string.
        /// </summary>
        private void OnSelectedInternalWordlistsCommand(IList obj)
        {
            log.Info("OnSelectedInternalWordlistsCommand method");
            SelectedInternalWordLists = new ObservableCollection<string>(obj.Cast<string>().ToList());
        }

        /// <summary>
        /// Command handler with these steps: confirm with the user, publish StartOperation, delete
        /// on the instrument off the UI thread, then update the screen after the await. The await
        /// is started from the UI thread, so under WPF's synchronization context the list updates
        /// after it run back on that thread.
        /// </summary>
        private async void OnDeleteSelectedInternalWordlistsCommand()
        {
            log.Info("OnDeleteSelectedInternalWordlistsCommand method");
            if (SelectedInternalWordLists == null) return;

            // Snapshot taken before the await, so the device call and the later list updates work
            // on the same names even if SelectedInternalWordLists is replaced in the meantime.
            string[] selectedWordLists = SelectedInternalWordLists.ToArray();
            if (SelectedInternalWordLists.Count > 0)
            {
                log.Info("Delete internal word list");
                if (System.Windows.MessageBox.Show(GsiConfigurationResources.Properties.Resources.DeleteInternalWordList, Ixtador.Wpf.Properties.Resources.Warning,
                    System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.No)
                {
                    return;
                }

                App.ConfigEventAggregator.Publish(new StartOperation(null));
                // The device work runs off the UI thread and is awaited. The UI learns the result
                // through StopOperation, and the task returns whether the folders were deleted.
                bool deleted = await System.Threading.Tasks.Task.Run(() =>
                {
                    // These are the default completion args (could not connect). They are
                    // replaced by a silent success only when the folders were deleted, and by
                    // the access denied message when authorization was refused.
                    MessageEventArgs completionEventArgs = new MessageEventArgs
                    {
                        Message = GsiConfigurationResources.Properties.Resources.CouldNotConnectPhrase,
                        Successful = false,
                        ShowMessage = true
                    };

                    try
                    {
                        // The connection is disposed by the using block once OperateOnInterface
                        // returns.
                        using (ArmstrongDeviceConnection device = new ArmstrongDeviceConnection(AppSupport.Instance.AuthorizationHandler, false))
                        {
                            device.OperateOnInterface<IInstrument>(delegate (IInstrument instrument)
                            {
                                // A connection that is not open is sorted into two outcomes by the
                                // current authorization: refused access gives the access denied
                                // message, and anything else gives could not connect.
                                if (device.IsOpen == false)
                                {
                                    if (AppSupport.Instance.AuthorizationHandler.CurrentAuthorization.isAuthorized == false)
                                    {
                                        // The access denied args are also stored on the shared
                                        // AppSupport.Instance.CompletionEventArgs, apart from the
                                        // args carried by StopOperation.
                                        AppSupport.Instance.CompletionEventArgs = new MessageEventArgs
                                        {
                                            Message = GsiConfigurationResources.Properties.Resources.InstrumentAccessDenied,
                                            Successful = false,
                                            ShowMessage = true
                                        };
                                        log.Info("OnDeleteSelectedInternalWordlistsCommand(): Instrument access denied.");
                                        completionEventArgs = new MessageEventArgs
                                        {
                                            Message = GsiConfigurationResources.Properties.Resources.InstrumentAccessDenied,
                                            Successful = false,
                                            ShowMessage = true
                                        };
                                    }
                                    else
                                    {
                                        completionEventArgs = new MessageEventArgs
                                        {
                                            Message = GsiConfigurationResources.Properties.Resources.CouldNotConnectPhrase,
                                            Successful = false,
                                            ShowMessage = true
                                        };
                                        log.Info("Could not connect to instrument");
                                    }
                                }
                                else
                                {
                                    // Every selected name goes to the instrument in one call. If
                                    // the call throws, the catch below leaves completionEventArgs
                                    // unsuccessful.
                                    instrument.DeleteSoundFileFolders(selectedWordLists);
                                    completionEventArgs = new MessageEventArgs
                                    {
                                        Message = "",
                                        Successful = true,
                                        ShowMessage = false
                                    };
                                }
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        log.Error("Deleting folder failed: " + e.Message + Environment.NewLine + e.StackTrace);
                    }
                    finally
                    {
                        // StopOperation is always published, even after an exception, so the
                        // start/stop pair stays balanced. After an exception it carries the
                        // default could not connect args, because the catch only logs.
                        App.ConfigEventAggregator.Publish(new StopOperation
                        {
                            MessageEventArgs = completionEventArgs
                        });
                    }

                    return completionEventArgs.Successful;
                });
                // The screen lists and favourites change only when the device deleted the
                // folders.
                if (!deleted) return;

                // LINQ Except returns distinct names not in the deleted set. For example,
                // ["A","B","C"] minus ["B"] gives ["A","C"]. The property is assigned a new
                // collection so the binding is notified.
                InternalWordLists = new ObservableCollection<string>(InternalWordLists.Except(selectedWordLists));

                // SelectedFavorites is reused as the input of OnDeleteWordListFavCommand. It is
                // emptied and then filled with every favourite whose CD equals a deleted name, so
                // those favourites leave both the screen list and ActiveConfig. The empty catch
                // lets the loop go on to the next name if one step throws.
                SelectedFavorites.Clear();
                foreach (string itrnwl in selectedWordLists)
                {
                    try
                    {
                        CdList.Remove(itrnwl);
                        SelectedFavorites.AddRange(FavoriteWordLists.Where(w => w.CD == itrnwl));
                    }
                    catch
                    {
                    }
                }

                OnDeleteWordListFavCommand();

                // An empty selection makes a repeated delete skip everything, because Count is 0.
                SelectedInternalWordLists = new ObservableCollection<string>();
            }
        }

        /// <summary>
        /// Relies on SelectedExternalWordListIndex pointing at SelectedExternalWordList. After the
        /// removal the config is rewritten, the box is cleared and the first remaining entry is
        /// selected. If the index was already 0 and entries remain, the setter sees no change, so
        /// the text box stays empty instead of showing the new first entry.
        /// </summary>
        private void OnDeleteSelectedExternalWordlistCommand(System.Windows.Controls.TextBox tb)
        {
            log.Info("OnDeleteSelectedExternalWordlistCommand method");

            if (string.IsNullOrEmpty(SelectedExternalWordList))
                return;

            if (System.Windows.MessageBox.Show(GsiConfigurationResources.Properties.Resources.DeleteSelectedCD, GsiConfigurationResources.Properties.Resources.Configuration, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
            {
                ExternalWordLists.RemoveAt(SelectedExternalWordListIndex);
                SaveExternalWordLists();
                tb.Clear();
                SelectedExternalWordListIndex = (ExternalWordLists.Count > 0) ? 0 : -1;
            }
        }

        /// <summary>
        /// Replaces ActiveConfig's ExternalCd with a fresh list built from the screen collection,
        /// so the two do not share a list object.
        /// </summary>
        private void SaveExternalWordLists()
        {
            log.Info("SaveExternalWordLists method");
            ActiveConfig.AudTestProtocol.SpeechSettings.ExternalCd = ExternalWordLists.ToList<string>();
        }

        /// <summary>
        /// Matches without regard to case. A name that differs only in case is overwritten with the
        /// typed spelling, and any other name is appended. For example, with ["Cd One"] and the
        /// text "CD ONE", entry 0 becomes "CD ONE", and the exact-match IndexOf below then finds it
        /// at 0.
        /// </summary>
        private void OnEnterExternalWordListCommand(System.Windows.Controls.TextBox tb)
        {
            log.Info("OnEnterExternalWordListCommand method");
            if (string.IsNullOrEmpty(tb.Text)) return;

            // Select keeps the order, so an index in this lower-cased copy is also the index of
            // the same entry in ExternalWordLists.
            List<string> test = ExternalWordLists.Select(s => s.ToLower()).ToList();
            string wordList = tb.Text.ToLower();
            string existingWordList = test.FirstOrDefault(f => f.Equals(wordList));

            // existingWordList is null when nothing matched, and Equals(null) is false, so that
            // case falls through to Add.
            if (wordList.Equals(existingWordList))
            {
                int index = test.IndexOf(wordList);
                ExternalWordLists[index] = tb.Text;
            }
            else
            {
                ExternalWordLists.Add(tb.Text);
            }

            SaveExternalWordLists();
            SelectedExternalWordListIndex = ExternalWordLists.IndexOf(tb.Text);
        }

        /// <summary>
        /// Enables the Enter button whenever the source text box holds text. A source that is not a
        /// TextBox gives null and so disables the button.
        /// </summary>
        private void OnExternalCdTextBoxSelectionChangedCommand(RoutedEventArgs e)
        {
            log.Info("OnExternalCdTextBoxSelectionChangedCommand method");
            System.Windows.Controls.TextBox sTextBox = e.Source as System.Windows.Controls.TextBox;
            IsEnterWordListButtonEnabled = !string.IsNullOrEmpty(sTextBox?.Text);
        }

        /// <summary>
        /// Each selected track is added once for each ticked box among SRT, SDT, WRS, SRS, MCL and
        /// UCL. For example, 2 tracks and 3 ticked boxes make up to 6 favourites, with duplicates
        /// dropped by AddToFavorites. On a CD that needs no test, each track is added once with the
        /// default type.
        /// </summary>
        private void OnAddFavoriteCommand(System.Windows.Controls.ListBox lb)
        {
            log.Info("OnAddFavoriteCommand method");
            if (doesNotRequireTest)
            {
                foreach (var wordList in selectedCdTracks)
                    AddToFavorites(SelectedCdItem, wordList, default(SpeechTestType2));  // default value
            }
            else
            {
                if (IsSrtChecked)
                {
                    foreach (var wordlist in selectedCdTracks)
                        AddToFavorites(SelectedCdItem, wordlist, SpeechTestType2.SRT);
                }

                if (IsSdtChecked)
                {
                    foreach (var wordlist in selectedCdTracks)
                        AddToFavorites(SelectedCdItem, wordlist, SpeechTestType2.SDT);
                }

                if (IsWrsChecked)
                {
                    foreach (var wordlist in selectedCdTracks)
                        AddToFavorites(SelectedCdItem, wordlist, SpeechTestType2.WRS);
                }

                if (IsSrsChecked)
                {
                    foreach (var wordlist in selectedCdTracks)
                        AddToFavorites(SelectedCdItem, wordlist, SpeechTestType2.SRS);
                }

                if (isMclChecked)
                {
                    foreach (var wordlist in selectedCdTracks)
                        AddToFavorites(SelectedCdItem, wordlist, SpeechTestType2.MCL);
                }

                if (isUclChecked)
                {
                    foreach (var wordlist in selectedCdTracks)
                        AddToFavorites(SelectedCdItem, wordlist, SpeechTestType2.UCL);
                }
            }
            // Clears the list box selection once the favourites have been added.
            lb.SelectedItems.Clear();
        }

        /// <summary>
        /// The stored test type is the result of GetTestValue, so the duplicate check compares that
        /// mapped value. For example, the default type on a "QuickSIN" CD is stored and matched as
        /// QuickSIN.
        /// </summary>
        private void AddToFavorites(string cd, string track, SpeechTestType2 test)
        {
            log.Info("AddToFavorites method");
            var testType = GetTestValue(cd, test);
            // A duplicate means the same CD, track and stored test type. The entry is added as two
            // separate objects, one to the screen list and one to ActiveConfig, so later edits to
            // one do not touch the other.
            if (FavoriteWordLists.FirstOrDefault(n => n.CD == cd && n.WordList == track && n.Test == testType) == null) // prevent duplicate entries
            {
                FavoriteWordLists.Add(new SpeechFavoriteTypeFavorite { CD = cd, WordList = track, Test = testType });
                ActiveConfig.AudTestProtocol.SpeechSettings.WordListFavorites.Add(new SpeechFavoriteTypeFavorite { CD = cd, WordList = track, Test = testType });
            }
        }

        /// <summary>
        /// Maps a requested test type to the one stored. The default type becomes BKBSIN or
        /// QuickSIN when the CD name contains the matching text, and QuickSIN wins when both appear
        /// because it is checked second. A type inside the SRT to QuickSIN range is kept as is.
        /// Anything else falls back to the default. The range test relies on the enum's declared
        /// order.
        /// </summary>
        private SpeechTestType2 GetTestValue(string cd, SpeechTestType2 test)
        {
            var testType = default(SpeechTestType2);

            if (test == 0) // set values for BKB-SIN and QUICKSIN
            {
                if (cd.ToLower().Contains("bkb-sin"))
                {
                    testType = SpeechTestType2.BKBSIN;
                }
                if (cd.ToLower().Contains("quicksin"))
                {
                    testType = SpeechTestType2.QuickSIN;
                }
            }
            else if (test >= SpeechTestType2.SRT && test <= SpeechTestType2.QuickSIN)
            {
                testType = test;
            }

            return testType;
        }

        /// <summary>
        /// After confirmation, empties both favourite lists and unticks every test box. The
        /// explicit notification is for bindings to the FavoriteWordLists property itself.
        /// </summary>
        private void OnClearListCommand()
        {
            log.Info("OnClearListCommand method");
            if (System.Windows.MessageBox.Show(GsiConfigurationResources.Properties.Resources.ClearWordListFavorites, Ixtador.Wpf.Properties.Resources.Warning, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) == System.Windows.MessageBoxResult.No)
            {
                return;
            }
            this.favoriteWordLists.Clear();
            ActiveConfig.AudTestProtocol.SpeechSettings.WordListFavorites.Clear();
            IsSrtChecked = IsSdtChecked = IsWrsChecked = IsWrtChecked = IsCAPDChecked = IsSrsChecked =
                IsMclChecked = IsUclChecked = false;
            RaisePropertyChanged("FavoriteWordLists");

        }
        /// <summary>
        /// Removes each entry of SelectedFavorites from the screen list at the position found by
        /// IndexOf. ActiveConfig's list is then replaced by a copy of the screen list, so after
        /// this call the two match in both content and order.
        /// </summary>
        private void OnDeleteWordListFavCommand()
        {
            log.Info("OnDeleteWordListFavCommand method");
            foreach (SpeechFavoriteTypeFavorite fwl in this.SelectedFavorites)
            {
                int index = this.favoriteWordLists.IndexOf(fwl);
                this.favoriteWordLists.RemoveAt(index);
            }

            ActiveConfig.AudTestProtocol.SpeechSettings.WordListFavorites = this.favoriteWordLists.ToList();
            RaisePropertyChanged("FavoriteWordLists");
        }
        /// <summary>
        /// Goes through the selection from last to first, so the lower item moves before the one
        /// above it. For example, with items 1 and 2 selected in a list of 5, item 2 moves to 3 and
        /// then item 1 moves to 2. Reaching the last row stops the loop, and ActiveConfig is
        /// rewritten only when no item hit the bottom.
        /// </summary>
        private void OnMoveDownCommand(System.Windows.Controls.DataGrid dg)
        {
            log.Info("OnMoveDownCommand method");
            var endOfRow = false;

            foreach (var s in this.SelectedFavorites.Reverse())
            {
                var prevIndex = this.favoriteWordLists.IndexOf(s);
                var newIndex = prevIndex + 1;

                if (newIndex <= this.favoriteWordLists.Count - 1)
                {
                    this.favoriteWordLists.Move(prevIndex, newIndex);
                }
                else
                {
                    endOfRow = true;
                    break;
                }
            }

            if (!endOfRow)
            {
                ActiveConfig.AudTestProtocol.SpeechSettings.WordListFavorites = this.favoriteWordLists.ToList();
                RaisePropertyChanged("FavoriteWordLists");
            }
        }
        /// <summary>
        /// Goes through the selection in its own order. For example, with items 1 and 2 selected,
        /// item 1 moves to 0 and then item 2 moves to 1. A selected item already at row 0 stops the
        /// loop, and ActiveConfig is then not rewritten.
        /// </summary>
        private void OnMoveUpCommand(System.Windows.Controls.DataGrid dg)
        {
            log.Info("OnMoveUpCommand method");
            var top = false;

            foreach (var s in this.SelectedFavorites)
            {
                var prevIndex = this.favoriteWordLists.IndexOf(s);
                var newIndex = prevIndex - 1;

                if (newIndex >= 0)
                    this.favoriteWordLists.Move(prevIndex, newIndex);
                else
                {
                    top = true;
                    break;
                }
            }

            if (!top)
            {
                ActiveConfig.AudTestProtocol.SpeechSettings.WordListFavorites = this.favoriteWordLists.ToList();
                RaisePropertyChanged("FavoriteWordLists");
            }
        }

        #endregion

        /// <summary>
        /// The message content is ignored. Any reload rebuilds the whole screen from Config.
        /// </summary>
        private void ReloadConfig(ReloadConfigMessage obj)
        {
            Initialize();
        }

        private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(AudiometryWordListsViewModel));

        /// <summary>
        /// Rebuilds every list from Config and resets the selections. The screen copy of each
        /// favourite holds the GetTestValue result, while the ActiveConfig copy keeps Config's Test
        /// unchanged. For example, a favourite saved with the default type on a QuickSIN CD shows
        /// as QuickSIN on screen but keeps the default type in ActiveConfig.
        /// </summary>
        private void Initialize()
        {
            log.Info("Initialize method");

            favoriteWordLists.Clear();
            ActiveConfig.AudTestProtocol.SpeechSettings.WordListFavorites.Clear();
            for (int i = 0; i < Config.AudTestProtocol.SpeechSettings.WordListFavorites.Count; i++)
            {
                var testType = GetTestValue(Config.AudTestProtocol.SpeechSettings.WordListFavorites[i].CD, Config.AudTestProtocol.SpeechSettings.WordListFavorites[i].Test);
                favoriteWordLists.Add(new SpeechFavoriteTypeFavorite
                    { CD = Config.AudTestProtocol.SpeechSettings.WordListFavorites[i].CD, WordList = Config.AudTestProtocol.SpeechSettings.WordListFavorites[i].WordList, Test = testType });
                ActiveConfig.AudTestProtocol.SpeechSettings.WordListFavorites.Add(new SpeechFavoriteTypeFavorite
                    { CD = Config.AudTestProtocol.SpeechSettings.WordListFavorites[i].CD, WordList = Config.AudTestProtocol.SpeechSettings.WordListFavorites[i].WordList, Test = Config.AudTestProtocol.SpeechSettings.WordListFavorites[i].Test });
            }
            RaisePropertyChanged("FavoriteWordLists");

            // The track selection and the track list are emptied before the CD list is rebuilt.
            SelectedCdTracks.Clear();
            CdTracks.Clear();
            CdList.Clear();

            // Populate list of external word list
            ExternalWordLists.Clear();
            for (int i = 0; i < Config.AudTestProtocol.SpeechSettings.ExternalCd.Count; i++)
                ExternalWordLists.Add(Config.AudTestProtocol.SpeechSettings.ExternalCd[i]);

            // Populate list of internal word list
            InternalWordLists = new ObservableCollection<string>();
            // Names containing quicksin, bkb-sin or amtas are kept out of the deletable internal
            // list. Only amtas names are kept out of CdList. For example, "QuickSIN" goes into
            // CdList only, a name with "AMTAS" goes into neither list, and any other name goes
            // into both.
            for (int i = 0; i < AppSupport.Instance.DeviceInternalWordList.Count; i++)
            {
                if (AppSupport.Instance.DeviceInternalWordList[i].ToLower().Contains("quicksin") == false &&
                    AppSupport.Instance.DeviceInternalWordList[i].ToLower().Contains("bkb-sin") == false &&
                    AppSupport.Instance.DeviceInternalWordList[i].ToLower().Contains("amtas") == false
                )
                    InternalWordLists.Add(AppSupport.Instance.DeviceInternalWordList[i]);

                if (AppSupport.Instance.DeviceInternalWordList[i].ToLower().Contains("amtas") == false)
                    CdList.Add(AppSupport.Instance.DeviceInternalWordList[i]);
            }
            RaisePropertyChanged("InternalWordLists");

            // Assigning "" runs the setter. It unticks every box and, because "" contains neither
            // test name, enables all of them and clears doesNotRequireTest.
            SelectedCdItem = "";
            if (CdTracks.Count > 0)
                SelectedCdItem = CdTracks[0];

            // The text is set explicitly because setting the index to 0 changes nothing when it is
            // already 0. In that case the setter would not copy the first entry into the box.
            ExternalCdTextBoxText = string.Empty;
            if (ExternalWordLists.Count > 0)
            {
                ExternalCdTextBoxText = ExternalWordLists[0];
                SelectedExternalWordListIndex = 0;
            }
        }
    }
}
