/*
 * Holds one batch entry for an invoice line. Amount and both dates are stored as strings, so no
 * parsing or validation happens here.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceItemBatchInfo
    {
        public int InvoiceItemBatchInfoID { get; set; }
        public int InvoiceID { get; set; }
        public int InvoiceItemID { get; set; }
        public string Bacth { get; set; }
        public string Amount { get; set; }
        public string ManufactureDate { get; set; }
        public string ExpirationDate { get; set; }
        public string AgregationCode { get; set; }
    }
}
