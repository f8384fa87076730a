/*
 * Pairs a reference ID and a cancellation ID with a PicPayStatusEnum status.
 */
namespace RalsaZo.Models.Partners.PicPay
{
    public class PicPayCancel
    {
        public string ReferenceID { get; set; }
        public string CancellationID { get; set; }
        public PicPayStatusEnum Status { get; set; }
    }
}
