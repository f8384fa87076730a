/*
 * Holds a short view of a coupon: ID, creation date, client name, cancel flag and value.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class CouponSummary
    {
        public int CouponID { get; set; }
        public DateTime CreationDate { get; set; }
        public string ClientName { get; set; }
        public bool Canceled { get; set; }
        public decimal Value { get; set; }
    }
}
