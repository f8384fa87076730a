/*
 * Holds preformatted strings for a sale document: recipient emails, company header, order number,
 * money values, description, date and signature. Every field is a string, so amounts such as
 * TotalValue or Interest arrive already formatted and no arithmetic happens here.
 */
namespace RalsaZo.Models.Sale
{
    public class Docket
    {
        public string Email { get; set; }

        public string EmailCC { get; set; }

        public string EmailPlus { get; set; }

        public string CompanyLogo { get; set; }

        public string CompanyName { get; set; }

        public string CompanyCnpj { get; set; }

        public string CompanyAddressFirstPart { get; set; }

        public string CompanyAddressSecondPart { get; set; }

        public string CompanyPhone { get; set; }

        public string SaleOrderID { get; set; }

        public string TotalValue { get; set; }

        public string Subtotal { get; set; }

        public string Interest { get; set; }

        public string Discount { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// ValueInWords is held apart from TotalValue, and nothing here keeps the two in step.
        /// </summary>
        public string ValueInWords { get; set; }

        public string Description { get; set; }

        public string Date { get; set; }

        public string Signature { get; set; }
    }
}
