/*
 * Describes one customer by name, email, registry code, phone list, code, notes and an Address.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Vindi
{
    public class Customer
    {
        /// <summary>
        /// This is nullable, so null means no id is set.
        /// </summary>
        public int? id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string registry_code { get; set; }
        public List<Phone> phones { get; set; }
        public string code { get; set; }
        public string notes { get; set; }
        public Address address { get; set; }
    }
}
