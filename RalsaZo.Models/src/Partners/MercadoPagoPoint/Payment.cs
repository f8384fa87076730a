/*
 * PaymentResponse.BuildPayment fills this from the API's id, status and status_detail.
 */
namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    public class Payment
    {
        public string Status { get; set; }
        public string StatusDetail { get; set; }
        public long PaymentId { get; set; }
    }
}
