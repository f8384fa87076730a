/*
 * Maps one Pluggy transaction onto typed properties through Newtonsoft JsonProperty names. The
 * amount is a non-nullable double, while the balance after it is nullable.
 */
using System;
using Newtonsoft.Json;
using RalsaZo.Models.Partners.Pluggy;

namespace RalsaZo.Models.Partners.Pluggy
{
    public class Transaction
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("currencyCode")]
        public string CurrencyCode { get; set; }
        [JsonProperty("amount")]
        public double Amount { get; set; }
        /// <summary>
        /// Nullable, so a transaction without a balance reads as null, not 0.
        /// </summary>
        [JsonProperty("balance")]
        public double? Balance { get; set; }
        /// <summary>
        /// Date and both timestamps are non-nullable DateTime, so a missing value leaves
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("date")]
        public DateTime Date { get; set; }
        [JsonProperty("accountId")]
        public string AccountId { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("createdAt")]
        public DateTime CreatedAt { get; set; }
        [JsonProperty("updatedAt")]
        public DateTime UpdatedAt { get; set; }
    }
}
