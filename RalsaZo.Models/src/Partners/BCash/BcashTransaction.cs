/*
 * Request body for a Bcash transaction, serialized with the camel case JSON names on each
 * property. The constructor creates a buyer, a payment method and an empty product list and sets
 * every string property to an empty string, so a new instance serializes those as "" rather than
 * null. CreditCard is the only member the constructor leaves unset, so it stays null until
 * assigned.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.BCash
{
    public class BcashTransaction
    {
        public BcashTransaction()
        {
            // Buyer and PaymentMethod start as instances, so callers can set their fields directly
            // without null checks.
            Buyer = new BcashBuyer();
            PaymentMethod = new BcashPaymentMethod();
            // Products starts as an empty list, which serializes as [] when no item is added.
            Products = new List<BcashProduct>();
            OrderId = "";
            SellerMail = "";
            Free = "";
            Freight = "";
            FreightType = "";
            Discount = "";
            Addition = "";
            URLReturn = "";
            URLNotification = "";
            Installments = "";
            CampaignId = "";
            Currency = "";
            AcceptedContract = "";
            ViewedContract = "";
            PlatformId = "";

        }

        [JsonProperty(PropertyName = "buyer")]
        public BcashBuyer Buyer { get; set; }
        [JsonProperty(PropertyName = "paymentMethod")]
        public BcashPaymentMethod PaymentMethod { get; set; }
        [JsonProperty(PropertyName = "products")]
        public List<BcashProduct> Products { get; set; }
        [JsonProperty(PropertyName = "creditCard")]
        public BcashCreditCard CreditCard { get; set; }
        [JsonProperty(PropertyName = "orderId")]
        public string OrderId { get; set; }
        [JsonProperty(PropertyName = "sellerMail")]
        public string SellerMail { get; set; }
        [JsonProperty(PropertyName = "free")]
        public string Free { get; set; }
        [JsonProperty(PropertyName = "freight")]
        public string Freight { get; set; }
        [JsonProperty(PropertyName = "freightType")]
        public string FreightType { get; set; }
        [JsonProperty(PropertyName = "discount")]
        public string Discount { get; set; }
        [JsonProperty(PropertyName = "addition")]
        public string Addition { get; set; }
        [JsonProperty(PropertyName = "urlReturn")]
        public string URLReturn { get; set; }
        [JsonProperty(PropertyName = "urlNotification")]
        public string URLNotification { get; set; }
        /// <summary>
        /// Installments is typed string, so it serializes as a JSON string such as "3", not the
        /// number 3.
        /// </summary>
        [JsonProperty(PropertyName = "installments")]
        public string Installments { get; set; }
        [JsonProperty(PropertyName = "campaignId")]
        public string CampaignId { get; set; }
        [JsonProperty(PropertyName = "currency")]
        public string Currency { get; set; }
        [JsonProperty(PropertyName = "acceptedContract")]
        public string AcceptedContract { get; set; }
        [JsonProperty(PropertyName = "viewedContract")]
        public string ViewedContract { get; set; }
        [JsonProperty(PropertyName = "platformId")]
        public string PlatformId { get; set; }

    }
}
