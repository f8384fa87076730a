/*
 * Send result: flags for an invalid bar tab, user or attendant, otherwise the consumption model.
 */
namespace CyraRel.Models
{
    public class SendConsumptionResponse : BaseResponse
    {
        public bool ErrorInvalidBarTab { get; set; }

        public bool ErrorInvalidUser { get; set; }

        public bool ErrorInvalidAttendant { get; set; }

        public RalsaZo.Models.Sync.Consumption Consumption { get; set; }
    }
}
