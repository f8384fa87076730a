/*
 * Request to change a consumption's bill request date and print date for an operation and user.
 * Each of the two dates has its own fill flag and its own clear flag.
 */
namespace CyraRel.Models
{
    public class ChangeConsumptionBillDatesRequest : BaseRequest
    {
        public string OperationID { get; set; }

        public long UserID { get; set; }

        public bool FillRequestDate { get; set; }

        public bool ClearRequestDate { get; set; }

        public bool FillPrintDate { get; set; }

        public bool ClearPrintDate { get; set; }
    }
}
