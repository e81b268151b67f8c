/*
 * Code-behind for the tone control. Its click handler passes both frequency list boxes to the view
 * model's add-frequency command.
 */
using AudioStarProConfigApp.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace AudioStarProConfigApp.View
{
    /// <summary>
    /// Interaction logic for AudiometryTone.xaml
    /// </summary>
    public partial class AudiometryTone : UserControl
    {
        public AudiometryTone()
        {
            InitializeComponent();
        }

        #region frequecny moving

        /// <summary>
        /// Both boxes go into one list, available first and selected second, which is the order the
        /// command receives them in. The null-conditional call does nothing if DataContext is not
        /// an AudiometryToneViewModel.
        /// </summary>
        void AddFrequencyClick(object sender, RoutedEventArgs e)
        {
            (DataContext as AudiometryToneViewModel)?.AddFrequencyCommand.Execute(new List<ListBox>() { AvailableFreqs, SelectedFreqs });
        }

        #endregion frequecny moving
    }
}
