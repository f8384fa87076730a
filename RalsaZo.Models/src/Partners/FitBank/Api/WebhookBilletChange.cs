/*
 * Webhook payload for a billet change: the document number and identifier, old and new values as
 * text, integer instruction type and status, total value and partner id.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class WebhookBilletChange : WebhookRequest
    {
        public string DocumentNumber { get; set; }

        public string Identifier { get; set; }

        public string OldValue { get; set; }
 
        public string NewValue { get; set; }

        public int InstructionType { get; set; }

        public int Status { get; set; }

        public decimal TotalValue { get; set; }

        public int PartnerId { get; set; }
    }
}
