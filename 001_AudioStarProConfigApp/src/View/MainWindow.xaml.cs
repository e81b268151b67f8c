using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using AudioStarProConfigApp.Events.EventClasses;
using AudioStarProConfigApp.Properties;
using AudioStarProConfigApp.ViewModel;
using GalaSoft.MvvmLight.Messaging;

namespace AudioStarProConfigApp.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // Every ShowWindowMessage sent on the default messenger is routed to OnShowWindow for
            // this window.
            Messenger.Default.Register<ShowWindowMessage>(this, OnShowWindow);
        }

        /// <summary>
        /// The cast throws when DataContext is set to anything but a MainViewModel; the handlers
        /// below expect the view model to be in place before they run.
        /// </summary>
        private MainViewModel ViewModel => (MainViewModel)DataContext;

        /// <summary>
        /// Raises the window over the others; a second start of the program calls this.
        /// </summary>
        public void BringToForeground()
        {
            // Show and Activate do not restore a minimized window, so the state is reset first.
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }

            Show();
            Activate();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The saved state is applied in Loaded, so it overrides whatever state the XAML sets.
            WindowState = Settings.Default.LastWindowsState;
        }

        /// <summary>
        /// Closing is cancelled when the user keeps unsaved changes.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // A true result keeps the window open, and the window state is then not saved.
            if (ViewModel.CheckDiscardChanges())
            {
                e.Cancel = true;
                return;
            }

            // A minimized window is stored as Normal, so the next start does not open minimized.
            Settings.Default.LastWindowsState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState;
            Settings.Default.Save();
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Only TreeViewItem values reach the view model; any other value, null included,
            // leaves the selection unchanged.
            if (e.NewValue is TreeViewItem item)
            {
                ViewModel.SelectedTreeViewItem = item;
            }
        }

        /// <summary>
        /// Opens the About or Log window over this one.
        /// </summary>
        private void OnShowWindow(ShowWindowMessage message)
        {
            // FindResource throws when no "Locator" resource is in scope.
            var locator = (ViewModelLocator)FindResource("Locator");
            Window window;
            switch (message.WindowName)
            {
                // Names must match the sender's strings exactly; any other name opens nothing.
                case "About Window":
                    window = new AboutView { DataContext = locator.AboutViewModel };
                    break;
                case "Log Window":
                    window = new LogView { DataContext = locator.LogViewModel };
                    break;
                default:
                    return;
            }

            // An owned window stays above this one and closes with it.
            window.Owner = this;
            if (message.ShowAsDialog)
            {
                // ShowDialog blocks until the child window closes.
                window.ShowDialog();
            }
            else
            {
                window.Show();
            }
        }
    }
}
