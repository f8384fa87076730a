/*
 * Result of the bill-date change: flags for an invalid operation or user, plus an operation id.
 */
namespace CyraRel.Models
{
    public class ChangeConsumptionBillDatesResponse : BaseResponse
    {
        public bool ErrorInvalidOperation { get; set; }

        public bool ErrorInvalidUser { get; set; }

        public string OperationID { get; set; }
    }
}
