/*
 * Holds the same three fields as IziCreditoProcess, serialized under the hyphenated keys offer-id,
 * installment-id and user-ip.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.IziCredito
{
    public class IziCreditoProcessToJson
    {
        [JsonProperty("offer-id")]
        public string Offer_id { get; set; }
        [JsonProperty("installment-id")]
        public string Installment_id { get; set; }
        [JsonProperty("user-ip")]
        public string User_ip { get; set; }
    }
}
