/*
 * Reopen result with separate flags for an invalid bar tab, an invalid consumption or an invalid
 * user.
 */
namespace CyraRel.Models
{
    public class ReopenConsumptionBillResponse : BaseResponse
    {
        public bool ErrorInvalidBarTab { get; set; }

        public bool ErrorInvalidConsumption { get; set; }

        public bool ErrorInvalidUser { get; set; }
    }
}
