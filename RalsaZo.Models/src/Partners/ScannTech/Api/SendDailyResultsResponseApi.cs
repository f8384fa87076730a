/*
 * Extends BaseResponse with three strings: message, url and appErrorCode.
 */
using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels;

namespace RalsaZo.Models.Partners.ScannTech.Api
{
    public class SendDailyResultsResponseApi : BaseResponse
    {
        public string message { get; set; }
        public string url { get; set; }
        public string appErrorCode { get; set; }
    }
}
