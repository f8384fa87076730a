/*
 * Queue message that carries a single invoice ID.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Partners.Brarito.Tibco
{
    [IgnoreAngularGenerator]
    public class TibcoSendInvoiceQueueRequest
    {
        public int InvoiceID { get; set; }

        /// <summary>
        /// Leaves InvoiceID at 0 until it is set, whereas the other constructor sets it at
        /// creation.
        /// </summary>
        public TibcoSendInvoiceQueueRequest()
        {
        }

        public TibcoSendInvoiceQueueRequest(int invoiceID)
        {
            InvoiceID = invoiceID;
        }
    }
}
