/*
 * Password-recovery request naming a login and the install domain.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Token
{
	public class RecoverUserPasswordRequest : BaseRequest
	{
		//Domain
		public string Login { get; set; }
		public string Domain { get; set; }
	}
}
