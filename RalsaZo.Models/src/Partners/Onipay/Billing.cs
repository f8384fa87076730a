namespace RalsaZo.Models.Partners.Onipay
{
    /// <summary>
    /// Billing address
    /// </summary>
    public class Billing
    {
        /// <summary>
        /// Name of the billed person
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Billing Address
        /// </summary>
        public Address address { get; set; }
    }
}
