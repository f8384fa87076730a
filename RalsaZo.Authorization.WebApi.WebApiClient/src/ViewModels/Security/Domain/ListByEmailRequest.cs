/*
 * Asks for the install domains linked to one email address.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Domain
{
	public class ListByEmailRequest : BaseRequest
	{
		public string Email { get; set; }
	}
}
