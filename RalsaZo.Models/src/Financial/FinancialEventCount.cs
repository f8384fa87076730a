/*
 * For payments and receivings, today's and overdue counts as ints and their sums as doubles.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialEventCount
    {
        /// <summary>
        /// The [Key] attribute applies to TodayPaymentCount, the first property below it, despite
        /// the blank line.
        /// </summary>
        [Key]

        public int TodayPaymentCount { get; set; }
        public double TodayPayment { get; set; }

        public int OverduePaymentCount { get; set; }
        public double OverduePayment { get; set; }

        public int TodayReceivingCount { get; set; }
        public double TodayReceiving { get; set; }

        public int OverdueReceivingCount { get; set; }
        public double OverdueReceiving { get; set; }
    }
}
