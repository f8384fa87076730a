/*
 * Transfer result with flags for an invalid approval user, source bar tab or target bar tab, plus
 * the source and target consumptions.
 */
namespace CyraRel.Models
{
    public class TransferConsumptionItemsResponse : BaseResponse
    {
        public bool ErrorInvalidApprovalUser { get; set; }

        public bool ErrorInvalidBarTabFrom { get; set; }

        public bool ErrorInvalidBarTabTo { get; set; }

        public RalsaZo.Models.Sync.Consumption ConsumptionFrom { get; set; }

        public RalsaZo.Models.Sync.Consumption ConsumptionTo { get; set; }
    }
}
