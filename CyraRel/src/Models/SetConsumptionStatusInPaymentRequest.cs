/*
 * Bar tab number, operation id and user id for setting the in-payment status.
 */
namespace CyraRel.Models
{
    public class SetConsumptionStatusInPaymentRequest : BaseRequest
    {
        public int BarTabNumber { get; set; }

        public string OperationID { get; set; }

        public long UserID { get; set; }
    }
}
