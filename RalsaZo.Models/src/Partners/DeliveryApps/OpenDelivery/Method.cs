/*
 * Holds a method name with decimal value and changeFor, both of which read 0 when unset.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class Method
    {
        public string method { get; set; }
        public decimal value { get; set; }
        public decimal changeFor { get; set; }
    }
}
