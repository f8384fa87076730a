/*
 * Pairs a serialized invoice import request with an enum naming its origin.
 */
namespace RalsaZo.Models.RalsaZoQueue
{
    public class InvoiceImportQueueRecord
    {
        public string RequestJson { get; set; }
        public EnumInvoiceImportQueueOrigin ImportXMLOrigin { get; set; }
    }
}
