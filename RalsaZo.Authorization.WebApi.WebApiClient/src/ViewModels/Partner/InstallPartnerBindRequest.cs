/*
 * Request to bind an install to a partner source, carrying source ID, external code, domain and
 * login credentials.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Partner
{
	public class InstallPartnerBindRequest : BaseRequest
	{
		public int SourceID { get; set; }
		public string ExternalCode { get; set; }
		public string Domain { get; set; }
		public string Login { get; set; }
		public string Password { get; set; }
	}
}
