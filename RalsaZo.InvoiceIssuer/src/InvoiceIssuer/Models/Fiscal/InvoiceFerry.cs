
/*
 * Names one ferry by its identification within a carrier's ferry list.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceFerry
    {
        public int InvoiceFerryID { get; set; }
        public string FerryIdentification { get; set; }
    }
    
}
