/*
 * Transaction data keyed by TEFTransactionID. TEFProvider is an enum, while Provider is a separate
 * string, and JsonData is a single string. Identifiers such as NSU, NSUHost, AuthCode and
 * TerminalID are strings, and TotalValue is a decimal.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace RalsaZo.Models.Financial
{
    public class TEFTransaction
    {
        [Key]
        public int TEFTransactionID { get; set; }
        public TEFTypeEnum TEFProvider { get; set; }
        public string JsonData { get; set; }
        public string Provider { get; set; }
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
        public string ProductName { get; set; }
    }
}
