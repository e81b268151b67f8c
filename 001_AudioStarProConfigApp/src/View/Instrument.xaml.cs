using AudioStarProConfigApp.ViewModel;
using System.Windows.Controls;

namespace AudioStarProConfigApp.View
{
	/// <summary>
	/// Interaction logic for Instrument.xaml
	/// </summary>
	public partial class Instrument : UserControl
	{
		public Instrument()
		{
			// Builds the XAML-declared content; this view adds no code-behind logic.
			this.InitializeComponent();
		}
	}
}
