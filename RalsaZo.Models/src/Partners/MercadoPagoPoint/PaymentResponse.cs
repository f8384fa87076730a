namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    /// <summary>
    /// A payment as the Mercado Pago API answers it.
    /// </summary>
    public class PaymentResponse
    {
        public long id { get; set; }
        public string status { get; set; }
        public string status_detail { get; set; }

        public Payment BuildPayment()
        {
            return new Payment
            {
                PaymentId = id,
                Status = status,
                StatusDetail = status_detail
            };
        }
    }
}
