/*
 * Access-key recovery request identified only by an email address.
 */
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels;

namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.AccessKey
{
	public class RecoverRequest : BaseRequest
	{
		public string Email { get; set; }
	}
}
