/*
 * Queue message that carries an optional coupon ID and an optional devolution ID. Either one may
 * be null, and the empty constructor leaves both null.
 */
namespace RalsaZo.Models.Partners.Brarito.Informata
{
    public class InformataPostSaleQueueRequest
    {
        public int? CouponID { get; set; }
        public int? DevolutionID { get; set; }

        public InformataPostSaleQueueRequest()
        {
        }

        public InformataPostSaleQueueRequest(int? couponID,int? devolutionID)
        {
            CouponID = couponID;
            DevolutionID = devolutionID;
        }
    }
}
