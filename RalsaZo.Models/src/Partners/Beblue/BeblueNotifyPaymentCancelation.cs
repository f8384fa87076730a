/*
 * Beblue payment-cancellation notice: the Request wrapper nests sale and payment ids under
 * NotifyPaymentCancelation, and the Receive type reports a sale id with a status string.
 */
namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueNotifyPaymentCancelationRequest
    {
        public BeblueNotifyPaymentCancelationSend NotifyPaymentCancelation { get; set; }
    }

    public class BeblueNotifyPaymentCancelationSend
    {
        public string SaleId { get; set; }
        public string PaymentId { get; set; }
    }


    public class BeblueNotifyPaymentCancelationReceive
    {
        public string SaleId { get; set; }
        public string Status { get; set; }
    }
}
