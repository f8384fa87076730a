/*
 * Extends the shared base response type with a platinum payload carrying sale results.
 */
namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    public class SaleResponseApi : RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.BaseResponse
    {
        public RalsaZo.Models.Partners.SuperTroco.Api.SaleResponsePlatinum platinum { get; set; }
    }
}
