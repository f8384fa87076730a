/*
 * Request carrying a coupon id whose SAT sending status is to be checked.
 */
namespace CyraRel.Models
{
    public class CheckCouponSentSatRequest : BaseRequest
    {
        public string CouponID { get; set; }
    }
}
