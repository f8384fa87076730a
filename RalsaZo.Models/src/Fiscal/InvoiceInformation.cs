/*
 * Mutable record with no logic. Serie and Number are strings here, and ProratedUnitMeasure is a
 * nullable double that stays null when unset.
 */
namespace RalsaZo.Models.Fiscal
{
    public class InvoiceInformation
    {
        public int InvoiceInformationID { get; set; }
        public int InvoiceContainerDetailID { get; set; }
        public int InvoiceInformationTypeID { get; set; }
        public string Serie { get; set; }
        public string Number { get; set; }
        public string Danfe { get; set; }
        public double? ProratedUnitMeasure { get; set; }
    }
}
