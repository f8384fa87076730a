/*
 * Outcome codes for authorization responses. Numbering starts at 1, so an unset Status or StatusID
 * property reads 0, which names no member.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.CommonModels
{
	public enum AuthorizationResponseStatus
	{
		OK = 1,
		InstallNotFound = 2,
		InstallDeleted = 3,
		LoginOrPasswordInvalid = 4,
		UserBlocked = 5,
		CredentialUserNotFound = 6,
		GoogleUserNotFound = 7,
		InvalidToken = 8,
		AdminUserNotFound = 9,
		PleaseSelectDomain = 10,
		UserPermissionForbidden = 11,

		InvalidRequest = 901,
		Forbidden = 902,

		//General
		UnexpectedError = 999
	}

}
