using System.Windows.Controls;

namespace AudioStarProConfigApp.View
{
    /// <summary>
    /// Interaction logic for InstrumentPrinting.xaml
    /// </summary>
    public partial class InstrumentPrinting : UserControl
    {
        public InstrumentPrinting()
        {
            InitializeComponent();
        }
    }
}
