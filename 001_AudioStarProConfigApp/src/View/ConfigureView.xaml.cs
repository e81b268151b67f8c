/*
 * Window code-behind that lets the user move the window by dragging it with the left mouse button.
 */
using System.Windows;
using System.Windows.Input;

namespace AudioStarProConfigApp.View
{
    /// <summary>
    /// Interaction logic for ConfigureView.xaml
    /// </summary>
    public partial class ConfigureView : Window
	{
		public ConfigureView()
		{
			this.InitializeComponent();
		}

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // WPF's DragMove throws InvalidOperationException unless the left button is down, so
            // it is only called while the button is pressed.
            if (e.ButtonState == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
