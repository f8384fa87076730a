/*
 * Extends BaseResponse with a platinum member of type AuthenticResponsePlatinum.
 */
namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    public class AuthenticResponseApi : RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.BaseResponse
    {
        public RalsaZo.Models.Partners.SuperTroco.Api.AuthenticResponsePlatinum platinum { get; set; }
    }
}
