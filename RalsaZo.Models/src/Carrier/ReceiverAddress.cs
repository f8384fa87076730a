/*
 * Gathers a shipment receiver's address, contact and document fields as plain strings, with
 * IsCompany as the only flag; nothing here validates or formats them.
 */
namespace RalsaZo.Models.Carrier
{
    public class ReceiverAddress
    {
        public string Street { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string Neighborhood { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        /// <summary>
        /// PhoneNumber and Phone are separate properties, and nothing here copies one into the
        /// other.
        /// </summary>
        public string PhoneNumber { get; set; }
        public string Country { get; set; }
        public string Email { get; set; }
        public string ReceiverDocument { get; set; }
        public bool IsCompany { get; set; }
        public string Ie { get; set; }
        public string OfficialName { get; set; }
        public string Phone { get; set; }
        public string ReceiverName { get; set; }
        public string Reference { get; set; }
    }
}
