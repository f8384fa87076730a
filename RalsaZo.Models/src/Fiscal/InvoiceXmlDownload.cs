/*
 * Returns an invoice download result: a success flag, a message and the zipped content as bytes.
 */
namespace RalsaZo.Models.Fiscal
{
    public class InvoiceXmlDownload
    {
        public bool IsSuccess { get; set; }
        
        public string ResponseMessage { get; set; }

        public byte[] InvoiceZipContent { get; set; }
    }
}
