/*
 * Edits the login policy and the examiner list in the security section of the device settings. The
 * policy is chosen through SelectedListBoxItem and held in loginPolicy with three matching flags.
 * Examiners are shown from the users collection, which is kept aligned by position with
 * ActiveConfig.Security.Users, so delete and edit work by index in both lists. Selecting a user
 * copies its name, stored password and admin flag into the entry fields; OnSaveUser then updates
 * that user or adds a new one. Initialize runs at construction and on each ReloadConfigMessage,
 * reloads policy and users from Config, and clears the selection and fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using AudioStarProConfigApp.Events.EventClasses;
using AudioStarProConfigApp.Helpers;
using CommonInterfaceDefs.SpiritII.Security;
using ConfigBase.Dialog;
using ConfigBase.Logging;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GsiConfigurationResources.Properties;
using NLog;
using ShelbyConfigData;

namespace AudioStarProConfigApp.ViewModel
{
    /// ****************************************************
    /// <summary>
    /// Sets instrument preferences that are security related.
    /// The configuration is within the  Device settings
    /// enclosure.
    /// </summary>
    /// ****************************************************
    public class InstrumentSecurityViewModel : GalaSoft.MvvmLight.ViewModelBase
    {

        /// ************************************************************
        /// <summary>
        /// Constructor
        /// </summary>
        /// ************************************************************
        public InstrumentSecurityViewModel()
        {
            log.Info("InstrumentSecurityViewModel constructor");
            DeleteUserCommand = new RelayCommand(OnDeleteUserCommand);
            // Starts as a copy of Config's user list; Initialize below clears and refills this
            // same collection.
            users = new ObservableCollection<UserType>(Config.Security.Users);
            // editedUser receives every UserName assignment; IsDuplicateExaminerName and
            // ValidateEditedUser read the name from it.
            editedUser = new UserTypeII();

            // Each later ReloadConfigMessage runs Initialize again, discarding the current
            // selection and field contents.
            Messenger.Default.Register<ReloadConfigMessage>(this, ReloadConfig);
            Initialize();
        }

        #region --- Instrument Security Properties ---

        /// ************************************************************
        /// <summary>
        /// Convenience property for the primary configuration
        /// </summary>
        /// ************************************************************
        private static GsiAudConfiguration Config => AppSupport.Instance.Config;

        /// ************************************************************
        /// <summary>
        /// Convenience property for the active configuration
        /// </summary>
        /// ************************************************************
        private static GsiAudConfiguration ActiveConfig => AppSupport.Instance.ActiveConfig;

        /// ************************************************************
        /// <summary>
        /// No login required for this application
        /// </summary>
        /// ************************************************************
        public bool IsNoLoginRequired
        {
            // The three policy flags are recomputed by SetSecurity; writing one only notifies the
            // view and does not change loginPolicy.
            get => isNoLoginRequired;
            set => Set(ref isNoLoginRequired, value);
        }

        /// ************************************************************
        /// <summary>
        /// Examiner login required
        /// </summary>
        /// ************************************************************
        public bool IsExaminerRequired
        {
            get => isExaminerRequired;
            set => Set(ref isExaminerRequired, value);
        }

        /// ************************************************************
        /// <summary>
        /// Examiner login and password required
        /// </summary>
        /// ************************************************************
        public bool IsExaminerAndPasswordRequired
        {
            get => isExaminerAndPasswordRequired;
            set => Set(ref isExaminerAndPasswordRequired, value);
        }

        /// ************************************************************
        /// <summary>
        /// The list of users
        /// </summary>
        /// ************************************************************
        public ObservableCollection<UserType> Users
        {
            get => users;
            set => Set(ref users, value);
        }

        /// ************************************************************
        /// <summary>
        /// The username selected from the list of users
        /// </summary>
        /// ************************************************************
        public UserType SelectedUser
        {
            get => selectedUser;
            set
            {
                // Set returns true only on a change, so reselecting the same user does not reload
                // the fields. SaveChangesToExaminer selects null first to force that reload. A
                // null user clears name, password and admin.
                if (Set(ref selectedUser, value))
                {
                    SetUserInfo(selectedUser);
                    // Delete acts on the selected user, so it needs one.
                    IsDeleteButtonEnabled = selectedUser != null;
                }
            }
        }

        public UserTypeII EditedUser
        {
            get => editedUser;
            set
            {
                if (Set(ref editedUser, value))
                {
                    // Replacing the edited user loads its name, password and admin flag into the
                    // fields; the UserName setter then writes the same name back to it.
                    SetUserInfo(editedUser);
                }
            }
        }

        /// ************************************************************
        /// <summary>
        /// The modified username
        /// </summary>
        /// ************************************************************
        public string UserName
        {
            get => userName;
            set
            {
                Set(ref userName, value);
                // Keeps editedUser's name in step with the field, so the duplicate and length
                // checks see what was typed.
                if (EditedUser != null)
                {
                    EditedUser.UserName = userName;
                }
            }
        }

        /// ************************************************************
        /// <summary>
        /// User's password
        /// </summary>
        /// ************************************************************
        public string Password { get; set; }

        /// ************************************************************
        /// <summary>
        /// The user is has administrative rights
        /// </summary>
        /// ************************************************************
        public bool IsAdmin
        {
            get => isAdmin;
            set => Set(ref isAdmin, value);
        }

        public bool IsDeleteButtonEnabled
        {
            get => isDeleteButtonEnabled;
            set => Set(ref isDeleteButtonEnabled, value);
        }

        /// ************************************************************
        /// <summary>
        /// Gets or sets the selected list box item
        /// </summary>
        /// ************************************************************
        public ListBoxItem SelectedListBoxItem
        {
            get => selectedListBoxItem;
            set
            {
                // A null selection is ignored, leaving the policy as it was.
                if (value is null)
                {
                    return;
                }
                selectedListBoxItem = value;
                // Dispatch goes by the ListBoxItem's Name; other names fall to default and change
                // nothing.
                switch (selectedListBoxItem.Name)
                {
                    case "NoLoginRequired":
                        SetSecurity(LoginPolicyEnum.None);
                        break;
                    case "ExaminerRequired":
                        SetSecurity(LoginPolicyEnum.ExaminerRequired);
                        break;
                    case "ExaminerAndPasswordRequired":
                        SetSecurity(LoginPolicyEnum.ExaminerWithPasswordRequired);
                        break;

                    default:
                        break;
                }

            }
        }         

        public ICommand DeleteUserCommand { get; set; }

        #endregion //Properties

        #region --- Methods ---

        /// ************************************************************
        /// <summary>
        /// Set the there login security configuration and refresh the 
        /// visual representation
        /// </summary>
        /// ************************************************************
        private void SetSecurity(LoginPolicyEnum lpe)
        {
            log.Info("SetSecurity method");
            // The false argument turns off messenger broadcast, and ActiveConfig is written only
            // when the policy really changes. On the first Initialize nothing is written, because
            // loginPolicy already holds Config's policy.
            if (Set(ref loginPolicy, lpe, false))
            {
                ActiveConfig.Security.LoginPolicy = lpe;
            }
            // Flags are recomputed on every call, changed or not, so exactly one is true for each
            // of the three known policies.
            IsNoLoginRequired = loginPolicy == LoginPolicyEnum.None;
            IsExaminerRequired = loginPolicy == LoginPolicyEnum.ExaminerRequired;
            IsExaminerAndPasswordRequired = loginPolicy == LoginPolicyEnum.ExaminerWithPasswordRequired;
        }

        /// ************************************************************
        /// <summary>
        /// Sets the user information
        /// </summary>
        /// ************************************************************
        private void SetUserInfo(UserType user)
        {
            log.Info("SetUserInfo method");
            // A null user yields an empty name and password and no admin rights, which is how
            // deselecting clears the entry fields.
            UserName = user?.UserName ?? string.Empty;
            Password = user?.Password ?? string.Empty;
            IsAdmin = user?.IsAdmin ?? false;
        }

        /// ************************************************************
        /// <summary>
        /// Method to clear the user list
        /// </summary>
        /// ************************************************************
        public void OnClearList()
        {
            log.Info("OnClearList method");
            // Only a true dialog result clears; any other result leaves both lists unchanged.
            if (MessageDialogModel.ShowDialog(Resources.Configuration, Resources.ClearUsersList, Resources.Yes, Resources.No) == true)
            {
                ClearList();
            }
        }

        /// ************************************************************
        /// <summary>
        /// Actually clears the list
        /// </summary>
        /// ************************************************************
        private void ClearList()
        {
            log.Info("ClearList method");
            // Both lists are emptied together, so they stay aligned by position for later
            // index-based edits and deletes.
            users.Clear();
            ActiveConfig.Security.Users.Clear();
            UserName = string.Empty;
            IsAdmin = false;
            IsDeleteButtonEnabled = false;
        }

        public void OnSaveUser()
        {
            log.Info("OnSaveUser method");
            // SaveChangesToExaminer returns true on both of its paths, so its result is discarded.
            _ = SaveChangesToExaminer();
        }

        /// ************************************************************
        /// <summary>
        /// Deletes a user
        /// </summary>
        /// ************************************************************
        private void OnDeleteUserCommand()
        {
            log.Info("OnDeleteUserCommand method");
            // Only a true result deletes, as in OnClearList.
            if (MessageDialogModel.ShowDialog(Resources.Configuration, Resources.DeleteExaminerConfirmation, Resources.Yes, Resources.No) != true)
            {
                return;
            }

            // Requires SelectedUser to be set and present in users; First throws otherwise. The
            // user's index in users removes the entry at the same position in ActiveConfig, which
            // holds only while both lists keep the same order.
            var user = users.First(f => f.UniqueID == SelectedUser.UniqueID);
            var index = users.IndexOf(user);
            users.Remove(user);
            ActiveConfig.Security.Users.RemoveAt(index);
            // Selection moves to the first remaining user. Deleting the only one leaves
            // SelectedUser null, which clears the fields and disables Delete.
            SelectedUser = users.Count > 0 ? users.First() : null;
        }

        /// ************************************************************
        /// <summary>
        /// Method to add a new examiner
        /// </summary>
        /// ************************************************************
        public void OnNewUser()
        {
            log.Info("OnNewUser method");
            // The selection and entry fields are reset, so OnSaveUser adds a new user; neither
            // list changes until then.
            SelectedUser = null;
            UserName = string.Empty;
            IsAdmin = false;
        }

        public static string EncryptPassword(string pwd)
        {
            log.Info("EncryptPassword method");
            // Empty input stays empty instead of being encrypted, so Validate's password check
            // still sees users without a password.
            if (string.IsNullOrEmpty(pwd))
            {
                return string.Empty;
            }

            return PasswordHelper.Encrypt(pwd);
        }

        /// ************************************************************
        /// <summary>
        /// Called when the ReloadConfigMessage event occurs
        /// </summary>
        /// ************************************************************
        private void ReloadConfig(ReloadConfigMessage obj)
        {
            Initialize();
        }

        /// ************************************************************
        /// <summary>
        /// Initialize method for this instance
        /// </summary>
        /// ************************************************************
        private void Initialize()
        {
            log.Info("Initialize method");
            // External - start all over with the configuration
            SetSecurity(Config.Security.LoginPolicy);
            // Clearing and refilling the existing collection, rather than assigning a new one,
            // keeps views bound to the same Users instance.
            users.Clear();
            foreach (var user in Config.Security.Users)
            {
                users.Add(user);
            }
            SelectedUser = null;
            // These resets are needed because, when SelectedUser was already null, Set reports no
            // change and SetUserInfo does not run.
            UserName = string.Empty;
            IsAdmin = false;
        }

        private bool SaveChangesToExaminer()
        {
            log.Info("SaveChangesToExaminer method");
            // Edit user
            var user = users.FirstOrDefault(f => (SelectedUser != null) && f.UniqueID == SelectedUser.UniqueID);
            if (user != null)
            {
                var i = users.IndexOf(user);
                // The entry at index i in ActiveConfig is replaced by the edited object from
                // users, so afterwards both lists hold that same instance at that position.
                ActiveConfig.Security.Users.RemoveAt(i);
                user.UserName = UserName;
                // The field was loaded from the stored encrypted password, so an untouched field
                // compares equal and is not encrypted twice. Other text is taken as a new plain
                // password: stored X with field X keeps X, while field Y stores
                // EncryptPassword(Y).
                if (user.Password != Password)
                {
                    Password = EncryptPassword(Password);
                    user.Password = Password;
                }

                user.IsAdmin = IsAdmin;
                ActiveConfig.Security.Users.Insert(i, user);
                // Selecting null first makes the second assignment a real change, so SetUserInfo
                // reloads the fields from the saved user, including its encrypted password.
                SelectedUser = null;
                SelectedUser = user;
                return true;
            }

            // Save user
            Password = EncryptPassword(Password);
            // A fresh GUID string gives the new user a UniqueID distinct from existing ones, which
            // the edit and delete lookups depend on.
            var ut = new UserType
            {
                UserName = UserName,
                Password = Password,
                IsAdmin = IsAdmin,
                UniqueID = Guid.NewGuid().ToString()
            };
            // Appending to both lists keeps them aligned by position.
            users.Add(ut);
            ActiveConfig.Security.Users.Add(ut);
            // Selecting the new user loads its fields back, so Password now holds the encrypted
            // value and a later unchanged save does not encrypt again.
            SelectedUser = ut;
            IsDeleteButtonEnabled = users.Count > 0;
            return true;
        }

        public bool IsDuplicateExaminerName()
        {
            var examinerName = editedUser.UserName;
            // Only the first user whose name equals the typed one exactly, by case-sensitive
            // comparison, is checked.
            var examiner = users.FirstOrDefault(x => x.UserName == examinerName);
            if (examiner != null)
            {
                // A match with the selected user's own name is not a duplicate, so saving a user
                // without renaming passes. With users Ann and Bob and Bob selected, typing Ann
                // gives true and typing Bob gives false; with no selection, any existing name
                // gives true.
                if (examiner.UserName != SelectedUser?.UserName)
                {
                    return true;
                }
            }

            return false;
        }
        
        public bool ValidateEditedUser()
        {
            log.Info("ValidateEditedUser method");
            // Name length must be 3 to 40 characters inclusive, and a null edited user or name
            // fails; Al fails, Ann passes.
            return editedUser?.UserName != null && 
                   editedUser.UserName.Length >= ExaminerNameMinimumLength && 
                   editedUser.UserName.Length <= ExaminerNameMaximumLength;
        }

        /// ************************************************************
        /// <summary>
        /// Method preprocessor to validate the instrument security
        /// configuration before save configuration template
        /// (ssf) file.
        /// </summary>
        /// ************************************************************
        public bool Validate(out string errorMessage)
        {
            log.Info("Validate method");
            errorMessage = string.Empty;
            if (loginPolicy == LoginPolicyEnum.None)
            {
                // Nothing to check 
                return true;
            }

            // Any policy other than the two handled by name, such as ExaminerRequired, only needs
            // at least one user in ActiveConfig.
            if (loginPolicy != LoginPolicyEnum.ExaminerWithPasswordRequired)
            {
                if (ActiveConfig.Security.Users.Any())
                {
                    return true;
                }

                errorMessage = Resources.NeedExaminerPhrase;
                return false;
            }
            
            // == ExaminerWithPasswordRequired
            var administrator = ActiveConfig.Security.Users.FirstOrDefault(x=> x.IsAdmin);
            // With the password policy an administrator must exist, so an empty user list fails
            // here with NeedAdministrator.
            if (administrator == null || !administrator.IsAdmin)
            {
                errorMessage = Resources.NeedAdministrator;
                return false;
            }

            // All fails only when every user lacks a password, so one user with a password is
            // enough to pass.
            if (ActiveConfig.Security.Users.All(x => string.IsNullOrEmpty(x.Password)))
            {
                errorMessage = Resources.MissingPasswordPhrase;
                return false;
            }

            return true;
        }

        #endregion //Methods

        #region --- Member Variables ---

        /// <summary>
        /// Inclusive bounds used by ValidateEditedUser.
        /// </summary>
        private const int ExaminerNameMinimumLength = 3;
        private const int ExaminerNameMaximumLength = 40;
        private ListBoxItem selectedListBoxItem;

        private bool isNoLoginRequired;
        private bool isExaminerRequired;
        private bool isExaminerAndPasswordRequired;
        /// <summary>
        /// Field initializers run before the constructor body, so loginPolicy already equals
        /// Config's policy when Initialize first calls SetSecurity.
        /// </summary>
        private LoginPolicyEnum loginPolicy = Config.Security.LoginPolicy;
        /// <summary>
        /// Edited together with ActiveConfig.Security.Users by position; the same index must name
        /// the same user in both lists.
        /// </summary>
        private ObservableCollection<UserType> users;
        private UserType selectedUser;
        private UserTypeII editedUser;
        private string userName;
        private bool isAdmin;
        private bool isDeleteButtonEnabled;

        private static readonly NLog.Logger log = GsiLogger.Instance.GetLogger(typeof(InstrumentSecurityViewModel));

        #endregion //Member Variables
    }
}
