/*
 * Bank account data keyed by AccountID. It combines identification fields (bank, agency and
 * account numbers with their digits, all strings except BankID) with open-finance settings and an
 * optional partner. Bank holds a related Bank object, and the nullable Partner and
 * OpenFinancePersonType can be null.
 */
using RalsaZo.Models.Partners;
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialAccount
    {
        [Key]
        public int AccountID { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public bool IsDefault { get; set; }
        public bool IsInternal { get; set; }
        public int BankID { get; set; }
        public string BankName { get; set; }
        public string AgencyNumber { get; set; }
        public string AgencyDigit { get; set; }
        public string AccountNumber { get; set; }
        public string AccountDigit { get; set; }
        public bool IsPreDefined { get; set; }
        public string OpenFinanceLink { get; set; }
        public bool? OpenFinancePersonType { get; set; }
        public string BankOpenFinanceLink { get; set; }
        public string OpenFinanceStatus { get; set; }
        public PartnersEnum? Partner { get; set; }
        public string BankAgreementWallet { get; set; }
        public Bank Bank { get; set; }

    }
}
