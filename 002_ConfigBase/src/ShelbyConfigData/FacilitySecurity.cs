using System.Collections.Generic;
using System.Xml.Serialization;

namespace ShelbyConfigData
{
    /// <summary>
    /// Facility details printed on reports, and the logo path.
    /// </summary>
    public class FacilityType : NotifyBase
    {
        private string name = string.Empty;
        private string address = string.Empty;
        private string webSite = string.Empty;
        private string telephone = string.Empty;
        private string logoPath = string.Empty;

        public string Name { get => name; set => Set(ref name, value); }
        public string Address { get => address; set => Set(ref address, value); }
        public string WebSite { get => webSite; set => Set(ref webSite, value); }
        public string Telephone { get => telephone; set => Set(ref telephone, value); }
        public string LogoPath { get => logoPath; set => Set(ref logoPath, value); }
    }

    /// <summary>
    /// Login policy and the instrument's users.
    /// </summary>
    public class SecurityType : NotifyBase
    {
        private LoginPolicyEnum loginPolicy;
        private List<UserType> users = new List<UserType>();

        public LoginPolicyEnum LoginPolicy { get => loginPolicy; set => Set(ref loginPolicy, value); }

        [XmlArrayItem("User", IsNullable = false)]
        public List<UserType> Users { get => users; set => Set(ref users, value); }
    }

    /// <summary>
    /// An instrument user; Password holds the password hash.
    /// </summary>
    public class UserType
    {
        public string UserName { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;
        public bool IsAdmin { get; set; }
        public string UniqueID { get; set; } = string.Empty;
    }

    /// <summary>
    /// A user being edited, with the password confirmation.
    /// </summary>
    public class UserTypeII : UserType
    {
        public string Password2 { get; set; } = string.Empty;
    }
}
