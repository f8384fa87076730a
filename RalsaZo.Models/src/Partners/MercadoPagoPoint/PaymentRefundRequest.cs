/*
 * Holds one decimal refund amount, which is 0 when unset.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class PaymentRefundRequest
    {
        public decimal amount { get; set; }
    }
}
