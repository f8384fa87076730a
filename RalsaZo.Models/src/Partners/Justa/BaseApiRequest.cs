/*
 * Base class for requests that carry IntegratorId, which is named integratorId under both
 * Newtonsoft.Json and System.Text.Json.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Justa
{
    public class BaseApiRequest
    {
        [JsonProperty(PropertyName = "integratorId")]
        [System.Text.Json.Serialization.JsonPropertyName("integratorId")]
        public string IntegratorId { get; set; }
    }
}
