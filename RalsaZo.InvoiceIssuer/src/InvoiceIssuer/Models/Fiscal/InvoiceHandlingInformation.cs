/*
 * Holds one numeric handling-information code attached to a carrier.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceHandlingInformation
    {
        public int InvoiceHandlingInformationID { get; set; }
        public int Code { get; set; }
    }
}
