/*
 * Generic paged envelope holding total, totalPages and page counters around a Results payload of
 * type T. BankAccountResponse and TransactionResponse set T to a list.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Pluggy.Base
{
    [IgnoreAngularGenerator]
    public class PluggyBaseResponse<T>
    {
        [JsonProperty("total")]
        public int Total { get; set; }
        [JsonProperty("totalPages")]
        public int TotalPages { get; set; }
        [JsonProperty("page")]
        public int Page { get; set; }
        [JsonProperty("results")]
        public T Results { get; set; }
    }
}
