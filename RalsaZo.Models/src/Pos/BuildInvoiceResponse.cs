/*
 * Returns the built invoice as a single JSON string.
 */
namespace RalsaZo.Models.Pos
{
    public class BuildInvoiceResponse
    {
        public string InvoiceJson { get; set; }
    }
}
