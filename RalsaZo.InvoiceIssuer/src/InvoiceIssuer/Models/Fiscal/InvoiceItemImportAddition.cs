
/*
 * Holds one addition of an import declaration, linked by InvoiceItemImportID, with its number,
 * sequence and manufacturer, and with discount and drawback values kept as strings.
 */
namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public class InvoiceItemImportAddition
    {
        public int InvoiceItemImportAdditionID { get; set; }
        public int InvoiceItemImportID { get; set; }
        public int InvoiceID { get; set; }
        public int AdditionNumber { get; set; }
        public int AdditionSequence { get; set; }
        public string ManufacturerNumber { get; set; }
        public string AdditionDiscountValue { get; set; }
        public string AdditionDrawback { get; set; }

    }
}
