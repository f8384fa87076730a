/*
 * Registration result returning the generated secret key and the key's status name.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.AccessKey
{
	public class RegisterServiceResponse : BaseResponse
	{
		//Data generated
		public string SecretKey { get; set; }

		//Status
		public string AccessKeyStatusName { get; set; }
	}
}
