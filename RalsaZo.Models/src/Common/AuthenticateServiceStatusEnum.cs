/*
 * Result of authenticating a service by secret key: OK is 1, and 2 to 5 name the key failures;
 * with no member at 0, the default names none.
 */
namespace RalsaZo.Models.Common
{
	/// <summary>
	/// 		
	/// 	AuthenticateServiceStatusEnum
	/// 	
	/// 	OK = 1
	/// 	
	/// 	SecretKeyNotFound = 2
	/// 	SecretKeyPendentApproval = 3
	/// 	SecretKeyReproved = 4
	/// 	SecretKeyAccessRevoked = 5
	/// 	
	/// </summary>
	public enum AuthenticateServiceStatusEnum : int
	{
		OK = 1,
		SecretKeyNotFound = 2,
		SecretKeyPendentApproval = 3,
		SecretKeyReproved = 4,
		SecretKeyAccessRevoked = 5
	}
}
