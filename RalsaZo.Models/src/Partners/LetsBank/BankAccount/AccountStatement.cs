/*
 * Maps one account statement entry, plus a wrapper that holds a list of such entries.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.LetsBank.BankAccount
{
    public class AccountStatement
    {
        public DateTime timeStamp { get; set; }
        public decimal value { get; set; }
        public string nature { get; set; }
        public string description { get; set; }
        public string category { get; set; }
        /// <summary>
        /// Only sourceId and status are marked nullable, so a missing value is expected for these
        /// two fields.
        /// </summary>
        public string? sourceId { get; set; }
        public string? status { get; set; }
        public int historic { get; set; }
    }

    public class AccountStatementData
    {
        /// <summary>
        /// Null unless it is set; the class creates no empty list of its own.
        /// </summary>
        public List<AccountStatement> AccountStatementList { get; set; }
    }
}
