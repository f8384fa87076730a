/*
 * Describes the order payload sent to Iti under Portuguese JSON keys. OrderResponse inherits every
 * field and adds the status and id_pedido, so one object carries both the request data and its
 * result.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Iti
{
    /// <summary>
    /// Classe que representa um pedido de um novo cliente.
    /// </summary>
    public class Order
    {
        [JsonProperty("municipio")]
        public string County { get; set; }

        [JsonProperty("valor")]
        public decimal Value { get; set; }

        [JsonProperty("valor_desconto")]
        public decimal DiscountValue { get; set; }

        [JsonProperty("valor_premio")]
        public decimal PremiumValue { get; set; }

        [JsonProperty("id_carrinho")]
        public string CartId { get; set; }

        [JsonProperty("itens_pedido")]
        public List<ItemsOrder> ItemsOrdered { get; set; }

        [JsonProperty("id_transacao")]
        public string TransactionID { get; set; }
    }

    /// <summary>
    /// A reply deserialized into this type also fills the inherited order fields wherever the reply
    /// repeats those keys.
    /// </summary>
    public class OrderResponse : Order
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("id_pedido")]
        public string OrderId { get; set; }
    }
}
