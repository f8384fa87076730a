/*
 * Gathers one client's active flag, access and secret keys, registration response and stored
 * authentication tokens.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    public class ShipayClientConfiguration
    {
        public bool IsActive { get; set; }

        public string AccessKey { get; set; }

        public string SecretKey { get; set; }

        public ShipayRegistrationPubResponse RegistrationPub { get; set; }

        public ShipayAuthentication ShipayAuthentication { get; set; }
    }
}
