/*
 * Holds a single acquire UUID, kept as a string.
 */
namespace RalsaZo.Models.Partners.Onipay
{
    public class ProductAcquire
    {
        public string productAcquireUUID { get; set; }
    }
}
