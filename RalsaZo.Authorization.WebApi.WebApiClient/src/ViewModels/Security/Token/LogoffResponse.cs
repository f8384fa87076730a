/*
 * Logoff result returning the AuthSession with its status ID and name, plus the token. Unlike the
 * token responses, it has no ExpireIn.
 */
using RalsaZo.Authorization.WebApi.WebApiClient.Models.Security;

namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	public class LogoffResponse : BaseResponse
	{
		//Authorized AuthSession (nil on error)
		public AuthSession AuthSession { get; set; }
		public int AuthSessionStatusID { get; set; }
		public string AuthSessionStatusName { get; set; }

		//Token
		public string Token { get; set; }
	}
}
