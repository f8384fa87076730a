/*
 * Holds a delivery address twice over: as one formattedAddress string and as separate parts with
 * Coordinates. Nothing here keeps the two forms in step, so each must be filled on its own.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class DeliveryAddress
    {
        public string formattedAddress { get; set; }
        public string country { get; set; }
        public string state { get; set; }
        public string city { get; set; }
        public string neighborhood { get; set; }
        public string streetName { get; set; }
        public string streetNumber { get; set; }
        public string complement { get; set; }
        public string reference { get; set; }
        public string postalCode { get; set; }
        public Coordinates coordinates { get; set; }
    }
}
