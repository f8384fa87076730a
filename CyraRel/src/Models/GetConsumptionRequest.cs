/*
 * Request for one consumption, chosen by its numeric id.
 */
namespace CyraRel.Models
{
    public class GetConsumptionRequest : BaseRequest
    {
        public long ConsumptionID { get; set; }
    }
}
