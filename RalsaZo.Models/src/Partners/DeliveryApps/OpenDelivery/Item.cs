/*
 * Plain data holder for an Open Delivery item; all fields are strings except image, an Image
 * object.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.OpenDelivery
{
    public class Item
    {
        public string id { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string unit { get; set; }
        public string externalCode { get; set; }
        public Image image { get; set; }
    }
}
