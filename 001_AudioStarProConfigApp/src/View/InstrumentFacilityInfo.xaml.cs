/*
 * Code-behind that loads the facility-info layout. Its combo-box selection handler has an empty
 * body, so selection changes take no action here.
 */
using System.Windows;
using System.Windows.Controls;

namespace AudioStarProConfigApp.View
{
    /// <summary>
    /// Interaction logic for InstrumentFacilityInfo.xaml
    /// </summary>
    public partial class InstrumentFacilityInfo : UserControl
    {
        public InstrumentFacilityInfo()
        {
            InitializeComponent();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
