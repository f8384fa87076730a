/*
 * Shapes for push webhook bodies: a request carries a subscription name and a message with a raw
 * data string, a message ID and a publish time. Separate notification types cover subscriptions
 * (with a subscription ID), one-time products (with a sku) and tests (version only).
 */
using System;

namespace RalsaZo.Models.Partners.Google.Subscription
{
    public class WebHookRequest
    {
        public WebHookMessage message { get; set; }
        public string subscription { get; set; }
    }

    public class WebHookMessage
    {
        public string data { get; set; }
        public string messageId { get; set; }
        public DateTime publishTime { get; set; }
    }

    public class SubscriptionNotification
    {
        public string version { get; set; }
        public SubscriptionNotificationType notificationType { get; set; }
        public string purchaseToken { get; set; }
        public string subscriptionId { get; set; }
    }

    public class OneTimeProductNotification
    {
        public string version { get; set; }
        /// <summary>
        /// Uses its own notification-type enum, separate from the one on SubscriptionNotification.
        /// </summary>
        public OneTimeNotificationType notificationType { get; set; }
        public string purchaseToken { get; set; }
        public string sku { get; set; }
    }

    public class TestNotification
    {
        public string version { get; set; }
    }   
}
