/*
 * Result of an XML import with the sale order, an imported count, message and error texts, and a
 * queue flag.
 */
namespace RalsaZo.Models.Sale
{
    public class ResponseImportSeveralXml
    {
        public SaleOrder Item { get; set; }

        public int CountImportedItems { get; set; }

        public string Message { get; set; }

        public string ErrorMessage { get; set; }

        public bool IsImportByQueue { get; set; }        
    }
}
