/*
 * Links a coupon item to a PBMAuth record by its PBMAuthBdID key.
 */
namespace RalsaZo.Models.Pos
{
    public class CouponItemPBMAuth
    {
        public int InstallID { get; set; }
        public int CouponItemID { get; set; }
        public int PBMAuthBdID { get; set; }
    }
}
