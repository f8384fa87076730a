
/*
 * A plain data holder with no logic or validation that groups customer, store address, terms and
 * user login fields into one object.
 */
namespace RalsaZo.Models.Partners.Shipay
{
    /// <summary>
    /// Registration body; names are the partner's JSON keys, and store_pos_names lists every point
    /// of sale to create.
    /// </summary>
    public class ShipayRegistrationPub
    {
        public string customer_email { get; set; }

        public string customer_name { get; set; }

        public string payment_plan { get; set; }

        public string store_city { get; set; }

        public string store_neighborhood { get; set; }

        /// <summary>
        /// A single string field holds the store's tax identifier, whichever of the two document
        /// kinds its name lists.
        /// </summary>
        public string store_cnpj_cpf { get; set; }

        public string store_name { get; set; }

        public string[] store_pos_names { get; set; }

        public string store_postal_code { get; set; }

        public string store_state { get; set; }

        public string store_street { get; set; }

        public string store_street_number { get; set; }

        public string store_reference { get; set; }

        /// <summary>
        /// Being a bool, this defaults to false, so terms read as unaccepted unless set.
        /// </summary>
        public bool terms_accepted { get; set; }

        public string user_email { get; set; }

        public string user_full_name { get; set; }

        public string user_password { get; set; }

        public string user_phone { get; set; }
    }
}
