/*
 * Holds card data as strings, so an expiry month such as 05 keeps its leading zero.
 */
namespace RalsaZo.Models.Partners.Onipay
{
    public class Card
    {
        public string pan { get; set; }
        public string name { get; set; }
        public string securityCode { get; set; }
        public string expirationMonth { get; set; }
        public string expirationYear { get; set; }
    }
}
