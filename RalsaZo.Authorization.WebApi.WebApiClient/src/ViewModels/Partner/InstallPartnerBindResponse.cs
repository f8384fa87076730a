using RalsaZo.Authorization.WebApi.WebApiClient.CommonModels;

namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Partner
{
	/// <summary>
	/// Same token and install fields as a partner sign-in, but with no partner data.
	/// </summary>
	public class InstallPartnerBindResponse : BaseResponse
	{
		//Status
		public AuthorizationResponseStatus Status { get; set; }

		//Token Data
		public string Token { get; set; }       //Empty for user
		/// <summary>
		/// Seconds until the token lapses, for example 300 for a service.
		/// </summary>
		public long ExpireIn { get; set; }      //Empty for user (seconds from now until the token expire). Service 5min; User 30min.

		//Install data
		public int InstallID { get; set; }
		public string InstallDomain { get; set; }
		public string UrlInstall { get; set; }
		public string UrlSignIn { get; set; }
	}
}
