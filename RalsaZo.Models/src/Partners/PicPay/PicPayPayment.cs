/*
 * Pairs a reference ID and an authorization ID with a PicPayStatusEnum status, in the same shape
 * as PicPayCancel.
 */
namespace RalsaZo.Models.Partners.PicPay
{
    public class PicPayPayment
    {
        public string ReferenceID { get; set; }
        public string AuthorizationID { get; set; }
        public PicPayStatusEnum Status { get; set; }
    }
}
