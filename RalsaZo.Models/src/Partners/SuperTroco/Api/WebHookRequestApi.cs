/*
 * Two request bodies: one holds a Webhook string, and the other pairs a Document with an Enable
 * flag.
 */
namespace RalsaZo.Models.Partners.SuperTroco.Api
{
    public class WebHookEnabledRequest
    {
        public string Webhook { get; set; }
    }

    public class WebHookRequest
    {
        public string Document {get;set;}
        public bool Enable { get; set; }
    }
}
