using RalsaZo.Authorization.WebApi.WebApiClient.CommonModels;
using System.Collections.Generic;

namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	/// <summary>
	/// When Status is PleaseSelectDomain, resend the request with one of the values in Domains.
	/// </summary>
	public class RecoverUserPasswordResponse : BaseResponse
	{
		//Status
		public RecoverUserPasswordStatusEnum Status { get; set; }

		//Valid Domains
		public List<string> Domains { get; set; }

		//Returned email (for reference only, not required to sent the recovery) 
		public string Email { get; set; }
	}
}
