/*
 * Describes payment options; installments is nullable, so null means unset, distinct from 0.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class PaymentInfo
    {
        public string type { get; set; }
        public int? installments { get; set; }
        public string installments_cost { get; set; }
        public string voucher_type { get; set; }
    }
}
