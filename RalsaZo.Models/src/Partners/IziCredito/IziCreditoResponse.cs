/*
 * Holds the decision reply from IziCredito. It has the fields of GetPromotionsResponseApi except
 * installments, offer id and expiry, with hyphenated keys mapped through JsonProperty.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.IziCredito
{
    public class IziCreditoResponse
    {
        [JsonProperty("approved_flag")]
        public int ApprovedFlag { get; set; }
        public string Result { get; set; }
        public string Decision { get; set; }
        [JsonProperty("decision-code")]
        public string DecisionCode { get; set; }
        [JsonProperty("decision-reason")]
        public string DecisionReason { get; set; }
        public string Messenger { get; set; }
    }
}
