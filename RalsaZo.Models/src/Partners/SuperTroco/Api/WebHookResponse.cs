/*
 * Reuses the shared base response unchanged as the webhook reply type.
 */
namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    public class WebHookResponse : RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.BaseResponse
    {
    }
}
