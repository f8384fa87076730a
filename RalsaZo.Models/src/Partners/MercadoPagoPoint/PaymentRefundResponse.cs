using System;

namespace RalsaZo.Models.Partners.MercadoPagoPoint
{
    /// <summary>
    /// A refund as the Mercado Pago API answers it; a status the enum does not name reads as unknown.
    /// </summary>
    public class PaymentRefundResponse
    {
        public long id { get; set; }
        public long payment_id { get; set; }
        public string status { get; set; }

        public PaymentRefund BuildPaymentRefund()
        {
            return new PaymentRefund
            {
                Id = id,
                PaymentId = payment_id,
                Status = Enum.TryParse(status, true, out PaymentRefundStatus refundStatus) ? refundStatus : PaymentRefundStatus.unknown
            };
        }
    }
}
