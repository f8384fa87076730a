/*
 * Application user bound to camelCase JSON keys, including a stored password hash and a company
 * reference.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.RalsaZoServiceApp
{
    public class User
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Held as a string, the same type as Company.Id.
        /// </summary>
        [JsonProperty("companyId")]
        public string CompanyId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("cpf")]
        public string Cpf { get; set; }


        [JsonProperty("phone")]
        public string Phone { get; set; }

        /// <summary>
        /// Nullable, so an absent flag stays null and can be told apart from false.
        /// </summary>
        [JsonProperty("administrator")]
        public bool? Administrator { get; set; }

        [JsonProperty("passwordHash")]
        public string PasswordHash { get; set; }
    }
}
