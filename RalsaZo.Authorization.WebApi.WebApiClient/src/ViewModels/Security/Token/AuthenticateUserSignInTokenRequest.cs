/*
 * Authenticates a user with a sign-in token, also passing the application ID and the end-user IP
 * and browser.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	public class AuthenticateUserSignInTokenRequest
	{
		public string Token { get; set; }

		//Client
		public int ApplicationID { get; set; }

		//UserSession IP/Browser
		public string InformedIP { get; set; }
		public string InformedBrowser { get; set; }
	}
}
