/*
 * Empty base type for request models; it carries no fields.
 */
namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels
{
	public class BaseRequest
	{

	}
}
