/*
 * Extends BaseRequest with the company, a production flag and two request strings for a
 * contingency NFC-e cancellation.
 */
using RalsaZo.Models.Sync;

namespace CyraRel.Models
{
    public class GenerateContingencyNfceCancelRequest : BaseRequest
    {
        public int OmegaID { get; set; }

        public string RequestString { get; set; }

        public string requestInvoice { get; set; }

        public Company Company { get; set; }

        public bool IsProduction { get; set; }
    }
}
