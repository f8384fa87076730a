/*
 * Holds the preformatted text of a printed purchase order: company header, order ID and dates,
 * shipping, the party's official name, name, documents and contacts, billing and delivery
 * addresses, items, totals, payment terms, account, installments and footer lines. Every property
 * is a string, so totals and dates are formatted before assignment, and no arithmetic is possible
 * here.
 */
namespace RalsaZo.Models.Purchase
{
    public class PurchaseOrderPrintable
    {
        /// <summary>
        /// CompanyLogo and FootPrintLogo are strings, so any image arrives in whatever text form
        /// the caller chooses.
        /// </summary>
        public string CompanyLogo { get; set; }
        public string CompanyOfficialName { get; set; }
        public string CompanyAlternativeName { get; set; }
        public string CompanyCnpj { get; set; }
        public string CompanyAddressFirstPart { get; set; }
        public string CompanyAddressSecondPart { get; set; }
        public string CompanyPhone { get; set; }
        public string PurchaseOrderID { get; set; }
        public string OrderDates { get; set; }
        public string Shipping { get; set; }
        public string OfficialName { get; set; }
        public string Name { get; set; }
        public string Documents { get; set; }
        public string Contacts { get; set; }
        public string BillingAddressFirstPart { get; set; }
        public string BillingAddressSecondPart { get; set; }
        public string DeliveryAddressFirstPart { get; set; }
        public string DeliveryAddressSecondPart { get; set; }
        /// <summary>
        /// Items and Installments are single strings, so multi-line content is joined before it is
        /// set.
        /// </summary>
        public string Items { get; set; }
        public string ItemsTotalAmount { get; set; }
        public string ItemsTotalValue { get; set; }
        public string TotalDiscountValue { get; set; }
        public string TotalShippingValue { get; set; }
        public string TotalGeneralTaxesValue { get; set; }
        public string TotalValue { get; set; }
        public string PaymentType { get; set; }
        public string PaymentCondition { get; set; }
        public string ManagementAccountName { get; set; }
        public string Installments { get; set; }
        public string Observation { get; set; }
        public string FootPrintLogo { get; set; }
        public string FootPrintDate { get; set; }
    }
}
