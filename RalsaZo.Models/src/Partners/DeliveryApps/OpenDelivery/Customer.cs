/*
 * Adds ordersCountOnMerchant, an int that defaults to 0, to id, name and documentNumber and a
 * nested Phone.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class Customer
    {
        public string id { get; set; }
        public string name { get; set; }
        public string documentNumber { get; set; }
        public int ordersCountOnMerchant { get; set; }
        public Phone phone { get; set; }
    }
}
