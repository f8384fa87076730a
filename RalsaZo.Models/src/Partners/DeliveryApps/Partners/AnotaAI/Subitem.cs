/*
 * Holds name and externalId, an int quantity, and decimal price and total. All are stored
 * independently and nothing is computed from them here.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.Partners.AnotaAI
{
    public class Subitem
    {
        public string name { get; set; }
        public int quantity { get; set; }
        public decimal price { get; set; }
        public decimal total { get; set; }
        public string externalId { get; set; }
    }
}
