/*
 * Holds product, price, user IP and duration, all kept as strings.
 */
namespace RalsaZo.Models.Partners.IziCredito
{
    public class GetIziCreditiPayment
    {
        public string Product { get; set; }
        public string ProductPrice { get; set; }
        public string UserIp { get; set; }
        public string Duration { get; set; }
    }
}
