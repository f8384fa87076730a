namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Shipping address
    /// </summary>
    public class Shipping
    {
        /// <summary>
        /// Recipient of the delivery who receives the merchandise
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Shipping Address
        /// </summary>
        public Address address { get; set; }
    }
}
