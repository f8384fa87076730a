/*
 * Management account data keyed by ManagementAccountID. ManagementAccountMasterID is a nullable
 * int, unlike DreAccountID, which sits beside the DreAccount navigation object. ItemList holds
 * FinancialManagementAccountItem entries, each with its own ManagementAccountID.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialManagementAccount
    {
        [Key]
        public int ManagementAccountID { get; set; }
        public int? ManagementAccountMasterID { get; set; }
        public string Name { get; set; }
        public int DreAccountID { get; set; }
        public bool IsCredit { get; set; }
        public bool Active { get; set; }
        public bool AllowPurchase { get; set; }
        public bool IsPreDefined { get; set; }

        public bool InMovement { get; set; }
        public string ReferenceCode { get; set; }

        public int RelativePosition { get; set; }

        //contabilidade
        public string AccountingDebitAccountCode { get; set; }
        /// <summary>
        /// Both accounting codes are free strings with no format enforced here.
        /// </summary>
        public string AccountingCreditAccountCode { get; set; }

        public FinancialDreAccount DreAccount { get; set; }
        public System.Collections.Generic.List<FinancialManagementAccountItem> ItemList { get; set; }
    }
}
