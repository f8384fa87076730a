/*
 * A slip discount: a decimal amount with an optional date and an optional percentage.
 */
using System;

namespace RalsaZo.Models.Partners.LetsBank.Slip
{
    public class Discount
    {
        public decimal amount { get; set; }
        public DateTime? discountDate { get; set; }
        public decimal? percentage { get; set; }
    }
}
