/*
 * Once the XAML is loaded, the view model set as DataContext is given a direct reference to the
 * reliability text box, which InitializeComponent must create first.
 */
using AudioStarProConfigApp.ViewModel;
using System.Windows.Controls;

namespace AudioStarProConfigApp.View
{
    /// <summary>
    /// AudiometryGeneral.xaml C# code behind.
    /// </summary>
    public partial class AudiometryGeneral : UserControl
    {
        public AudiometryGeneral()
        {
            InitializeComponent();
            (this.DataContext as AudiometryGeneralViewModel).ReliabilityTextBox = ReliabilityTextBox;
        }
    }
}
