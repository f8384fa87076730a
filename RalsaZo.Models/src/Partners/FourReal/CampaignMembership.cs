/*
 * Campaign membership reply: the shared BaseResponse plus a Success flag.
 */
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels;

namespace RalsaZo.Models.Partners.FourReal
{
    public class CampaignMembership : BaseResponse
    {
        public bool Success { get; set; }
    }
}
