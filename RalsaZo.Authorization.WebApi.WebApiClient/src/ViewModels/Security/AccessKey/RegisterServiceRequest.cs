/*
 * Registration request for a new service access key, carrying a key name plus contact name, email,
 * company and phone.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.AccessKey
{
	public class RegisterServiceRequest : BaseRequest
	{
		public string AccessKeyName { get; set; }
		public string ContactName { get; set; }
		public string ContactEmail { get; set; }
		public string ContactCompany { get; set; }
		public string ContactPhone { get; set; }
	}
}
