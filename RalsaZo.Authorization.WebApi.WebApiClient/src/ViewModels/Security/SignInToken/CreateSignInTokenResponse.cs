using RalsaZo.Authorization.WebApi.WebApiClient.CommonModels;

namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.SignInToken
{
	/// <summary>
	/// The SignInToken is what AuthenticateUserSignInTokenRequest sends back.
	/// </summary>
	public class CreateSignInTokenResponse : BaseResponse
	{
		//Status
		public AuthorizationResponseStatus Status { get; set; }

		//Install data
		public int InstallID { get; set; }
		public string InstallDomain { get; set; }
		public int UserID { get; set; }
		public string UrlInstall { get; set; }
		public string UrlSignIn { get; set; }

		//SignInToken data
		public string SignInToken { get; set; }
		/// <summary>
		/// Given in seconds; for example 60 means the link stops working after a minute.
		/// </summary>
		public long ExpireIn { get; set; } //Empty for user (seconds from now until the token expire). Service 5min; User 30min.
	}
}
