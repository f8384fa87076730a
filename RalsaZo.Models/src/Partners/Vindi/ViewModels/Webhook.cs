/*
 * Root shape of an incoming webhook body: an event with a type string, a parsed DateTime and a
 * data object whose entity slots stay null when absent.
 */
using Newtonsoft.Json;
using System;

namespace RalsaZo.Models.Partners.Vindi.ViewModels
{
    public class WebhookRequest
    {
        /// <summary>
        /// event is a C# keyword, so the attribute binds that JSON key to _event; without it _event
        /// would stay null.
        /// </summary>
        [JsonProperty("event")]
        public WebhookEvent _event { get; set; }
    }

    public class WebhookEvent
    {        
        public string type { get; set; }
        public DateTime created_at { get; set; }
        public WebhookData data { get; set; }
    }

    public class WebhookData
    {
        public Subscription subscription { get; set; }
        public Charge charge { get; set; }
        public Bill bill { get; set; }
        public Period period { get; set; }
        public Issue issue { get; set; }
        public PaymentProfile payment_profile { get; set; }
        public Message message { get; set; }        
    }
}
