using RalsaZo.Authorization.WebApi.WebApiClient.CommonModels;
using RalsaZo.Authorization.WebApi.WebApiClient.Models.Security;
using System.Collections.Generic;
using static RalsaZo.Authorization.WebApi.WebApiClient.CommonModels.AuthorizationResponseStatus;

namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	/// <summary>
	/// A user sign-in can fail, or can ask the caller to pick a domain, instead of returning a
	/// session.
	/// </summary>
	public class AuthenticateUserResponse : BaseResponse
	{
		//Status
		public AuthorizationResponseStatus StatusID { get; set; }
		public string StatusName { get; set; }

		//Valid Domains (empty unless the user has access to more than one install and no specific install was requested)
		public List<string> Domains { get; set; }

		//Authorized AuthSession (nil on error)
		public AuthSession AuthSession { get; set; }
		public int AuthSessionStatusID { get; set; }
		public string AuthSessionStatusName { get; set; }

		//Token Data (empty unless is a service token request)
		public string Token { get; set; }       //Empty for user
		public long ExpireIn { get; set; }      //Empty for user (seconds from now until the token expire). Service 5min; User 30min.

		//Install data
		public int InstallID { get; set; }
		public string InstallDomain { get; set; }
	}
}
