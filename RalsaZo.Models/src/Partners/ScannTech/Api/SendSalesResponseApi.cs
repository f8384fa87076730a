/*
 * Has the same shape as the daily-results reply: BaseResponse plus message, url and appErrorCode
 * strings.
 */
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels;

namespace RalsaZo.Models.Partners.ScannTech.Api
{
    public class SendSalesResponseApi : BaseResponse
    {
        public string message { get; set; }
        public string url { get; set; }
        public string appErrorCode { get; set; }
    }
}
