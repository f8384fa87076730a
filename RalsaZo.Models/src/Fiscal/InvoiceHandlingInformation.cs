/*
 * Two-int data holder with no logic; both read zero when unset.
 */
namespace RalsaZo.Models.Fiscal
{
    public class InvoiceHandlingInformation
    {
        public int InvoiceHandlingInformationID { get; set; }
        public int Code { get; set; }
    }
}
