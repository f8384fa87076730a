using RalsaZo.Authorization.WebApi.WebApiClient.Models.Security;

namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	/// <summary>
	/// StatusID is a plain int here, not the AuthorizationResponseStatus enum that the user
	/// responses use.
	/// </summary>
	public class AuthenticateServiceResponse : BaseResponse
	{
		//Status
		public int StatusID { get; set; }
		public string StatusName { get; set; }

		//Authorized AuthSession
		public AuthSession AuthSession { get; set; }
		public int AuthSessionStatusID { get; set; }
		public string AuthSessionStatusName { get; set; }

		//Token Data
		public string Token { get; set; }       //Empty for user
		public long ExpireIn { get; set; }      //Empty for user (seconds from now until the token expire). Service 5min; User 30min.
	}
}
