/*
 * Describes a bank account. Bank, BankBranch, BankAccount and BankAccountDigit are strings,
 * UpdateDate is nullable, SpbAccount holds an Api.SbpAccount, and MessageClassification is an int
 * that defaults to 0.
 */
using System;
namespace RalsaZo.Models.Partners.FitBank
{
    public class AccountInfo
    {
        public string BankAccount { get; set; }
        public string Message { get; set; }
        public int MessageClassification { get; set; }
        public string AccountKey { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccountDigit { get; set; }
        public DateTime? UpdateDate { get; set; }
        public Api.SbpAccount SpbAccount { get; set; }
    }
}
