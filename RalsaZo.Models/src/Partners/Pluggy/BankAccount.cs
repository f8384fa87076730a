/*
 * Maps a Pluggy bank account JSON object onto typed properties through Newtonsoft JsonProperty
 * names, with BankData nested for balances and overdraft figures. Fields whose shape can vary are
 * typed object, so they keep whatever value was read instead of forcing one type.
 */
using System;
using Newtonsoft.Json;
using RalsaZo.Models.Partners.Pluggy;

namespace RalsaZo.Models.Partners.Pluggy
{

    public class BankAccount
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("subtype")]
        public string Subtype { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// Non-nullable double, so a balance missing from the JSON leaves 0 rather than marking it
        /// absent.
        /// </summary>
        [JsonProperty("balance")]
        public double Balance { get; set; }
        [JsonProperty("currencyCode")]
        public string CurrencyCode { get; set; }
        [JsonProperty("itemId")]
        public string ItemId { get; set; }
        [JsonProperty("number")]
        public string Number { get; set; }
        /// <summary>
        /// Non-nullable, so a missing timestamp leaves DateTime.MinValue instead of null.
        /// </summary>
        [JsonProperty("createdAt")]
        public DateTime CreatedAt { get; set; }
        [JsonProperty("updatedAt")]
        public DateTime UpdatedAt { get; set; }
        [JsonProperty("marketingName")]
        public string MarketingName { get; set; }
        [JsonProperty("taxNumber")]
        public string TaxNumber { get; set; }
        [JsonProperty("owner")]
        public string Owner { get; set; }
        [JsonProperty("bankData")]
        public BankData BankData { get; set; }
        /// <summary>
        /// Typed object, so any JSON shape, null included, is accepted without a conversion error.
        /// </summary>
        [JsonProperty("creditData")]
        public object CreditData { get; set; }
    }

    public class BankData
    {
        [JsonProperty("transferNumber")]
        public string TransferNumber { get; set; }
        /// <summary>
        /// Nullable, unlike Balance, so a missing or null closing balance stays null instead of 0.
        /// </summary>
        [JsonProperty("closingBalance")]
        public double? ClosingBalance { get; set; }
        [JsonProperty("automaticallyInvestedBalance")]
        public double? AutomaticallyInvestedBalance { get; set; }
        /// <summary>
        /// These three overdraft values are typed object, so callers must check the runtime type
        /// before treating them as numbers.
        /// </summary>
        [JsonProperty("overdraftContractedLimit")]
        public object OverdraftContractedLimit { get; set; }
        [JsonProperty("overdraftUsedLimit")]
        public object OverdraftUsedLimit { get; set; }
        [JsonProperty("unarrangedOverdraftAmount")]
        public object UnarrangedOverdraftAmount { get; set; }
    }
}
