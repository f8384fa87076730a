/*
 * Shared contact and tax identity data serialized with Newtonsoft, which Company inherits.
 */
using Newtonsoft.Json;


namespace RalsaZo.Models.RalsaZoServiceApp
{
    public class Person
    {
        /// <summary>
        /// OfficialName, AlternativeName and LegacyId are public fields, not properties; Newtonsoft
        /// still maps them through JsonProperty, but code reflecting only over properties will not
        /// see them.
        /// </summary>
        [JsonProperty("officialName")]
        public string OfficialName;

        [JsonProperty("alternativeName")]
        public string AlternativeName;

        [JsonProperty("cpf")]
        public string Cpf { get; set; }

        [JsonProperty("cnpj")]
        public string Cnpj { get; set; }

        [JsonProperty("ie")]
        public string Ie { get; set; }

        [JsonProperty("im")]
        public string Im { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("whatsapp")]
        public string Whatsapp { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Nullable, so an absent or null "legacyId" stays null rather than becoming 0.
        /// </summary>
        [JsonProperty("legacyId")]
        public int? LegacyId;

        [JsonProperty("billingAddress")]
        public PersonAddress BillingAddress { get; set; }
    }
}
