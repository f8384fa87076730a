/*
 * Facebook sign-in request carrying Facebook credentials, a Domain, the calling application ID,
 * and the end user's IP and browser.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	public class AuthenticateUserByFacebookRequest : BaseRequest
	{
		//Authenticate with Facebook Access Token
		public string FacebookAccessToken { get; set; }
		public string FacebookSignedRequest { get; set; }
		public string FacebookUserID { get; set; }
		/// <summary>
		/// Domain picks one install when the user belongs to several.
		/// </summary>
		public string Domain { get; set; }

		//Service
		public int ApplicationID { get; set; }

		//UserSession IP/Browser
		public string InformedIP { get; set; }
		public string InformedBrowser { get; set; }
	}
}
