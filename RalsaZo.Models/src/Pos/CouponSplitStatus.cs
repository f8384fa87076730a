/*
 * One part of a split coupon, identified by SplitIndex out of SplitTotal, with an optional
 * InvoiceID.
 */
namespace RalsaZo.Models.Pos
{
    public class CouponSplitStatus
    {
        public int CouponID { get; set; } 
        public int? InvoiceID { get; set; }
        public int SplitIndex { get; set; }
        public int SplitTotal { get; set; }
    }
}
