/*
 * Webhook payload about a person's condition: partner id, tax number, the account keys involved,
 * and a message with an integer classification.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class WebhookUpdatePersonCondition : WebhookRequest
    {
        public int PartnerId { get; set; }

        public string TaxNumber { get; set; }

        public List<string> AccountsKey { get; set; }

        public string Message { get; set; }

        public int MessageClassification { get; set; }
    }
}
