/*
 * Holds id, name and documentNumber plus a nested Phone, which is null until set.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class Customer
    {
        public string id { get; set; }
        public string name { get; set; }
        public string documentNumber { get; set; }
        public Phone phone { get; set; }
    }
}
