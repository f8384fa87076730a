/*
 * Adds the cancellation XML and request text to the base response.
 */
namespace RalsaZo.Models.Pos
{
    public class CancelInvoiceResponse : BaseInvoiceIssuerResponse
    {
        public string CancelXml { get; set; }
        public string Request { get; set; }
    }
}
