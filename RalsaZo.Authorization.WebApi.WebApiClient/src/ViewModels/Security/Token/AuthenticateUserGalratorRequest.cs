namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	/// <summary>
	/// This request has no Domain, so the install is never chosen by the caller.
	/// </summary>
	public class AuthenticateUserGalratorRequest : BaseRequest
	{
		//Authenticate with Galrator Access Token
		public string GalratorAccessToken { get; set; }

		//Service
		public int ApplicationID { get; set; }

		//UserSession IP/Browser
		public string InformedIP { get; set; }
		/// <summary>
		/// Forward the end user's values here, not the service's own.
		/// </summary>
		public string InformedBrowser { get; set; }
	}
}
