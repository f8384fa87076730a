/*
 * Receivable account data keyed by ReceivableAccountID. InstitutionAccountID matches the key of
 * the InstitutionReceivableAccount navigation property. PartnerID is a nullable int,
 * PartnerReceivableAccountID is a string, and AccountID is a separate int link.
 */
using RalsaZo.Models.Partners;
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialReceivableAccount
    {
        [Key]
        public int ReceivableAccountID { get; set; }
        public string ReceivableAccountName { get; set; }
        public int InstitutionAccountID { get; set; }
        public bool Active { get; set; }
        public string OpenFinanceLink { get; set; }
        public int? PartnerID { get; set; }
        public string OpenFinanceStatus { get; set; }
        public InstitutionReceivableAccount InstitutionReceivableAccount { get; set; }
        public string BankOpenFinanceLink { get; set; }       
        public string PartnerReceivableAccountID { get; set; }
        public bool IsPreDefined { get; set; }
		public int AccountID { get; set; }
	}
}
