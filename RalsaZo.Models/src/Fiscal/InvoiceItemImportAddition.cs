/*
 * Mutable record with no logic whose InvoiceItemImportID and ItemImportTempID share names with
 * fields of InvoiceItemImport, whose Additions list holds these objects; AdditionDiscountValue is
 * a nullable decimal that stays null when unset.
 */
namespace RalsaZo.Models.Fiscal
{
    public class InvoiceItemImportAddition
    {
        public int InvoiceItemImportAdditionID { get; set; }
        public int InvoiceItemImportID { get; set; }
        public int InvoiceID { get; set; }
        public int AdditionNumber { get; set; }
        public int AdditionSequence { get; set; }
        public string ManufacturerNumber { get; set; }
        public decimal? AdditionDiscountValue { get; set; }
        public string AdditionDrawback { get; set; }
        public int ItemImportTempID { get; set; }
    }
}
