namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    /// <summary>
    /// Refund record linking a refund id to a payment id and its status.
    /// </summary>
    public class PaymentRefund
    {
        public long Id { get; set; }

        public long PaymentId { get; set; }

        public PaymentRefundStatus Status { get; set; }
    }
}
