/*
 * Extends BaseResponse with a platinum member of type CancelResponsePlatinum.
 */
namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    public class CancelResponseApi : RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.BaseResponse
    {
        public RalsaZo.Models.Partners.SuperTroco.Api.CancelResponsePlatinum platinum { get; set; }
    }
}
