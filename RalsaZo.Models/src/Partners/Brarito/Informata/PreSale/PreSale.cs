/*
 * Holds one pre-sale order as a tree: the PreSale header carries totals, a Client, a delivery
 * Address and a list of Item lines, each Item lists its Lote records, and a Client owns its own
 * Phone and Address lists. Almost every value is nullable or a string, so an unset field reads as
 * null rather than 0 or false. Dates are plain strings, so any parsing or format check happens
 * outside these types.
 */
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brarito.Informata.PreSale
{
    public class PreSale
    {
        public int? codigo { get; set; }
        public int? codigoUnidadeLoja { get; set; }
        public string dataPedido { get; set; }
        public int? codigoAtendente { get; set; }
        public Client cliente { get; set; }
        /// <summary>
        /// Nullable bool, so it has three states: true, false, or null when never set.
        /// </summary>
        public bool? tipoDelivery { get; set; }
        /// <summary>
        /// Reuses the same Address type that fills Client.enderecos.
        /// </summary>
        public Address enderecoDelivery { get; set; }
        public decimal? valorFreteDelivery { get; set; }
        /// <summary>
        /// The Normal and Praticado totals run parallel to precoNormal and precoPraticado on each
        /// Item. Nothing here computes them from itens, so the totals and the item prices can
        /// disagree.
        /// </summary>
        public decimal? valorTotalNormal { get; set; }
        public decimal? valorTotalPraticado { get; set; }
        public int? quantidadeTotalItens { get; set; }
        public int? quantidadeTotalUnidades { get; set; }
        public List<Item> itens { get; set; }
    }

    public class Client
    {
        public int? codigoCliente { get; set; }
        public string nomeCliente { get; set; }
        public string email { get; set; }
        public string tipoCliente { get; set; }
        public string numeracaoDocumento { get; set; }
        public List<Phone> telefones { get; set; }
        public List<Address> enderecos { get; set; }
    }

    public class Phone
    {
        public int? codigoChamadaLongaDistancia { get; set; }
        public string numero { get; set; }
        public string complementoRamal { get; set; }
    }

    public class Address
    {
        public string cep { get; set; }
        public string logradouro { get; set; }
        public string numero { get; set; }
        public string bairro { get; set; }
        public string cidade { get; set; }
        public string uf { get; set; }
        public string abreviacaoPais { get; set; }
        public string complemento { get; set; }
        public string referenciaEntrega { get; set; }
        public string enderecoPrincipal { get; set; }
    }

    public class Item
    {
        public string codigoProduto { get; set; }
        public decimal? quantidadeReceitada { get; set; }
        public decimal? quantidadeVendida { get; set; }
        public decimal? precoNormal { get; set; }
        public decimal? precoPraticado { get; set; }
        public string nsu { get; set; }
        public string usoProlongado { get; set; }
        /// <summary>
        /// isPbm, pbmConfirmado and pbmAutorizado are strings, not bools, so whatever marker they
        /// hold is compared as text.
        /// </summary>
        public string isPbm { get; set; }
        public int? codigoPbm { get; set; }
        public string descricaoPbm { get; set; }
        public decimal? precoPbm { get; set; }
        public string pbmConfirmado { get; set; }
        public string pbmAutorizado { get; set; }
        public string dataAutorizacao { get; set; }
        public string numeroCartao { get; set; }
        public List<Lote> lotes { get; set; }
    }

    public class Lote
    {
        /// <summary>
        /// Unlike the other numbers in this tree, codigo is a plain int, so an unset value reads as
        /// 0, not null.
        /// </summary>
        public int codigo { get; set; }
        public string lote { get; set; }
        public string dataFabricacao { get; set; }
        public string dataValidacao { get; set; }
        public string ms { get; set; }
        public decimal? quantidade { get; set; }
    }
}
