/*
 * Builds a webhook reply that starts out reporting success with a fixed message, created only
 * through the static factory.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class WebhookResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }


        /// <summary>
        /// Private, so callers can only get instances through Create; the setters stay public and
        /// can change the values afterwards.
        /// </summary>
        private WebhookResponse()
        {

            Success = true;
            Message = "Operation successfully completed.";
        }

        public static WebhookResponse Create()
        {
            return new WebhookResponse();
        }

    }
}
