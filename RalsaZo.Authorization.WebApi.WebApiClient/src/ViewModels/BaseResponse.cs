/*
 * Message and Success fields that every response model here inherits.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels
{
	public class BaseResponse
	{
		//Both
		public string Message { get; set; }
		public bool Success { get; set; }
	}
}
