/*
 * Pairs an external invoice reference with an integer status code.
 */
namespace RalsaZo.Models.Partners.Onipay
{
    public class Invoice
    {
        public string invoiceExternalReference { get; set; }
        public int invoiceStatus { get; set; }
    }
}
