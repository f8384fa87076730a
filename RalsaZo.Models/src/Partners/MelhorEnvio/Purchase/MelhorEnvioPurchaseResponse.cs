/*
 * Wraps a Purchase with five object-typed fields, so those fields take any value and need checking
 * before use.
 */
namespace RalsaZo.Models.Partners.MelhorEnvio.Purchase
{
    public class MelhorEnvioPurchaseResponse
    {
        public Purchase purchase { get; set; }
        public object digitable { get; set; }
        public object redirect { get; set; }
        public object message { get; set; }
        public object token { get; set; }
        public object payment_id { get; set; }
    }
}
