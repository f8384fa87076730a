/*
 * Identifies a consumption and an operation by string ids and names the approving user's id. Note
 * that ConsumptionID is a string here, unlike the long used in GetConsumptionRequest.
 */
namespace CyraRel.Models
{
    public class ClearConsumptionStatusInPaymentRequest : BaseRequest
    {
        public string ConsumptionID { get; set; }

        public string OperationID { get; set; }

        public long ApprovalUserID { get; set; }
    }
}
