/*
 * Carries two stored response texts for one invoice, one for sending and one for cancelling.
 */
namespace RalsaZo.Models.Pos
{
    public class SaveNfStatusRequest
    {
        public int InvoiceID { get; set; }
        public string ZenvoVoSendResponse { get; set; }
        public string ZenvoVoCancelResponse { get; set; }
    }
}
