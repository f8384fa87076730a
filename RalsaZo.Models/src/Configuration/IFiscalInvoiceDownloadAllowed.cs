/*
 * Contract for a record that ties an install, by InstallId, to an allowed document string.
 */
namespace RalsaZo.Models.Configuration
{
    public interface IFiscalInvoiceDownloadAllowed
    {
        int InvoiceDownloadAllowedId { get; set; }
        int InstallId { get; set; }
        string DocumentAllowed { get; set; }
    }
}
