/*
 * Holds a purchase budget for printing as ready-made text: company header and logo, budget number
 * and dates, party names, documents and contacts, and billing and delivery addresses split into
 * two lines each. It also holds item text and totals, payment data, installments, observation and
 * footer. Every property is a String, so numbers, dates and money must already be formatted by
 * whoever fills it.
 */
using System;

namespace RalsaZo.Models.Purchase
{
    public class PurchaseBudgetPrintable
    {
        public String CompanyLogo { get; set; }
        public String CompanyOfficialName { get; set; }
        public String CompanyAlternativeName { get; set; }
        public String CompanyCnpj { get; set; }
        public String CompanyAddressFirstPart { get; set; }
        public String CompanyAddressSecondPart { get; set; }
        public String CompanyPhone { get; set; }
        /// <summary>
        /// A String here, unlike the Int32 key on PurchaseBudget, so it holds the ID in whatever
        /// text form the filler chose.
        /// </summary>
        public String PurchaseBudgetID { get; set; }
        public String BudgetDates { get; set; }
        public String Shipping { get; set; }
        public String OfficialName { get; set; }
        public String Name { get; set; }
        public String Documents { get; set; }
        public String Contacts { get; set; }
        public String BillingAddressFirstPart { get; set; }
        public String BillingAddressSecondPart { get; set; }
        public String DeliveryAddressFirstPart { get; set; }
        public String DeliveryAddressSecondPart { get; set; }
        /// <summary>
        /// One String rather than a list, so all item lines arrive as a single block of text.
        /// </summary>
        public String Items { get; set; }
        public String ItemsTotalAmount { get; set; }
        public String ItemsTotalValue { get; set; }
        public String TotalDiscountValue { get; set; }
        public String TotalShippingValue { get; set; }
        public String TotalGeneralTaxesValue { get; set; }
        public String TotalValue { get; set; }
        public String PaymentType { get; set; }
        public String PaymentCondition { get; set; }
        public String Installments { get; set; }
        public String Observation { get; set; }
        public String FootPrintLogo { get; set; }
        public String FootPrintDate { get; set; }
    }
}
