/*
 * Pairs an EventID, marked as key, with a PaymentTypeID.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialEventExport
    {
        [Key]
        public int EventID { get; set; }
        public int PaymentTypeID { get; set; }
    }
}
