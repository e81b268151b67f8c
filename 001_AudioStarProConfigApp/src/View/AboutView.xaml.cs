using System.Windows;

namespace AudioStarProConfigApp.View
{
    /// <summary>
    /// Interaction logic for aboutView.xaml
    /// </summary>
    public partial class AboutView : Window
    {
        /// <summary>
        /// Only loads the XAML; this window adds no behaviour of its own.
        /// </summary>
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
