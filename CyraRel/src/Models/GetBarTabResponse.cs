/*
 * Bar tab lookup result: either an invalid-bar-tab flag, or the bar tab and its consumption.
 */
namespace CyraRel.Models
{
    public class GetBarTabResponse : BaseResponse
    {
        public bool ErrorInvalidBarTab { get; set; }

        public RalsaZo.Models.Sync.BarTab BarTab { get; set; }

        public RalsaZo.Models.Sync.Consumption Consumption { get; set; }
    }
}
