/*
 * A named category with an English label and an active flag.
 */
namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsMerchantCategory
    {
        public string Name { get; set; }
        public string English { get; set; }
        public bool Active { get; set; }
    }
}
