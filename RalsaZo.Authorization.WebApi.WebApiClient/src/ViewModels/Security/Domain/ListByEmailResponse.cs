/*
 * Email lookup result whose Items are DomainInfo pairs of install ID and domain.
 */
using RalsaZo.Authorization.WebApi.WebApiClient.Models.Security;

namespace RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.Security.Domain
{
	public class ListByEmailResponse : BaseListResponse<DomainInfo>
	{
	}
}
