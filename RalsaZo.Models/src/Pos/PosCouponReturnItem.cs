/*
 * Records a return against one coupon item: the returned and exchanged amounts, the return value,
 * and the return date held as text.
 */
using System;

namespace RalsaZo.Models.Pos
{
    public class PosCouponReturnItem
    {
        public Int32 CouponItemID { get; set; }
        public String OfflineID { get; set; }
        public decimal ReturnAmount { get; set; }
        public decimal ExchangeAmount { get; set; }
        public CouponItem CouponItem { get; set; }
        public string ReturnDate { get; set; }
        public decimal ReturnValue { get; set; }
    }
}
