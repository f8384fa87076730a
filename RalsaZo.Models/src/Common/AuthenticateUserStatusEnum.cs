/*
 * Result of authenticating a user: OK is 1, 2 to 7 each name a failure, and an unset value of 0
 * matches no member.
 */
namespace RalsaZo.Models.Common
{
	/// <summary>
	/// 		
	/// 	AuthenticateUserStatusEnum 
	/// 	
	/// 	OK = 1,
	/// 	InstallNotFound = 2,
	/// 	InstallDeleted = 3,
	/// 	LoginOrPasswordInvalid = 4,
	/// 	UserBlocked = 5,
	/// 	
	/// </summary>
	public enum AuthenticateUserStatusEnum : int
	{
		OK = 1,
		InstallNotFound = 2,
		InstallDeleted = 3,
		LoginOrPasswordInvalid = 4,
		UserBlocked = 5,
		FacebookUserNotFound = 6,
		GoogleUserNotFound = 7
	}
}
