namespace ConfigBase.Interface
{
    /// <summary>
    /// The outcome of an authorization, with the credentials it was made with. The default value
    /// is not authorized.
    /// </summary>
    public struct AuthorizationResult
    {
        public readonly AuthenticationInfo authenticationInfo;
        public readonly bool isAuthenticated;
        public readonly bool isAuthorized;

        public static readonly AuthorizationResult NotAuthorized = new AuthorizationResult(AuthenticationInfo.Empty, false, false);

        public AuthorizationResult(AuthenticationInfo authenticationInfo, bool isAuthenticated, bool isAuthorized)
        {
            this.authenticationInfo = authenticationInfo;
            this.isAuthenticated = isAuthenticated;
            this.isAuthorized = isAuthorized;
        }
    }
}
