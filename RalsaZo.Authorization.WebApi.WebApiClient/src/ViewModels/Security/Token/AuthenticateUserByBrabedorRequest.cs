namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	/// <summary>
	/// Sign-in through a Brabedor token. Set Domain when the user has several installs.
	/// </summary>
	public class AuthenticateUserByBrabedorRequest : BaseRequest
	{
		//Authenticate with Brabedor Access Token
		public string BrabedorAccessToken { get; set; }
		public string Domain { get; set; }

		//Service
		public int ApplicationID { get; set; }

		//UserSession IP/Browser
		public string InformedIP { get; set; }
		public string InformedBrowser { get; set; }
	}
}
