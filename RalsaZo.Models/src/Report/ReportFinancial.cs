/*
 * Defines the row and summary shapes that financial reports use: a billet summary with its list
 * and totals, a year entry, and detail lines that tie a value to several source identifiers. It
 * also covers a per-person portfolio, profit per catalog product, receivables and card transaction
 * lines. All of them are plain auto-property holders with no logic. Keeping related fields
 * consistent, such as a count and its list, is left to the code that fills them.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Report
{
    public class ReportFinancialBillet
    {
        /// <summary>
        /// BilletList has no initializer and is null until assigned, so callers must check it
        /// before iterating. BilletCount is a separate value that is not kept in step with the
        /// list's Count.
        /// </summary>
        public List<MiniBillet> BilletList { get; set; }

        public int BilletCount { get; set; }

        public decimal IssuedBilletAmount { get; set; }

        public decimal ReceivedBilletAmount { get; set; }

        public decimal PendingBilletAmount { get; set; }
    }//ReportFinancialBillet


    public class ReportFinancialDreYears
    {
        public int Year { get; set; }
    }//ReportFinancialDreYears


    public class ReportFinancialDreDetail
    {
        public int AccountID { get; set; }

        public string Description { get; set; }

        public decimal Value { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// The source identifiers are plain int, not nullable, so an identifier that was never set
        /// reads as 0 rather than null.
        /// </summary>
        public int FinEventID { get; set; }

        public int FinEntryID { get; set; }

        public int SaleOrderID { get; set; }

        public int CouponID { get; set; }

        public int WorkOrderID { get; set; }
    }//ReportFinancialDreDetail


    public class ReportFinancialPersonPortfolio
    {
        public string Name { get; set; }

        public int Quantity { get; set; }

        public DateTime LastSaleDate { get; set; }

        public decimal Paid { get; set; }

        public decimal Overdue { get; set; }

        public decimal Receivable { get; set; }

        public decimal Total { get; set; }

        public decimal AvailableCredit { get; set; }

        public decimal CurrentCredit { get; set; }

        public decimal AverageSale { get; set; }

    }//ReportFinancialPersonPortfolio


    public class ReportFinancialProfitByCatalog
    {
        public string Category { get; set; }

        public string Subcategory { get; set; }

        public string Product { get; set; }

        public decimal UnitCost { get; set; }

        public decimal AveragePrice { get; set; }

        public decimal ProfitMargin { get; set; }

        public decimal Quantity { get; set; }

        public decimal UnitProfit { get; set; }

        public decimal TotalProfit { get; set; }
    }//ReportFinancialProfitByCatalog


    public class ReportFinancialReceivable
    {
        public string ContableAccount { get; set; }

        public string Description { get; set; }

        public string Client { get; set; }

        public DateTime DueDate { get; set; }

        /// <summary>
        /// LastPaymentDate is nullable, unlike DueDate, so a receivable with no payment can keep it
        /// null.
        /// </summary>
        public DateTime? LastPaymentDate { get; set; }

        public decimal Total { get; set; }

        public decimal Received { get; set; }

        public decimal Balance { get; set; }
    }//ReportFinancialReceivable


    public class ReportFinancialTEFTransactions
    {
        public string InstallID { get; set; }

        public string CompanyName { get; set; }

        public string Provider { get; set; }

        /// <summary>
        /// NSU, NSUHost, AuthCode and the other transaction codes are strings, so leading zeros and
        /// letters are kept exactly as given.
        /// </summary>
        public string NSU { get; set; }

        public string NSUHost { get; set; }

        public decimal TotalValue { get; set; }

        public DateTime TransactionDate { get; set; }

        public string MerchantID { get; set; }

        public string AuthCode { get; set; }

        public string CardBrand { get; set; }

        public string CardType { get; set; }

        public string FinancingType { get; set; }

        public string TerminalID { get; set; }

        public string Invoice { get; set; }

        public int OriginKey { get; set; }

        public int ItemID { get; set; }

        public decimal ItemAmount { get; set; }

        public decimal ItemValue { get; set; }

        public decimal ItemTotalValue { get; set; }

    }//ReportFinancialTEFTransactions
}//RalsaZo.Models.Report namespace
