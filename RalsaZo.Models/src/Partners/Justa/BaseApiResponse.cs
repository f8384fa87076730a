/*
 * Common response fields success, message and code. Each is named for both Newtonsoft.Json and
 * System.Text.Json, so either serializer maps the same JSON.
 */
namespace RalsaZo.Models.Partners.Justa
{
    public class BaseApiResponse
    {
        /// <summary>
        /// Each serializer ignores the other library's attribute, so both attributes are kept to
        /// fix the JSON name under each.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "success")]
        [System.Text.Json.Serialization.JsonPropertyName("success")]
        public bool Success { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "message")]
        [System.Text.Json.Serialization.JsonPropertyName("message")]
        public string Message { get; set; }
        [Newtonsoft.Json.JsonProperty(PropertyName = "code")]
        [System.Text.Json.Serialization.JsonPropertyName("code")]
        public int Code { get; set; }
    }
}
