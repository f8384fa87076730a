/*
 * Partner sign-in payload carrying a source ID, a token and an external code.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Partner
{
	public class SignInRequest : BaseRequest
	{
		public int SourceID { get; set; }
		public string Token { get; set; }
		public string ExternalCode { get; set; }
	}
}
