/*
 * Names the bar tab number and the id of the user reopening its bill.
 */
namespace CyraRel.Models
{
    public class ReopenConsumptionBillRequest : BaseRequest
    {
        public int BarTabNumber { get; set; }

        public long UserID { get; set; }
    }
}
