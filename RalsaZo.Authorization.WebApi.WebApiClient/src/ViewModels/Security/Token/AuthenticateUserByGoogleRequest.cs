/*
 * Google sign-in request carrying the Google token, signed request and user ID, plus Domain, the
 * calling application ID, and the end-user IP and browser.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	public class AuthenticateUserByGoogleRequest : BaseRequest
	{
		//Authenticate with Google Access Token
		public string GoogleAccessToken { get; set; }
		public string GoogleSignedRequest { get; set; }
		public string GoogleUserID { get; set; }
		/// <summary>
		/// Domain selects the install when the user matches several.
		/// </summary>
		public string Domain { get; set; }

		//Service
		public int ApplicationID { get; set; }

		//UserSession IP/Browser
		public string InformedIP { get; set; }
		public string InformedBrowser { get; set; }
	}
}
