/*
 * Groups a coupon ID with its stock movement and event IDs.
 */
namespace RalsaZo.Models.Sync
{
    public class CouponIDsByOffilineID
    {
        public int CouponID { get; set; }
        public int StockMovementID { get; set; }
        public int EventID { get; set; }

        public CouponIDsByOffilineID()
        {
        }
    }
}
