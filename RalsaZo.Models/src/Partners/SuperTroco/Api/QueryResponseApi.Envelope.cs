/*
 * Extends the shared base response type with a platinum payload carrying query results.
 */
namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    public class QueryResponseApi : RalsaZo.Authorization.WebApi.WebApiClient.ViewModels.BaseResponse
    {
        public RalsaZo.Models.Partners.SuperTroco.Api.QueryResponsePlatinum platinum { get; set; }

    }
}
