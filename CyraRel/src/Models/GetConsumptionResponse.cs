/*
 * Consumption lookup result: either an invalid flag or the consumption model.
 */
namespace CyraRel.Models
{
    public class GetConsumptionResponse : BaseResponse
    {
        public bool ErrorInvalidConsumption { get; set; }

        public RalsaZo.Models.Sync.Consumption Consumption { get; set; }
    }
}
