/*
 * Holds the text blocks for printing a budget: company header, budget header, client data, items
 * and totals, installments, observation and footer. Every field is a string, so IDs, amounts and
 * dates come already formatted, and Items and Installments are single strings rather than lists.
 */
namespace RalsaZo.Models.Sale
{
    public class SaleBudgetPrintable
    {
        public string CompanyLogo { get; set; }

        public string CompanyOfficialName { get; set; }

        public string CompanyAlternativeName { get; set; }

        public string CompanyCnpj { get; set; }

        public string CompanyAddressFirstPart { get; set; }

        public string CompanyAddressSecondPart { get; set; }

        public string CompanyPhone { get; set; }



        /// <summary>
        /// A string here, though SaleBudget keeps SaleBudgetID as an int.
        /// </summary>
        public string SaleBudgetID { get; set; }

        public string Seller { get; set; }

        public string BudgetDates { get; set; }

        public string Shipping { get; set; }



        public string Name { get; set; }

        public string Documents { get; set; }

        public string Contacts { get; set; }

        /// <summary>
        /// Each address is split into two parts, like the company address fields above.
        /// </summary>
        public string BillingAddressFirstPart { get; set; }
        public string BillingAddressSecondPart { get; set; }

        public string DeliveryAddressFirstPart { get; set; }
        public string DeliveryAddressSecondPart { get; set; }



        public string Items { get; set; }

        public string ItemsTotalAmount { get; set; }

        /// <summary>
        /// The totals are text, so nothing here checks that they add up to TotalValue.
        /// </summary>
        public string ItemsTotalValue { get; set; }

        public string TotalDiscountValue { get; set; }

        public string TotalShippingValue { get; set; }

        public string TotalGeneralTaxesValue { get; set; }

        public string TotalValue { get; set; }



        public string Installments { get; set; }

        public string Observation { get; set; }

        public string FootPrintLogo { get; set; }

        public string FootPrintDate { get; set; }
    }
}
