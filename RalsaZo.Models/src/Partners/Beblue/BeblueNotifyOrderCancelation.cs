/*
 * Beblue order-cancellation notice: the Request wrapper nests the sale id under
 * NotifyOrderCancelation, and the Receive type returns a sale id with a status string.
 */
namespace RalsaZo.Models.Partners.Beblue
{
    public class BeblueNotifyOrderCancelationRequest
    {
        public BeblueNotifyOrderCancelationSend NotifyOrderCancelation { get; set; }
    }

    public class BeblueNotifyOrderCancelationSend
    {
        public string SaleId { get; set; }
    }


    public class BeblueNotifyOrderCancelationReceive
    {
        public string SaleId { get; set; }
        public string Status { get; set; }
    }
}
