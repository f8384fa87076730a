/*
 * Event data keyed by EventID: a description, a date, double amounts and many int links such as
 * ManagementAccountID, OriginID, PersonID and OperationID. IssueDate, TotalBalance and
 * DaysToProtest are nullable, so they may be absent, while the other values default to zero or
 * false. EntryEvents is the other side of the FinancialEntryEvent link.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialEvent
    {
        [Key]
        public int EventID { get; set; }
        public string Description { get; set; }
        public DateTime Date { get; set; }
        public double Value { get; set; }
        public double Balance { get; set; }
        public string DocumentNumber { get; set; }
        public string Observation { get; set; }
        public string Barcode { get; set; }
        public int DefaultPaymentTypeID { get; set; }
        public int ManagementAccountID { get; set; }
        public int OriginID { get; set; }
        public int OriginKey { get; set; }
        public int OriginInstallment { get; set; }
        public int POSInstallment { get; set; }
        public bool IsCredit { get; set; }
        public string Beneficiary { get; set; }
        public int DaysLeft { get; set; }
        public int OperationID { get; set; }
        public int PersonID { get; set; }
        public DateTime? IssueDate { get; set; }
        public double? TotalBalance { get; set; }
        public string BankAgreementWallet { get; set; }
        public bool IsAccepted { get; set; }
        public bool ToProtest { get; set; }
        public int? DaysToProtest { get; set; }
        public bool IsManual { get; set; }


		public List<FinancialEntryEvent> EntryEvents { get; set; }

        public FinancialManagementAccount ManagementAccount { get; set; }
        public PaymentType PaymentType { get; set; }
        /// <summary>
        /// Person, Client, Supplier and Employee are four separate navigation slots; nothing here
        /// ties them to PersonID or limits how many are filled.
        /// </summary>
        public RalsaZo.Models.Person.Person Person { get; set; }
        public RalsaZo.Models.Person.Client Client { get; set; }
        public RalsaZo.Models.Person.Supplier Supplier { get; set; }
        public RalsaZo.Models.Person.Employee Employee { get; set; }
    }
}
