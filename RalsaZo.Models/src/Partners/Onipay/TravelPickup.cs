namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Pickup address
    /// </summary>
    public class TravelPickup
    {
        /// <summary>
        /// Recipient of the shipment who takes the goods
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Pickup address
        /// </summary>
        public Address address { get; set; }
    }
}
