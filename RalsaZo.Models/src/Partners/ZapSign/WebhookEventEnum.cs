/*
 * Webhook event kinds for document creation, signing and deletion, each carried as a string Value.
 */
using Ardalis.SmartEnum;

namespace RalsaZo.Models.Partners.ZapSign
{
    public class WebhookEventEnum
    {
        /// <summary>
        /// Instances exist only through the getters, which allocate anew on each read, so equality
        /// checks must compare Value.
        /// </summary>
        private WebhookEventEnum(string value) { Value = value; }

        public string Value { get; private set; }

        public static WebhookEventEnum DocCreated { get { return new WebhookEventEnum("doc_created"); } }
        public static WebhookEventEnum DocSigned { get { return new WebhookEventEnum("doc_signed"); } }
        public static WebhookEventEnum DocDeleted { get { return new WebhookEventEnum("doc_deleted"); } }
    }//WebhookEventEnum
}
