/*
 * Holds one supplier address row: its ids and address type, the street parts, city, state, country
 * and zip code, IBGE codes, and active and default flags. GetAddresDescription joins only the
 * street-level parts into one line and leaves out the city, state and zip code.
 */
using System.Linq;

namespace RalsaZo.Models.Person
{
    public class SupplierAddress
    {
        public int SupplierAddressID { get; set; }
        public int SupplierID { get; set; }
        public int AddressTypeID { get; set; }
        public int AddressID { get; set; }
        public string Address { get; set; }
        public string Number { get; set; }
        public string Complement { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Zipcode { get; set; }
        public int CityIbgeCode { get; set; }
        public int StateIbgeCode { get; set; }
        public bool IsActive { get; set; }
        public bool IsDefault { get; set; }

        /// <summary>
        /// Street, number, complement and district in one line, the parts that are filled.
        /// </summary>
        public string GetAddresDescription()
        {
            // Whitespace-only parts are dropped and the kept parts are trimmed, so " Rua A ",
            // "10", "" and "Centro" give "Rua A, 10, Centro"; if all four are blank the result is
            // an empty string.
            return string.Join(", ", new[] { Address, Number, Complement, District }.Where(part => !string.IsNullOrWhiteSpace(part)).Select(part => part.Trim()));
        }
    }
}
