/*
 * Describes one account entry as a flat record with identifiers, amount and date, counterparty
 * bank fields, receipt references and a list of tags. It has no behaviour: every member is an
 * auto-property, so reference members such as Tags start out null.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FitBank
{
    public class Entry
    {
        public long InternalIdentifier { get; set; }
        public long EntryId { get; set; }
        public string Description { get; set; }
        public int Subtype { get; set; }
        public System.DateTime EntryDate { get; set; }
        public decimal EntryValue { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// UsedGuaranteed and GuaranteedValue are strings, not numbers, so any parsing or
        /// arithmetic is left to the caller.
        /// </summary>
        public string UsedGuaranteed { get; set; }
        public string GuaranteedValue { get; set; }
        public string Details { get; set; }
        public string ReceiptUrl { get; set; }
        public string BankDetails { get; set; }
        public string DocumentNumber { get; set; }
        public string TransactionId { get; set; }
        public string Bank { get; set; }
        public string BankBranch { get; set; }
        public string BankAccount { get; set; }
        public string BankAccountDigit { get; set; }
        /// <summary>
        /// OperationId is nullable, so an absent value stays distinct from zero, unlike
        /// OperationType and ManualEntryCategory, which default to 0.
        /// </summary>
        public int? OperationId { get; set; }
        public string NoteId { get; set; }
        public string NoteEntry { get; set; }
        public int OperationType { get; set; }
        public int ManualEntryCategory { get; set; }
        public string ReceiptFileName { get; set; }
        public int TotalRows { get; set; }
        public List<string> Tags { get; set; }
    }
}
