/*
 * Code-behind for the speech control: after loading its layout, it hands the word-limit text box
 * to the view model.
 */
using AudioStarProConfigApp.ViewModel;
using System.Windows.Controls;

namespace AudioStarProConfigApp.View
{
    /// <summary>
    /// Interaction logic for AudiometrySpeech.xaml
    /// </summary>
    public partial class AudiometrySpeech : UserControl
    {
        public AudiometrySpeech()
        {
            // The view model is read from DataContext only after this call, so the XAML must set
            // it to an AudiometrySpeechViewModel; otherwise the cast gives null and the next line
            // throws.
            InitializeComponent();
            (DataContext as AudiometrySpeechViewModel).WordLimitTextBox = WordLimitTextBox;
        }
    }
}
