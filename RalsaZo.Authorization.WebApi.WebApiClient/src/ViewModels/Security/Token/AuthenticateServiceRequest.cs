/*
 * Service authentication request carrying only the access key's secret key.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	public class AuthenticateServiceRequest : BaseRequest
	{
		public string SecretKey { get; set; }
	}
}
