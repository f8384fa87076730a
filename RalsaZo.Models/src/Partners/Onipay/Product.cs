/*
 * Holds a single product UUID, kept as a string.
 */
namespace RalsaZo.Models.Partners.Onipay
{
    public class Product
    {
        public string productUUID { get; set; }
    }
}
