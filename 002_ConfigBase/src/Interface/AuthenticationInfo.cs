namespace ConfigBase.Interface
{
    /// <summary>
    /// A user's credentials: the login name and the password hash.
    /// </summary>
    public struct AuthenticationInfo
    {
        public readonly string userName;
        public readonly string password;

        public static readonly AuthenticationInfo Empty = new AuthenticationInfo(string.Empty, string.Empty);

        public AuthenticationInfo(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
        }
    }
}
