/*
 * Entry data keyed by EntryID, with a double Value, id fields for account, payment type and
 * management account, and matching navigation objects. EntryEvents links the entry to
 * FinancialEvent rows through FinancialEntryEvent, each of which carries both EntryID and EventID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialEntry
    {
        [Key]
        public int EntryID { get; set; }
        public DateTime Date { get; set; }
        public double Value { get; set; }
        public int AccountID { get; set; }
        public int PaymentTypeID { get; set; }
        public int ManagementAccountID { get; set; }
        public FinancialEntryTypesEnum Type { get; set; }
        public bool IsCredit { get; set; }
        public string Observation { get; set; }
        public string OFXFileEntryID { get; set; }

        public List<FinancialEntryEvent> EntryEvents { get; set; }
        public PaymentType PaymentType { get; set; }

        public FinancialAccount Account { get; set; }
        public FinancialManagementAccount ManagementAccount { get; set; }
    }
}
