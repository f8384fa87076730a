/*
 * Holds one address as eight strings, running from street and number through state and district.
 */
namespace RalsaZo.Models.Partners.Provu
{
    public class ProvuSimpleDeliveryAddress
    {
        public string Street { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        /// <summary>
        /// ZipCode is a string, so leading zeros are kept.
        /// </summary>
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string District { get; set; }
    }
}
