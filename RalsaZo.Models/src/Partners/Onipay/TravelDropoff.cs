namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Address of delivery
    /// </summary>
    public class TravelDropoff
    {
        /// <summary>
        /// Recipient of the shipment who receives the goods
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Delivery Address
        /// </summary>
        public Address address { get; set; }
    }
}
