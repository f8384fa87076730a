/*
 * Extends BaseResponse with a platinum member of type PreSaleResponsePlatinum.
 */
namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    public class PreSaleResponseApi : RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.BaseResponse
    {
        public RalsaZo.Models.Partners.SuperTroco.Api.PreSaleResponsePlatinum platinum { get; set; }
    }
}
