/*
 * Password-recovery outcome codes. Each value equals the matching AuthorizationResponseStatus
 * member; for example, 5 is UserBlocked in both.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.CommonModels
{
	public enum RecoverUserPasswordStatusEnum
	{
		OK = 1,
		InstallNotFound = 2,
		InstallDeleted = 3,
		UserBlocked = 5,
		PleaseSelectDomain = 10,

		InvalidRequest = 901,
		Forbidden = 902,

		//General
		UnexpectedError = 999
	}

}
