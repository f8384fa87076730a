/*
 * Request carrying a bar tab number and an approval user id on top of the inherited installation
 * fields.
 */
namespace CyraRel.Models
{
    public class CancelConsumptionRequest : BaseRequest
    {
        public int BarTabNumber { get; set; }

        public long ApprovalUserID { get; set; }
    }
}
