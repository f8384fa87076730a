/*
 * Webhook notice for a validated bank account: the shared Brivato fields plus bank, agency,
 * account numbers with their digits, and a validation status.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Brivato
{
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class ValidatedAccount : BaseEntityWebhook
    {
        [JsonProperty("Banco")]
        public string Bank { get; set; }

        [JsonProperty("Agencia")]
        public string Agency { get; set; }

        [JsonProperty("DigitoAgencia")]
        public string AgencyNumber { get; set; }

        [JsonProperty("ContaCorrente")]
        public string AccountNumber { get; set; }

        [JsonProperty("DigitoContaCorrente")]
        public string AccountDigit { get; set; }

        /// <summary>
        /// Nullable, so a missing or null key leaves no status rather than a default member.
        /// </summary>
        [JsonProperty("Situacao")]
        public BankAccountStatus? Status { get; set; }

    }
}
