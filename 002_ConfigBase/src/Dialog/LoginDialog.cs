using System;
using System.Collections.Generic;
using ConfigBase.Interface;
using ShelbyConfigData;

namespace ConfigBase.Dialog
{
    /// <summary>
    /// The instrument login window.
    /// </summary>
    public class LoginDialog
    {
        public static AuthorizationResult Show(LoginPolicyEnum policy, AuthenticationInfo current, List<AuthenticationInfo> admins)
        {
            throw new NotImplementedException();
        }
    }
}
