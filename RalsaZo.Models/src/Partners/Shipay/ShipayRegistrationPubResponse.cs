/*
 * Holds a registration result: customer id, access and secret keys, registration and store ids,
 * and an array of client id entries.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    public class ShipayRegistrationPubResponse
    {
        public ShipayClientId[] client_ids { get; set; }

        public string customer_access_key { get; set; }

        public string customer_id { get; set; }

        public string customer_secret_key { get; set; }

        public string registration_id { get; set; }

        public string store_id { get; set; }
    }

    /// <summary>
    /// Each entry ties a client_id to a store POS id and a store POS name.
    /// </summary>
    public class ShipayClientId
    {
        public string client_id { get; set; }

        public string store_pos_id { get; set; }

        public string store_pos_name { get; set; }
    }
}
