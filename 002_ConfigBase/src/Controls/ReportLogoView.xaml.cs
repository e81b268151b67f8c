using System.Windows.Controls;

namespace ConfigBase.Controls
{
    /// <summary>
    /// The report logo preview; its DataContext is a ReportLogoViewModel.
    /// </summary>
    public partial class ReportLogoView : UserControl
    {
        public ReportLogoView()
        {
            InitializeComponent();
        }
    }
}
