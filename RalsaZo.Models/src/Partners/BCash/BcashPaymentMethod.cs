/*
 * Payment method code mapped to "code"; the constructor sets it to an empty string, so it never
 * starts null.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.BCash
{
    public class BcashPaymentMethod
    {
        public BcashPaymentMethod()
        {
            Code = "";


        }
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }
    }
}
