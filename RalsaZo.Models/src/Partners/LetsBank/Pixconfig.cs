/*
 * Ties a Pix key to a payment type, along with an active flag.
 */
using RalsaZo.Library;
using RalsaZo.Models.Financial;

namespace RalsaZo.Models.Partners.LetsBank
{
    public class PixConfig
    {
        public bool active { get; set; }
        public Pixkey key { get; set; }
        public PaymentType paymentType { get; set; }
    }
}
