/*
 * Cancellation result holding the invoice JSON and the emitter's cancel response text. The copy
 * constructor takes only success and message from a BaseResponse, so the other base fields keep
 * their defaults.
 */
namespace CyraRel.Models
{
    public class CancelResponse : BaseResponse
    {
        public CancelResponse()
        {
        }

        public CancelResponse(BaseResponse baseResponse)
        {
            this.success = baseResponse.success;
            this.message = baseResponse.message;
        }

        public string InvoiceJson { get; set; }

        public string ZenvoVoCancelResponse { get; set; }
    }
}
