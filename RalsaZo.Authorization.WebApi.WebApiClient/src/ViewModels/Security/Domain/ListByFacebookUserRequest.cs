/*
 * Asks for the install domains linked to one Facebook user ID.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Domain
{
	public class ListByFacebookUserRequest : BaseRequest
	{
		public string FacebookUserID { get; set; }
	}
}
