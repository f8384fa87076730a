/*
 * Summary figures with no key: decimal totals and growth values, plus int amounts, for the Default
 * and Indebtedness groups.
 */
using System.ComponentModel.DataAnnotations;

namespace RalsaZo.Models.Financial
{
    public class FinancialPastEvents
    {
        public decimal TotalDefault { get; set; }
        public int AmountDefault { get; set; }
        public decimal DefaultGrowth { get; set; }
        public decimal TotalIndebtedness { get; set; }
        public int AmountIndebtedness { get; set; }
        public decimal IndebtednessGrowth { get; set; }
    }
}
