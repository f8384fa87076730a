/*
 * Webhook envelope with id, type, code and link_id strings; the WebhookData payload sits under
 * data.
 */
namespace RalsaZo.Models.Partners.Belvo
{
    public class WebhookRequest
    {
        public string webhook_id { get; set; }
        public string webhook_type { get; set; }
        public string webhook_code { get; set; }
        public string link_id { get; set; }
        public WebhookData data { get; set; }
    }
}
