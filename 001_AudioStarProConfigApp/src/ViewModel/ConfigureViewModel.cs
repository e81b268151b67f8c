/*
 * Shows a modal language-configuration dialog, ConfigureView, with this view model as its
 * DataContext, and exposes the selected language and the list of supported cultures for binding.
 * ShowDialog(GsiCultureInfo) stores the new window in the dialog field. CloseConfigureView, run by
 * OkCommand, uses that field to close the window with a true result. A view shown through
 * ShowDialog(ConfigureView) is not stored in the field, so OkCommand does not close it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ConfigBase.Logging;
using ConfigBase.Model;
using GalaSoft.MvvmLight.Command;
using Ixtador.Wpf.Model;
using NLog;

using AudioStarProConfigApp.View;


namespace AudioStarProConfigApp.ViewModel
{
    public class ConfigureViewModel : ViewModelBase
    {
        #region - private members - 
        private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(MainViewModel));
        /// <summary>
        /// Property-name strings are computed once from the expressions and passed to
        /// PostPropertyChanged; SelectedCulturesPropertyName names the SelectedLanguage property.
        /// </summary>
        public static readonly string SupportedCulturesPropertyName = PropertyName.GetPropertyName<ConfigureViewModel>(x => x.SupportedCultures);
        public static readonly string SelectedCulturesPropertyName = PropertyName.GetPropertyName<ConfigureViewModel>(x => x.SelectedLanguage);

        private GsiCultureInfo selectedCulturesProperty;
        private ObservableCollection<GsiCultureInfo> supportedCulturesProperty = new ObservableCollection<GsiCultureInfo>();
        private ICommand okCommand;
        private static readonly Type ClassType = typeof(ConfigureViewModel);
        private ConfigureView dialog;
        #endregion

        #region - constructor -
        static ConfigureViewModel()
        {
            log.Info("Configure view model constructor");
        }

        public ConfigureViewModel()
        {
        }
        #endregion

        #region - public properties -
        public ICommand OkCommand
        {
            // The command is created on first read and the same instance is returned afterwards.
            get { return okCommand ?? (okCommand = new RelayCommand(CloseConfigureView)); }
        }

        public GsiCultureInfo SelectedLanguage
        {
            get { return selectedCulturesProperty; }

            set
            {
                selectedCulturesProperty = value;
                PostPropertyChanged(SelectedCulturesPropertyName);
            }
        }

        public ObservableCollection<GsiCultureInfo> SupportedCultures
        {
            get { return supportedCulturesProperty; }

            set
            {
                supportedCulturesProperty = value;
                PostPropertyChanged(SupportedCulturesPropertyName);
            }
        }
        #endregion

        #region - public methods -
        public bool? ShowDialog(ConfigureView view)
        {
            return view.ShowDialog();
        }

        /// <summary>
        /// Clears the field, applies the language, then blocks until the window closes. It returns
        /// the window's DialogResult, which is true when it was closed through OkCommand.
        /// </summary>
        public bool? ShowDialog(GsiCultureInfo selectedLanguage)
        {
            log.Info("ShowDialog method");
            dialog = null;
            SelectedLanguage = selectedLanguage;

            dialog = new ConfigureView
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = this,
            };

            return dialog.ShowDialog();
        }
        #endregion

        #region - private methods -
        private void CloseConfigureView()
        {
            log.Info("CloseConfigureView method");
            // With no window stored, OK does nothing. The field is cleared after closing, so a
            // repeated OK is also a no-op.
            if (dialog != null)
            {
                dialog.DialogResult = true;
                dialog.Close();
                dialog = null;
            }
        }
        #endregion
    }
}
