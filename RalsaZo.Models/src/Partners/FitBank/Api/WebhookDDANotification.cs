/*
 * Webhook payload for a DDA notification: partner id, payer tax number, and non-nullable inclusion
 * and cancel dates.
 */
using System;

namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class WebhookDDANotification : WebhookRequest
    {
        public int PartnerId { get; set; }

        public string ElectronicPayerTaxNumber { get; set; }

        public DateTime InclusionDate { get; set; }

        public DateTime CancelDate { get; set; }
    }
}
