/*
 * Holds a work order ready for printing as plain strings. Budget flags, totals, dates and
 * installments arrive as finished text, so any formatting or wording is decided before filling.
 * The class holds no logic.
 */
namespace RalsaZo.Models.WorkOrder
{
    /// <summary>
    /// Work order sheet: every field is a string filling the "[Name]" placeholder of the work order template.
    /// </summary>
    public class WorkOrderPrintable
    {
        public string WorkOrderTitle { get; set; }
        public string IsBudget { get; set; }
        public string CompanyAlternativeName { get; set; }
        public string CompanyOfficialName { get; set; }
        public string CompanyLogo { get; set; }
        public string CompanyCnpj { get; set; }
        public string CompanyPhone { get; set; }
        /// <summary>
        /// Each address, the company's and the client's, is split across two strings, and the
        /// caller decides where the split falls.
        /// </summary>
        public string CompanyAddressFirstPart { get; set; }
        public string CompanyAddressSecondPart { get; set; }
        public string WorkOrderID { get; set; }
        public string WorkOrderDates { get; set; }
        public string Seller { get; set; }
        public string Name { get; set; }
        public string Documents { get; set; }
        public string Contacts { get; set; }
        public string ClientAddressFirstPart { get; set; }
        public string ClientAddressSecondPart { get; set; }
        /// <summary>
        /// All items share one string, so any per-item layout is built before it is set.
        /// </summary>
        public string Items { get; set; }
        public string ItemsTotalAmount { get; set; }
        public string ItemsTotalValue { get; set; }
        public string TotalDiscountValue { get; set; }
        public string TotalGeneralTaxesValue { get; set; }
        public string TotalValue { get; set; }
        public string GuaranteePeriod { get; set; }
        /// <summary>
        /// Kept separate from GuaranteePeriod, and nothing here joins the two.
        /// </summary>
        public string GuaranteePeriodName { get; set; }
        public string Installments { get; set; }
        public string Observation { get; set; }
        public string FootPrintDate { get; set; }
    }
}
