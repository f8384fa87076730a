using RalsaZo.Models.Common;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.PagaLeve
{
    /// <summary>
    /// Line item of a PagaLeve checkout order.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Item
    {
        /// <summary>
        /// Porcentagem a ser dividida com o split Ralsazo (0-100)
        /// </summary>
        [JsonProperty("commission")]
        public decimal Commission { get; set; }

        /// <summary>
        /// Nome do item
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Preço Unitário
        /// </summary>
        [JsonProperty("price")]
        public decimal Price { get; set; }

        /// <summary>
        /// Quantidade
        /// </summary>
        [JsonProperty("quantity")]
        public int Quantity { get; set; }

        /// <summary>
        /// Referência (pode ser o Código do produto, sku…)
        /// </summary>
        [JsonProperty("reference")]
        public string Reference { get; set; }

        /// <summary>
        /// Nome da categoria do produto (somente para fins operacionais)
        /// </summary>
        [JsonProperty("segment")]
        public string Segment { get; set; }

        /// <summary>
        /// ID do Seller
        /// </summary>
        [JsonProperty("seller_id")]
        public string seller_id { get; set; }

        /// <summary>
        /// Código do produto
        /// </summary>
        [JsonProperty("sku")]
        public string Sku { get; set; }

        /// <summary>
        /// URL que irá remeter ao item da venda
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }
    }

    /// <summary>
    /// PagaLeve checkout order sent to create an installment purchase.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Order
    {
        /// <summary>
        /// Valor total
        /// </summary>
        [JsonProperty("amount")]
        public decimal Amount { get; set; }

        /// <summary>
        /// Descrição da mensagem
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Lista de produtos ou serviços da venda
        /// </summary>
        [JsonProperty("items")]
        public List<Item> Items { get; set; }

        /// <summary>
        /// Referência para o cliente reconhecer a compra
        /// </summary>
        [JsonProperty("reference")]
        public string Reference { get; set; }

        /// <summary>
        /// Tipo do pedido, sempre deve ser manual
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Payer data for a PagaLeve order. The lower-case property names mirror the JSON keys.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Shopper
    {
        /// <summary>
        /// Data de nascimento do pagante
        /// </summary>
        [JsonProperty("birth_date")]
        public string birth_date { get; set; }

        /// <summary>
        /// CPF do pagante (11 dígitos)
        /// </summary>
        [JsonProperty("cpf")]
        public string Cpf { get; set; }

        /// <summary>
        /// Email do pagante
        /// </summary>
        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Nome
        /// </summary>
        [JsonProperty("first_name")]
        public string first_name { get; set; }

        /// <summary>
        /// Sobrenome
        /// </summary>
        [JsonProperty("last_name")]
        public string last_name { get; set; }

        /// <summary>
        /// Telefone
        /// </summary>
        [JsonProperty("phone")]
        public string Phone { get; set; }
    }

    /// <summary>
    /// PagaLeve transaction state. No JSON names are set, so binding relies on the property names.
    /// </summary>
    [IgnoreAngularGenerator]
    public class Transaction
    {
        /// <summary>
        /// Codigo externo do objeto
        /// </summary>
        public String Id { get; set; }

        /// <summary>
        /// Valor da transação
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Referencia da minha venda
        /// </summary>
        public String OrderReference { get; set; }

        /// <summary>
        /// Referencia de pagamento para vincular diversas transaçoes a uma só venda
        /// </summary>
        public String Reference { get; set; }

        /// <summary>
        /// Status da transação
        /// </summary>
        public String State { get; set; }

        /// <summary>
        /// Tipo de pagamento
        /// </summary>
        public String Type { get; set; }
    }
}
