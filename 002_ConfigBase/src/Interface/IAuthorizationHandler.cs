/*
 * Checks given credentials against a device's requirements and exposes the current authorization.
 */
namespace ConfigBase.Interface
{
	public interface IAuthorizationHandler
	{
		AuthorizationResult Authorize(AuthenticationInfo currentAuthenticationInfo, AuthorizationRequirements authorizationRequirements);

		AuthorizationResult CurrentAuthorization { get; }
	}
}
