/*
 * Holds a Bcash account and inquire key, mapped to the JSON names "account" and "inquirekey".
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.BCash
{
    public class BcashConfiguration
    {
        [JsonProperty(PropertyName = "account")]
        public string Account { get; set; }
        [JsonProperty(PropertyName = "inquirekey")]
        public string InquireKey { get; set; }
    }
}
