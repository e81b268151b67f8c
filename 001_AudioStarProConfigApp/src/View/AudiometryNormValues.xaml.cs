/*
 * Code-behind for a user control that only loads its XAML layout and holds no logic or state of
 * its own.
 */
using AudioStarProConfigApp.ViewModel;
using System.Windows.Controls;

namespace AudioStarProConfigApp.View
{
    /// <summary>
    /// Interaction logic for AudiometryNormValues.xaml
    /// </summary>
    public partial class AudiometryNormValues : UserControl
    {
        public AudiometryNormValues()
        {
            InitializeComponent();
        }
    }
}
