/*
 * Join record between one FinancialEntry and one FinancialEvent. It holds both ids and both
 * navigation objects, plus double amounts for balance, discount, interest, amortized, value and
 * total, and a Single flag.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialEntryEvent
    {
        [Key]
        public int EntryEventID { get; set; }
        public int EventID { get; set; }
        public int EntryID { get; set; }
        public double Balance { get; set; }
        public double Discount { get; set; }
        public double Interest { get; set; }
        public double Amortized { get; set; }
        public double Value { get; set; }
        public double TotalValue { get; set; }
        public bool Single { get; set; }

        public FinancialEntry Entry { get; set; }
        public FinancialEvent Event { get; set; }
    }
}
