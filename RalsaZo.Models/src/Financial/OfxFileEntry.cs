/*
 * One OFX statement line; [Key] sits on AccountID, and Date is kept as a string. EventID, EntryID,
 * SuggestedEventID and DiscardID are plain ints alongside the virtual Entry, Event and
 * SuggestedEvent navigation properties.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class OfxFileEntry
    {
        [Key]
        public int AccountID { get; set; }
        public int BankID { get; set; }
        public string Agency { get; set; }
        public string Account { get; set; }
        public string BankName { get; set; }
        /// <summary>
        /// Balance and Value are decimals, unlike the double amounts on FinancialEntry and
        /// FinancialEvent.
        /// </summary>
        public decimal Balance { get; set; }
        public int SuggestedEventID { get; set; }
        public string Code { get; set; }
        public string AlternativeCode { get; set; }
        public string Date { get; set; }
        public string Description { get; set; }
        public decimal Value { get; set; }
        public string Checknum { get; set; }
        public string Obs { get; set; }
        public int DiscardID { get; set; }
        public int EventID { get; set; }
        public int EntryID { get; set; }
        public int Events { get; set; }
        public int Ocurrences { get; set; }
        public int PaymentTypeID { get; set; }



        public virtual FinancialEntry Entry { get; set; }
        public virtual FinancialEvent Event { get; set; }
        public virtual FinancialEvent SuggestedEvent { get; set; }
    }
}
