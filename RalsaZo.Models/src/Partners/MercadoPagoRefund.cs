/*
 * Refund record linking its own ID to the refunded PaymentID, both as strings.
 */
namespace RalsaZo.Models.Partners
{
    public class MercadoPagoRefund
    {
        public string ID { get; set; }       
        public string PaymentID { get; set; }
    }
}
