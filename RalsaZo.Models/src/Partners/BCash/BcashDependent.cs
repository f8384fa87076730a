/*
 * Internal email and value pair for the JSON names "email" and "value"; both start as empty
 * strings, so they serialize as "" instead of null.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.BCash
{
    class BcashDependent
    {
        public BcashDependent()
        {
            Email = "";
            Value = "";

        }
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }
}
