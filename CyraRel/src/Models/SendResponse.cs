/*
 * Send result with the emitter's response text, invoice id, JSON and HTML. The copy constructor
 * keeps only success and message from a BaseResponse.
 */
namespace CyraRel.Models
{
    public class SendResponse : BaseResponse
    {
        public SendResponse()
        {
        }

        public SendResponse(BaseResponse baseResponse)
        {
            this.success = baseResponse.success;
            this.message = baseResponse.message;
        }

        public string ZenvoVoSendResponse { get; set; }

        public int InvoiceID { get; set; }

        public string InvoiceJson { get; set; }

        public string Html { get; set; }
    }
}
