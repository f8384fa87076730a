/*
 * Describes one establishment for a period. It holds the CNPJ as a number, names, CNAE, segment
 * and full address. It also holds counts of customers, products, sales, employees and sellers, and
 * decimal totals for sales, marketing, costs, loans, billing, stock, the main customer and
 * workforce.
 */
using System;

namespace RalsaZo.Models.Partners.Brabedor
{
    public class CompanyDataEstablishment
    {
        public DateTime Period { get; set; }
        /// <summary>
        /// The CNPJ is a long, so leading zeros are not kept. They must be padded back to fourteen
        /// digits when the document is shown.
        /// </summary>
        public long Cnpj { get; set; }
        public string Company { get; set; }
        public string Name { get; set; }
        public string Cnae { get; set; }
        public string Segment { get; set; }
        public string Address { get; set; }
        public string AddressNumber { get; set; }
        public string AddressComplement { get; set; }
        public string AddressZipCode { get; set; }
        public string AddressQuarter { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        /// <summary>
        /// Counts are int and money amounts decimal, so sums of amounts avoid binary floating-point
        /// rounding.
        /// </summary>
        public int CustomerAmount { get; set; }
        public int ProductAmount { get; set; }
        public int SalesAmount { get; set; }
        public decimal SalesValue { get; set; }
        public decimal MarketingValue { get; set; }
        public decimal FixedCosts { get; set; }
        public decimal VariableCosts { get; set; }
        public decimal LoanValue { get; set; }
        public decimal BilledValue { get; set; }
        public decimal StockValue { get; set; }
        public decimal MainCustomerValue { get; set; }
        public decimal WorkforceCosts { get; set; }
        public int EmployeeCount { get; set; }
        public int SellerCount { get; set; }


    }
}
