/*
 * Code-behind for a user control that edits examiner accounts. Its handlers copy the examiner
 * name, both password boxes and the admin checkbox into the view model's edited user as they
 * change. On save, it checks the input and passes the result on. A change of list selection loads
 * the selected user's stored password into both boxes and records it, so that save can tell
 * whether a new password was typed. Each handler fetches the view model from DataContext and does
 * nothing if it is not an InstrumentSecurityViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AudioStarProConfigApp.Events.EventClasses;
using AudioStarProConfigApp.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using Configuration = GsiConfigurationResources.Properties.Resources;

namespace AudioStarProConfigApp.View
{
    /// <summary>
    /// Interaction logic for InstrumentSecurity.xaml
    /// </summary>
    public partial class InstrumentSecurity : UserControl
    {
        // Store the original partial password for this examiner
        private string originalPartialPassword;
        /// <summary>
        /// Stored password of the selected user, set only on selection change. At save it is
        /// compared against the encrypted form of the typed text.
        /// </summary>
        private string originalEncryptedPassword = string.Empty;
        /// <summary>
        /// Opaque white background for the normal state. The red brush below marks a box that is
        /// already full.
        /// </summary>
        private readonly SolidColorBrush textBoxBorderBrushNormal = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
        private readonly SolidColorBrush textBoxBorderBrushRed = new SolidColorBrush(Colors.Red);

        public InstrumentSecurity()
        {
            InitializeComponent();

            InstrumentSecurityViewModel model = DataContext as InstrumentSecurityViewModel;
            // Falls back to empty boxes when there is no view model, no selected user or no stored
            // password.
            Pwd1.Password = model?.SelectedUser?.Password?.Substring(0) ?? string.Empty;
            Pwd2.Password = Pwd1.Password;
            // Baseline that lets save recognise an untouched password box.
            originalPartialPassword = Pwd1.Password;

            Messenger.Default.Register<ReloadConfigMessage>(this, ReloadConfig);
        }

        private void ReloadConfig(ReloadConfigMessage obj)
        {
            // The boxes are not bound, so a config reload has to blank them here.
            Pwd1.Password = string.Empty;
            Pwd2.Password = string.Empty;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The length is checked before the key is applied, so the box turns red on the
            // keystroke after it fills. With MaxLength 8 and 8 characters, 'A' turns it red and
            // Backspace restores the normal background.
            if (sender is PasswordBox pwd && pwd.Password.Length == pwd.MaxLength && e.Key != Key.Back)
            {
                pwd.Background = textBoxBorderBrushRed;
            }
            else if (sender is PasswordBox p)
            {
                p.Background = textBoxBorderBrushNormal;
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is PasswordBox pwd)
            {
                // Leaving the box clears any red warning.
                pwd.Background = textBoxBorderBrushNormal;
            }
        }

        private void OnClearList(object sender, RoutedEventArgs e)
        {
            (DataContext as InstrumentSecurityViewModel)?.OnClearList();

            // Resetting the text box values to blank
            Pwd1.Password = string.Empty;
            // The boxes are not bound, so clearing the list in the view model leaves them
            // untouched until they are blanked here.
            Pwd2.Password = string.Empty;
        }

        private void OnNewUser(object sender, RoutedEventArgs e)
        {
            (DataContext as InstrumentSecurityViewModel)?.OnNewUser();
            // Deselecting can raise SelectionChanged, which reloads the boxes from SelectedUser.
            // The blanking below must come after this so that the reload is overwritten.
            ListBoxExaminers.SelectedIndex = -1;

            // Resetting the text box values to blank
            Pwd1.Password = string.Empty;
            Pwd2.Password = string.Empty;
            Cb.IsChecked = false;
            Examiner.Focus();
        }

        private void OnSaveUser(object sender, RoutedEventArgs e)
        {
            // The checks run in order, and the first failure shows a dialog and returns before the
            // model is changed.
            if (!(DataContext is InstrumentSecurityViewModel model)) { return; }

            if (model.IsDuplicateExaminerName())
            {
                ConfigBase.Dialog.MessageDialogModel.ShowDialog(Configuration.Configuration, Configuration.ExaminerNameMustBeUnique, Configuration.OKPhrase, Configuration.CancelPhrase, false);
                return;
            }
            if (!model.ValidateEditedUser())
            {
                ConfigBase.Dialog.MessageDialogModel.ShowDialog(Configuration.Configuration, Configuration.ExaminerLengthRequirements, Configuration.OKPhrase, Configuration.CancelPhrase, false);
                return;
            }
            if (string.IsNullOrEmpty(model.UserName))
            {
                ConfigBase.Dialog.MessageDialogModel.ShowDialog(Configuration.Configuration, Configuration.ExaminerNameEmpty, Configuration.OKPhrase, Configuration.CancelPhrase, false);
                return;
            }
            // Both boxes must hold identical text before anything is written to the model.
            if (Pwd1.Password != Pwd2.Password)
            {
                ConfigBase.Dialog.MessageDialogModel.ShowDialog(Configuration.Configuration, Configuration.PasswordsDoNotMatch, Configuration.OKPhrase, Configuration.CancelPhrase, false);
                return;
            }

            // Check to see whether we need to encrypt the password.
            // If the encrypted password is the same as the incoming selected password, we don't want to.
            // Also, if the incoming selected password hasn't changed we don't want to.
            if (!InstrumentSecurityViewModel.EncryptPassword(Pwd1.Password).Equals(originalEncryptedPassword) 
                && !Pwd1.Password.Equals(originalPartialPassword))
            {
                // Assigned only when the text is new: it is neither the stored value the boxes
                // were loaded with nor text whose encrypted form equals it. Selecting a user and
                // saving without edits leaves Pwd1 equal to originalPartialPassword, so this is
                // skipped.
                model.Password = Pwd1.Password;
            }

            // Have to force this here since we don't bind directly to the Checked property
            // This is because on the SelectionChanged event the Checked Event will erroneously fire
            model.IsAdmin = Cb.IsChecked.GetValueOrDefault();
            // IsAdmin is set first so that the save sees the current checkbox state.
            model.OnSaveUser();
        }

        // Update the view model for editing
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InstrumentSecurityViewModel model = DataContext as InstrumentSecurityViewModel;

            // Captured before the boxes are refilled, for the comparison at save.
            originalEncryptedPassword = model?.SelectedUser?.Password ?? string.Empty;
            // Skips the refill while the Pwd1 field is still unassigned.
            if (Pwd1 != null)
            {
                // We use a one way hash that can't be decrypted so we just copy the encrypted
                //    string here
                Pwd1.Password = model?.SelectedUser?.Password?.Substring(0) ?? string.Empty;
                Pwd2.Password = Pwd1.Password;
                // Setting Password raises PasswordChanged, so the handlers below also copy these
                // values into EditedUser.
                originalPartialPassword = Pwd1.Password;
            }
        }

        private void Pwd1_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is InstrumentSecurityViewModel model) || model.EditedUser == null) { return; }

            // The name and admin flag are copied too, so EditedUser reflects the whole form and
            // not only the box that changed.
            model.EditedUser.UserName = Examiner.Text;
            model.EditedUser.Password = Pwd1.Password;
            model.EditedUser.IsAdmin = Cb.IsChecked.GetValueOrDefault();
        }

        private void Pwd2_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is InstrumentSecurityViewModel model) || model.EditedUser == null) { return; }

            model.EditedUser.UserName = Examiner.Text;
            // The second box goes to Password2, kept apart from Password.
            model.EditedUser.Password2 = Pwd2.Password;
            model.EditedUser.IsAdmin = Cb.IsChecked.GetValueOrDefault();
        }

        private void Examiner_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(DataContext is InstrumentSecurityViewModel model) || model.EditedUser == null) { return; }

            model.EditedUser.UserName = Examiner.Text;
        }

        private void Cb_Checked(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is InstrumentSecurityViewModel model) || model.EditedUser == null) { return; }

            model.EditedUser.UserName = Examiner.Text;
            // Checked and Unchecked share this logic, since both read the checkbox's current
            // state.
            model.EditedUser.IsAdmin = Cb.IsChecked.GetValueOrDefault();
        }

        private void Cb_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!(DataContext is InstrumentSecurityViewModel model) || model.EditedUser == null) { return; }

            model.EditedUser.UserName = Examiner.Text;
            model.EditedUser.IsAdmin = Cb.IsChecked.GetValueOrDefault();
        }
    }
}
