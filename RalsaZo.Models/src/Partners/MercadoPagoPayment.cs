/*
 * Minimal payment view: a numeric ID and its MercadoPagoPaymentStatus value.
 */
namespace RalsaZo.Models.Partners
{
    public class MercadoPagoPayment
    {                
        public long ID { get; set; }        
        public MercadoPagoPaymentStatus Status { get; set; }        
    }
}
