/*
 * Holds a company's metrics for one period, keyed by CNPJ. It has the same counts and decimal
 * totals as CompanyDataEstablishment but no name, CNAE, segment or address.
 */
using System;

namespace RalsaZo.Models.Partners.Brabedor.Focus
{
    public class CompanyData
    {

        /// <summary>
        /// CNPJ as a long drops leading zeros, so it must be padded to fourteen digits before it is
        /// shown as a document.
        /// </summary>
        public long Cnpj { get; set; }
        public DateTime Period { get; set; }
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
