/*
 * Holds a sale order in print-ready form, covering company, order, client, order-line and footer
 * data. Every property is a string, including identifiers, totals and dates. Numbers and dates
 * must therefore be formatted before assignment and cannot be summed or compared here.
 */
namespace RalsaZo.Models.Sale
{
    public class SaleOrderPrintable
    {
        ///COMPANY INFORMATION
        public string CompanyLogo { get; set; }

        public string CompanyOfficialName { get; set; }

        public string CompanyAlternativeName { get; set; }

        public string CompanyCnpj { get; set; }

        public string CompanyAddressFirstPart { get; set; }

        public string CompanyAddressSecondPart { get; set; }

        public string CompanyPhone { get; set; }


        ///SALE ORDER INFORMATION
        public string SaleOrderID { get; set; }

        public string Seller { get; set; }

        public string OrderDates { get; set; }

        public string Shipping { get; set; }


        ///CLIENT INFORMATION
        public string Name { get; set; }

        public string Documents { get; set; }

        public string Contacts { get; set; }

        public string BillingAddressFirstPart { get; set; }

        public string BillingAddressSecondPart { get; set; }

        public string DeliveryAddressFirstPart { get; set; }

        public string DeliveryAddressSecondPart { get; set; }


        ///ORDER INFORMATION
        public string Items { get; set; }

        public string ItemsTotalAmount { get; set; }

        public string ItemsTotalValue { get; set; }

        public string TotalDiscountValue { get; set; }

        public string TotalShippingValue { get; set; }

        public string TotalGeneralTaxesValue { get; set; }

        public string TotalValue { get; set; }

        public string PaymentType { get; set; }

        public string PaymentCondition { get; set; }

        public string Installments { get; set; }

        public string Observation { get; set; }


        ///SYSTEM INFORMATION

        public string FootPrintLogo { get; set; }

        public string FootPrintDate { get; set; }

    }//SaleOrderPrintable class
}//RalsaZo.Models.Sale namespace
