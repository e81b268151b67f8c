using System.Windows.Controls;

namespace AudioStarProConfigApp.View
{
    /// <summary>
    /// Interaction logic for InstrumentGeneral.xaml
    /// </summary>
    public partial class InstrumentGeneral : UserControl
    {
        public InstrumentGeneral()
        {
            InitializeComponent();
        }
    }
}
