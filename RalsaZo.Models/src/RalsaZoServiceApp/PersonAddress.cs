/*
 * Address shape nested as Person.BillingAddress, with each member bound to a camelCase JSON key.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.RalsaZoServiceApp
{
    public class PersonAddress
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        /// <summary>
        /// Number and Zipcode are strings, so values with letters or leading zeros survive a round
        /// trip unchanged.
        /// </summary>
        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("complement")]
        public string Complement { get; set; }

        [JsonProperty("district")]
        public string District { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("zipcode")]
        public string Zipcode { get; set; }
        
        /// <summary>
        /// The only numeric member; a missing "cityIbgeCode" deserializes to 0.
        /// </summary>
        [JsonProperty("cityIbgeCode")]
        public int CityIbgeCode { get; set; }
        
    }
}
