
/*
 * Holds one seal number, tied to its container by InvoiceContainerDetailID.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceSeal
    {
        public int InvoiceSealID { get; set; }
        public int InvoiceContainerDetailID { get; set; }
        public string SealNumber { get; set; }
    }
    
}
