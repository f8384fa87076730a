/*
 * Adds a contingency date and reason to the base invoice request.
 */
namespace RalsaZo.Models.Pos
{
    public class CancelInvoiceRequest : BaseInvoiceIssuerRequest
    {
        public string ContingencyDateTime { get; set; }
        public string ContingencyReason { get; set; }
    }
}
