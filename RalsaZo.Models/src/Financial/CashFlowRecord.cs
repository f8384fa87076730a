/*
 * Flat cash-flow record with no behavior, keyed by EntryID; it carries the EventID, DreAccountID
 * and ManagementAccounID links alongside a date, an amount, a balance, a credit flag and two
 * names.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class CashFlowRecord
    {
        [Key]
        public int EntryID { get; set; }
        public int EventID { get; set; }
        public int DreAccountID { get; set; }
        public int ManagementAccounID { get; set; }
        public System.DateTime Date { get; set; }
        public decimal Value { get; set; }
        public decimal Balance { get; set; }
        public bool IsCredit { get; set; }
        public string Name { get; set; }
        public string PersonName { get; set; }
    }
}
