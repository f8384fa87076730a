/*
 * Access-key recovery result that returns the email on top of Message and Success.
 */
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels;

namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.AccessKey
{
	public class RecoverResponse : BaseResponse
	{
		//Data generated
		public string Email { get; set; }
	}
}
