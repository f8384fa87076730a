using RalsaZo.Models.Fiscal;

namespace CyraRel.Models
{
    /// <seealso cref="CyraRel.Models.BaseResponse" />
    public class GenerateContingencyNfceCancelResponse : BaseResponse
    {
        /// <summary>
        /// Copies only success and message. InvoiceJson, responseInvoice and CancelXml stay null,
        /// which is how a failure is carried back.
        /// </summary>
        public GenerateContingencyNfceCancelResponse(BaseResponse baseReponse)
        {
            this.success = baseReponse.success;
            this.message = baseReponse.message;
        }

        /// <summary>
        /// Parameterless constructor so serializers can create an empty instance before filling its
        /// properties.
        /// </summary>
        public GenerateContingencyNfceCancelResponse()
        {
            
        }

        /// <summary>
        /// Invoice Json completa
        /// </summary>
        /// <value>
        /// The invoice json.
        /// </value>
        public string InvoiceJson { get; set; }

        /// <summary>
        /// Lowercase name kept as is, so it matches the property name used in serialized payloads.
        /// </summary>
        public string responseInvoice { get; set; }

        /// <summary>
        /// Gets or sets the cancel XML.
        /// </summary>
        /// <value>
        /// The cancel XML.
        /// </value>
        public string CancelXml { get; set; }
    }
}
