/*
 * Holds the credit decision reply from IziCredito, along with the installment options offered.
 * Hyphenated keys such as decision-code need JsonProperty because C# names can't hold hyphens.
 * Properties without an attribute match their key by name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.IziCredito
{
    public class GetPromotionsResponseApi
    {
        [JsonProperty("approved_flag")]
        public int ApprovedFlag { get; set; }
        public string Result { get; set; }
        public string Decision { get; set; }
        [JsonProperty("decision-code")]
        public string DecisionCode { get; set; }
        [JsonProperty("decision-reason")]
        public string DecisionReason { get; set; }
        public List<Installment> Installment { get; set; }
        [JsonProperty("offer-id")]
        public string OfferId { get; set; }
        [JsonProperty("expires-at")]
        public string ExpiresAt { get; set; }
        public string Messenger { get; set; }
    }
}
