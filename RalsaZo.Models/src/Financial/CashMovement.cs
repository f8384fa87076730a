/*
 * Two data shapes for cash movements: CashMovement, keyed by EntryID and carrying links such as
 * TransferEntryID and EventID plus an event count, and CashMovementXls, which repeats only the
 * descriptive fields and drops every id and count.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
	public class CashMovement
	{
		[Key]
		public int EntryID { get; set; }
		public System.DateTime Date { get; set; }
		public string Account { get; set; }
		public string Description { get; set; }
		public string PaymentType { get; set; }
		public int TransferEntryID { get; set; }
		public string Type { get; set; }
		public decimal Value { get; set; }
		public int EventCount { get; set; }
		public int EventID { get; set; }
		public bool IsManual { get; set; }
	}
    public class CashMovementXls
    {
        public System.DateTime Date { get; set; }
        public string Account { get; set; }
        public string Description { get; set; }
        public string PaymentType { get; set; }
        public string Type { get; set; }
        public decimal Value { get; set; }
        public bool IsManual { get; set; }

    }
}
