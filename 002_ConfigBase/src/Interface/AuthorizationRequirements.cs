/*
 * Holds what a device demands at login: its admin credentials and its login policy.
 */
using System.Collections.Generic;
using ShelbyConfigData;

namespace ConfigBase.Interface
{
	public struct AuthorizationRequirements
	{
		public List<AuthenticationInfo> Admins;
		public LoginPolicyEnum AuthorizationType;

		public static AuthorizationRequirements Empty = default(AuthorizationRequirements);
	}
}
