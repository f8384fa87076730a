/*
 * Webhook notice for a lot change: it inherits the shared Brivato fields and adds a lot number and
 * an optional lot status.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Brivato
{
    [RalsaZo.Models.Common.IgnoreAngularGenerator]
    public class ChangedLot : BaseEntityWebhook
    {
        [JsonProperty("IdContaCorrente")]
        public string LotNumber { get; set; }

        [JsonProperty("StatusLote")]
        public BrivatoLoteStatusEnum? LotStatus { get; set; }

    }
}
