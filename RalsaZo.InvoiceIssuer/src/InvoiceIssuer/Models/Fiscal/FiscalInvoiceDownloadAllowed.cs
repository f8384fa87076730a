/*
 * Record linking one install to a document allowed for invoice download.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class FiscalInvoiceDownloadAllowed
    {
        public int InvoiceDownloadAllowedId { get; set; }
        public int InstallId { get; set; }
        public string DocumentAllowed { get; set; }
    }
}
