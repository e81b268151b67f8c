using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonInterfaceDefs.SpiritII.Security;
using ConfigBase.Interface;
using ConfigBase.Logging;
using NLog;
using ShelbyConfigData;

namespace ConfigBase.Dialog
{
    /// <summary>
    /// The instrument login window.
    /// </summary>
    public class LoginDialog
    {
        private static readonly Logger log = GsiLogger.Instance.GetLogger(typeof(LoginDialog));

        /// <summary>
        /// Asks for the examiner, preset from current, and, when the policy needs one, the password.
        /// OK grants the typed examiner only when it is one of admins and, with a password, the
        /// typed password hashed as the Security page stores it equals that admin's password.
        /// Anything else, and Cancel, is not authorized.
        /// </summary>
        public static AuthorizationResult Show(LoginPolicyEnum policy, AuthenticationInfo current, List<AuthenticationInfo> admins)
        {
            log.Info("Show method");
            // Any other policy checks the name only, and the password row is not shown.
            var needsPassword = policy == LoginPolicyEnum.ExaminerWithPasswordRequired;

            var grid = new Grid { Margin = new Thickness(12) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });
            // A null current name shows an empty box.
            var nameBox = new TextBox { Text = current.userName ?? string.Empty, Margin = new Thickness(0, 0, 0, 6) };
            var passwordBox = new PasswordBox { Margin = new Thickness(0, 0, 0, 6) };
            AddRow(grid, "Examiner", nameBox);
            if (needsPassword)
            {
                AddRow(grid, "Password", passwordBox);
            }

            var buttons = MessageDialogModel.CreateButtons("OK", "Cancel");
            buttons.Margin = new Thickness(0, 6, 0, 0);
            AddRow(grid, null, buttons);

            var window = new Window { Title = "Login", Content = grid };
            // With a preset name the cursor starts in the password box; otherwise it starts in the
            // name box.
            FocusManager.SetFocusedElement(window, needsPassword && nameBox.Text.Length > 0 ? (IInputElement)passwordBox : nameBox);
            // False and null, the window closed without OK, are both refused.
            if (MessageDialogModel.ShowModal(window) != true)
            {
                return AuthorizationResult.NotAuthorized;
            }

            var name = nameBox.Text;
            // An empty password is passed as an empty string and not hashed, so it matches only an
            // admin whose stored password is empty.
            var hashedPwd = needsPassword && passwordBox.Password.Length > 0
                ? PasswordHelper.Encrypt(passwordBox.Password)
                : string.Empty;
            // Name comparison is exact and case-sensitive. Without the password policy the stored
            // password is ignored.
            if (!admins.Any(a => a.userName == name && (!needsPassword || a.password == hashedPwd)))
            {
                return AuthorizationResult.NotAuthorized;
            }

            // The result carries the hashed password, or an empty string when none was needed.
            return new AuthorizationResult(new AuthenticationInfo(name, hashedPwd), true, true);
        }

        private static void AddRow(Grid grid, string label, FrameworkElement field)
        {
            // The row index is the count before the add, so each call appends one row. A null
            // label leaves column 0 of that row empty.
            var row = grid.RowDefinitions.Count;
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            if (label != null)
            {
                var text = new TextBlock { Text = label, Margin = new Thickness(0, 0, 12, 6), VerticalAlignment = VerticalAlignment.Center };
                Grid.SetRow(text, row);
                grid.Children.Add(text);
            }

            Grid.SetRow(field, row);
            Grid.SetColumn(field, 1);
            grid.Children.Add(field);
        }
    }
}
