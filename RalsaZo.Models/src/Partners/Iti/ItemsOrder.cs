/*
 * Describes one item of an Iti order, serialized under the keys id_item, valor, quantidade_item
 * and descricao, with Value held as a decimal.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Iti
{
    public class ItemsOrder
    {
        [JsonProperty("id_item")]
        public string ItemId { get; set; }

        [JsonProperty("valor")]
        public decimal Value { get; set; }

        [JsonProperty("quantidade_item")]
        public int Quantity { get; set; }

        [JsonProperty("descricao")]
        public string Description { get; set; }
    }
}
