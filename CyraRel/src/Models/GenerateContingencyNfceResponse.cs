/*
 * Contingency result holding the invoice id, model, series, number, JSON and HTML alongside the
 * base success flag and message.
 */
namespace CyraRel.Models
{
    public class GenerateContingencyNfceResponse : BaseResponse
    {
        public GenerateContingencyNfceResponse()
        {
        }

        /// <summary>
        /// Copies only success and message. errorMessage stays null, HttpStatusCode stays OK and
        /// SyncRequired stays false.
        /// </summary>
        public GenerateContingencyNfceResponse(BaseResponse baseResponse)
        {
            this.success = baseResponse.success;
            this.message = baseResponse.message;
        }

        public int InvoiceID { get; set; }

        public int InvoiceModelID { get; set; }

        public string InvoiceSerie { get; set; }

        public long InvoiceNumber { get; set; }

        public string InvoiceJson { get; set; }

        public string Html { get; set; }
    }
}
