/*
 * Request naming an operation id and the id of the user closing it.
 */
namespace CyraRel.Models
{
    public class CloseConsumptionRequest : BaseRequest
    {
        public string OperationID { get; set; }

        public long UserID { get; set; }
    }
}
