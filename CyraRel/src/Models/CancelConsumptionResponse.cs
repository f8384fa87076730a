/*
 * Consumption cancellation result. Three boolean flags name the invalid input (approval user, bar
 * tab or consumption), and the bar tab and consumption models carry the returned data.
 */
namespace CyraRel.Models
{
    public class CancelConsumptionResponse : BaseResponse
    {
        public bool ErrorInvalidApprovalUser { get; set; }

        public bool ErrorInvalidBarTab { get; set; }

        public bool ErrorInvalidConsumption { get; set; }

        public RalsaZo.Models.Sync.BarTab BarTab { get; set; }

        public RalsaZo.Models.Sync.Consumption Consumption { get; set; }
    }
}
