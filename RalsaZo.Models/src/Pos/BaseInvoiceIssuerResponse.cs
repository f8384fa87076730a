/*
 * Base response that returns an invoice ID with its JSON text.
 */
namespace RalsaZo.Models.Pos
{
    public class BaseInvoiceIssuerResponse
    {
        public int InvoiceID { get; set; }
        public string InvoiceJson { get; set; }
    }
}
