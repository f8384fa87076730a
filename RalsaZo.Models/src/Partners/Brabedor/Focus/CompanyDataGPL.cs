/*
 * Flat snapshot of one company's figures for one period, keyed by a numeric Cnpj and Period.
 * Descriptive and address fields are strings, counts are int and money amounts are decimal.
 */
using System;

namespace RalsaZo.Models.Partners.Brabedor.Focus
{
    public class CompanyDataGPL
    {
        /// <summary>
        /// Same Int64 type as CompanyDataDetails.Cnpj, so leading zeros are dropped here too.
        /// </summary>
        public Int64 Cnpj { get; set; }
        public DateTime Period { get; set; }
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
        /// The int counts default to 0 when unset, so a real zero cannot be told apart from a
        /// missing value.
        /// </summary>
        public int CustomerAmount { get; set; }
        public int ProductAmount { get; set; }
        public int SalesAmount { get; set; }
        /// <summary>
        /// The decimal amounts keep exact base-ten values, so sums avoid binary rounding error.
        /// </summary>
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
