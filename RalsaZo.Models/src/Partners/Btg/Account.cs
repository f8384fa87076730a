/*
 * Holds account data in three types: Account describes one account, AccountBalance splits its
 * balance into Available and Blocked parts, and AccountStatement lists Transactions, each with a
 * RelatedParty. The three top types extend BaseResponse, so the same object can also carry token
 * and error fields.
 */
using System;

namespace RalsaZo.Models.Partners.Btg
{

    public class Account : BaseResponse
    {
        public string accountId { get; set; }
        public string taxId { get; set; }
        public string bankCode { get; set; }
        public string type { get; set; }
        public string currency { get; set; }
        public string branchCode { get; set; }
        /// <summary>
        /// number is an int while branchCode and bankCode are strings, so leading zeros survive
        /// only in the string fields.
        /// </summary>
        public int number { get; set; }
        public string status { get; set; }
        public bool active { get; set; }
    }

    public class AccountBalance : BaseResponse
    {
        public string accountId { get; set; }
        public Available available { get; set; }
        public Blocked blocked { get; set; }
    }

    public class Available
    {
        /// <summary>
        /// Balances are decimal, like the webhook amount, so the cents of a large balance are kept.
        /// </summary>
        public decimal amount { get; set; }
        public string currency { get; set; }
    }

    public class Blocked
    {
        /// <summary>
        /// A non-nullable DateTime, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime date { get; set; }
        public decimal amount { get; set; }
        public string currency { get; set; }
    }

    public class AccountStatement : BaseResponse
    {
        public string accountId { get; set; }
        public System.Collections.Generic.List<Transactions> transactions { get; set; }
    }

    public class Transactions
    {
        public string transactionId { get; set; }
        /// <summary>
        /// dateTime is a string here while Blocked.date is a DateTime, so statement times need
        /// parsing before they are compared.
        /// </summary>
        public string dateTime { get; set; }
        /// <summary>
        /// The credit or debit marker is a string kept apart from amount and read alongside it.
        /// </summary>
        public string creditDebitIndicator { get; set; }
        public string type { get; set; }
        public string description { get; set; }
        public RelatedParty relatedParty { get; set; }
        public decimal amount { get; set; }
        public string currency { get; set; }
        public Tags tags { get; set; }
    }

    public class RelatedParty
    {
        public string name { get; set; }
        public string taxId { get; set; }
        public string bankCode { get; set; }
        public string type { get; set; }
        public string currency { get; set; }
        public string branchCode { get; set; }
        public int number { get; set; }
        public string status { get; set; }
    }

    public class Tags
    {
    }
}
