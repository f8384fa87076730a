/*
 * Login-and-password sign-in request. Domain narrows the install, ApplicationID names the caller,
 * and the Informed fields carry the end-user IP and browser.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	public class AuthenticateUserRequest : BaseRequest
	{
		//Authenticate with Login
		public string Login { get; set; }
		public string Password { get; set; }
		public string Domain { get; set; }

		//Service
		public int ApplicationID { get; set; }

		//UserSession IP/Browser
		public string InformedIP { get; set; }
		public string InformedBrowser { get; set; }
	}
}
