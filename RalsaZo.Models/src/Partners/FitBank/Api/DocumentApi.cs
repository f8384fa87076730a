/*
 * Request and response types for resending a document and for requesting a document by its int
 * DocumentType. DocumentResendResponse adds nothing to the shared Success, Message and Validation
 * fields.
 */
namespace RalsaZo.Models.Partners.FitBank.Api
{
    public class DocumentResendRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public string HolderTaxNumber { get; set; }
        public Document Document { get; set; }
        public string RequestIdentifier { get; set; }
    }

    public class DocumentResendResponse : BaseApiResponse
    {

    }

    public class DocumentGetRequest : BaseApiRequest
    {
        public string TaxNumber { get; set; }
        public int DocumentType { get; set; }
    }
}
