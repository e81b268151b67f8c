/*
 * Code-behind for a WPF user control that passes selection changes from its lists and grid into
 * the view model it reads from DataContext. The constructor hands the named TextBox to that view
 * model. Choosing a CD replaces CdTracks with that CD's tracks. Track selection changes are merged
 * into SelectedCdTracks, and the favorites grid selection replaces SelectedFavorites. Each handler
 * returns early when DataContext is not that view model.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace AudioStarProConfigApp.View
{
    public partial class AudiometryWordLists : UserControl
    {
        public AudiometryWordLists()
        {
            InitializeComponent();

            //
            // View is created before the ViewModel--need to manually give the
            // TextBox to the ViewModel.  
            // 
            var vm = DataContext as ViewModel.AudiometryWordListsViewModel;
            // Relies on InitializeComponent having already set DataContext to the view model;
            // otherwise vm is null at this point.
            vm.ExternalCdTextBox = ExternalCdTextBox;
        }

        /// <summary>
        /// Need to update the ObservableCollection<string> being displayed in
        /// the ListView control whenever the user selects a new CD.
        /// </summary>
        private void OnCdTracksSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.AudiometryWordListsViewModel viewModel
                     = DataContext as ViewModel.AudiometryWordListsViewModel;

            if ((viewModel == null) || (viewModel.SpeechTracksByCd == null))
                return;

            if (viewModel.SelectedCdItem == null)
                return;

            var tracks = viewModel.SpeechTracksByCd[viewModel.SelectedCdItem];

            // The ObservableCollection constructor copies the CD's track list, so later edits to
            // CdTracks leave the stored list unchanged.
            viewModel.CdTracks = new ObservableCollection<string>(tracks);
        }

        private void CdTracks_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.AudiometryWordListsViewModel viewModel = DataContext as ViewModel.AudiometryWordListsViewModel;
            if (viewModel == null)
                return;
            var selectedTracks = viewModel.SelectedCdTracks;
            // Edits the existing selection in place: with {A} selected, adding B and removing A
            // leaves {B}; Remove drops only the first matching string.
            foreach (var item in e.AddedItems)
            {
                selectedTracks.Add(item.ToString());
            }

            foreach (var item in e.RemovedItems)
            {
                selectedTracks.Remove(item.ToString());
            }

            viewModel.SelectedCdTracks = new ObservableCollection<string>(selectedTracks);

            // Only raised while something is selected; clearing the selection does not raise it
            // here.
            if (viewModel.SelectedCdTracks.Count > 0)
            {
                //
                // This will enable the "Add" Favorites Button.
                //
                viewModel.RaisePropertyChanged("IsAddFavoritesEnabled");

            }
        }

        private void FavoritesDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.AudiometryWordListsViewModel viewModel = DataContext as ViewModel.AudiometryWordListsViewModel;
            if (viewModel == null)
                return;

            var selected = new ObservableCollection<ShelbyConfigData.SpeechFavoriteTypeFavorite>();
            foreach (var item in FavoritesDataGrid.SelectedItems)
                selected.Add(item as ShelbyConfigData.SpeechFavoriteTypeFavorite);

            viewModel.SelectedFavorites = selected;
        }
    }
}
