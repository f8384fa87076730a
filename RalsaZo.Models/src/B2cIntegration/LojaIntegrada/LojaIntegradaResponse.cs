/*
 * Data shapes for a store API in which catalog listings, product details, prices, stock, invoices
 * and orders each have their own request and reply classes. The same entity often appears in more
 * than one shape. A product is LojaIntegradaItem in listings, with nested brand, price and
 * category objects, and LojaIntegradaItemDetail in detail views, where the same facts are plain
 * strings or lists of strings. A price is read as float, written as decimal through
 * PriceUpdateRequest, and returned as strings. An order is LojaIntegradaSaleOrder when fetched
 * singly and LojaIntegradaSaleOrderListObject inside a LojaIntegradaSaleOrderList page. Only the
 * Newtonsoft attributes on the stock request and the order listing change how properties are
 * serialized.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.B2cIntegration.LojaIntegrada
{
    [IgnoreAngularGeneratorAttribute]
    public class LojaIntegradaItem
    {
        public bool ativo { get; set; }
        /// <summary>
        /// caracteristicas, youtube and variacao_imagens use object, so any JSON shape is accepted
        /// without a fixed type, and readers must inspect the value at runtime.
        /// </summary>
        public object caracteristicas { get; set; }
        public List<Categoria> categorias { get; set; }
        public DateTime data_criacao { get; set; }
        public DateTime data_modificacao { get; set; }
        public string descricao { get; set; }
        public bool destaque { get; set; }
        public bool disponivel { get; set; }
        /// <summary>
        /// Estoque is shared with Variacao, so changing it alters both the product-level and the
        /// variant-level stock shape.
        /// </summary>
        public Estoque estoque { get; set; }
        public bool frete_gratis { get; set; }
        public string gtin { get; set; }
        public int id { get; set; }
        public List<Imagen> imagens { get; set; }
        public Marca marca { get; set; }
        public string mpn { get; set; }
        public string ncm { get; set; }
        public string nome { get; set; }
        public string nome_ordenavel { get; set; }
        /// <summary>
        /// Preco uses float for cheio and venda, while PriceUpdateRequest uses decimal. Converting
        /// between them can shift cents: 19.99f is stored as about 19.9899997711, so round before
        /// comparing or writing back.
        /// </summary>
        public Preco preco { get; set; }
        public bool preco_com_promocao { get; set; }
        public bool removido { get; set; }
        public Seo seo { get; set; }
        public string sku { get; set; }
        public string tipo { get; set; }
        public string url { get; set; }
        public bool usado { get; set; }
        public List<object> variacao_imagens { get; set; }
        /// <summary>
        /// variacoes holds full Variacao objects here, but LojaIntegradaItemDetail.variacoes is
        /// only a list of strings.
        /// </summary>
        public List<Variacao> variacoes { get; set; }
        public object youtube { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Estoque
    {
        public bool disponivel { get; set; }
        public bool gerenciado { get; set; }
        public int quantidade { get; set; }
        public int situacao_em_estoque { get; set; }
        public int situacao_sem_estoque { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Marca
    {
        /// <summary>
        /// Every Marca member is object, so id and nome may come back as numbers, strings or null,
        /// and must be checked before use.
        /// </summary>
        public object agregavel { get; set; }
        public object id { get; set; }
        public object nome { get; set; }
        public object nome_buscavel { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Preco
    {
        public float cheio { get; set; }
        public bool com_promocao { get; set; }
        /// <summary>
        /// promocional is object, unlike the float cheio and venda, so a missing promotion and a
        /// numeric one can share this slot.
        /// </summary>
        public object promocional { get; set; }
        public bool sob_consulta { get; set; }
        public bool tem_variacao { get; set; }
        public float venda { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Seo
    {
        public string description { get; set; }
        public string keywords { get; set; }
        public string title { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Categoria
    {
        /// <summary>
        /// Categoria exposes only nivel_1 with principal; deeper levels have no property here, so
        /// they are dropped on deserialization.
        /// </summary>
        public Nivel_1 nivel_1 { get; set; }
        public bool principal { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Nivel_1
    {
        public string agregavel { get; set; }
        public int id { get; set; }
        public string nome { get; set; }
        public object parent_id { get; set; }
        public int posicao { get; set; }
        public string url { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Imagen
    {
        public string caminho { get; set; }
        public int id { get; set; }
        public int posicao { get; set; }
        public bool principal { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Variacao
    {
        public int altura { get; set; }
        public bool ativo { get; set; }
        public int comprimento { get; set; }
        public bool disponivel { get; set; }
        public Estoque estoque { get; set; }
        public string gtin { get; set; }
        public int id { get; set; }
        public int largura { get; set; }
        public string mpn { get; set; }
        /// <summary>
        /// The variant keeps altura, comprimento and largura as int but peso as float, while the
        /// detail shape carries peso as a string.
        /// </summary>
        public float peso { get; set; }
        public Preco preco { get; set; }
        public bool preco_com_promocao { get; set; }
        public string sku { get; set; }
    }

    [IgnoreAngularGenerator]
    public class LojaIntegradaItemDetail
    {
        /// <summary>
        /// altura, largura and profundidade are nullable, so an unset size stays null instead of
        /// becoming zero as it does in Variacao.
        /// </summary>
        public int? altura { get; set; }
        public string apelido { get; set; }
        public bool ativo { get; set; }
        public bool bloqueado { get; set; }
        /// <summary>
        /// categorias, filhos, grades and variacoes are lists of strings here, not nested objects,
        /// so they must be resolved separately to reach full data.
        /// </summary>
        public List<string> categorias { get; set; }
        public DateTime data_criacao { get; set; }
        public DateTime data_modificacao { get; set; }
        public string descricao_completa { get; set; }
        public bool destaque { get; set; }
        public List<string> filhos { get; set; }
        public List<string> grades { get; set; }
        public string gtin { get; set; }
        public int id { get; set; }
        public object id_externo { get; set; }
        public Imagem_Principal imagem_principal { get; set; }
        /// <summary>
        /// ImagenDetail has the same thirteen members as Imagem_Principal, so the main image and
        /// each gallery entry can be handled the same way although they are separate types.
        /// </summary>
        public List<ImagenDetail> imagens { get; set; }
        public int? largura { get; set; }
        public string marca { get; set; }
        public string mpn { get; set; }
        public string ncm { get; set; }
        public string nome { get; set; }
        public object pai { get; set; }
        /// <summary>
        /// peso is a string here, so it needs parsing with a fixed culture before arithmetic,
        /// because a comma or a dot decimal separator reads differently under different cultures.
        /// </summary>
        public string peso { get; set; }
        public int? profundidade { get; set; }
        public bool removido { get; set; }
        public string resource_uri { get; set; }
        public string seo { get; set; }
        public string sku { get; set; }
        public string tipo { get; set; }
        public string url { get; set; }
        public string url_video_youtube { get; set; }
        public bool usado { get; set; }
        public List<string> variacoes { get; set; }
    }

    [IgnoreAngularGenerator]
    public class Imagem_Principal
    {
        public string caminho { get; set; }
        public string grande { get; set; }
        public string icone { get; set; }
        public int id { get; set; }
        public object id_anymarket { get; set; }
        public int imagem_id { get; set; }
        public string media { get; set; }
        public object mime { get; set; }
        public string pequena { get; set; }
        public object posicao { get; set; }
        public bool principal { get; set; }
        public string produto { get; set; }
        public string resource_uri { get; set; }
    }

    [IgnoreAngularGenerator]
    public class ImagenDetail
    {
        public string caminho { get; set; }
        public string grande { get; set; }
        public string icone { get; set; }
        public int id { get; set; }
        public object id_anymarket { get; set; }
        public int imagem_id { get; set; }
        public string media { get; set; }
        public object mime { get; set; }
        public string pequena { get; set; }
        public object posicao { get; set; }
        public bool principal { get; set; }
        public string produto { get; set; }
        public string resource_uri { get; set; }
    }


    [IgnoreAngularGenerator]
    public class LojaIntegradaNF
    {
        public string account_key { get; set; }
        public string access_key { get; set; }
        public string sale_number { get; set; }
        public string url { get; set; }
        /// <summary>
        /// Every NF member, including date, is a string, so no date or number parsing happens
        /// during deserialization.
        /// </summary>
        public string date { get; set; }
        public string invoice_number { get; set; }
        public string serie { get; set; }
    }

    [IgnoreAngularGenerator]
    public class PriceUpdateRequest
    {
        /// <summary>
        /// Prices are decimal when sent, and PriceUpdateResponse returns the same fields as
        /// strings, so comparing the sent and returned values needs a parse first.
        /// </summary>
        public decimal cheio { get; set; }
        public decimal custo { get; set; }
        public decimal promocional { get; set; }
    }

    [IgnoreAngularGenerator]
    public class PriceUpdateResponse
    {
        public string cheio { get; set; }
        public string custo { get; set; }
        public int id { get; set; }
        public string produto { get; set; }
        public string promocional { get; set; }
        public string resource_uri { get; set; }
    }

    //=========================== ORDERS ===================================

    [IgnoreAngularGenerator]
    public class LojaIntegradaSaleOrder
    {
        /// <summary>
        /// cliente is a nested object here but only a string in LojaIntegradaSaleOrderListObject,
        /// so list entries do not carry full customer data.
        /// </summary>
        public LojaIntegradaSaleOrderCliente cliente { get; set; }
        public string cliente_obs { get; set; }
        public LojaIntegradaSaleOrderCupomDesconto cupom_desconto { get; set; }
        public DateTime data_criacao { get; set; }
        /// <summary>
        /// data_expiracao and data_modificacao are nullable here, so a JSON null stays null.
        /// data_criacao is not nullable.
        /// </summary>
        public DateTime? data_expiracao { get; set; }
        public DateTime? data_modificacao { get; set; }
        public LojaIntegradaSaleOrderEnderecoEntrega endereco_entrega { get; set; }
        public List<LojaIntegradaSaleOrderEnvios> envios { get; set; }
        public object id_anymarket { get; set; }
        public object id_externo { get; set; }
        public List<LojaIntegradaSaleOrderItens> itens { get; set; }
        public int numero { get; set; }
        public List<LojaIntegradaSaleOrderPagamentos> pagamentos { get; set; }
        public string peso_real { get; set; }
        public string resource_uri { get; set; }
        public LojaIntegradaSaleOrderSituacao situacao { get; set; }
        public object utm_campaign { get; set; }
        /// <summary>
        /// The money and weight totals are strings. Parse them with a fixed culture before adding
        /// them, because a value such as "12.50" read under a culture that uses the comma as its
        /// decimal separator gives a different number.
        /// </summary>
        public string valor_desconto { get; set; }
        public string valor_envio { get; set; }
        public string valor_subtotal { get; set; }
        public string valor_total { get; set; }
    }

    [IgnoreAngularGenerator]
    public class LojaIntegradaSaleOrderCupomDesconto
    {
        public string codigo { get; set; }
        public bool cumulativo { get; set; }
        public string tipo { get; set; }
        public string valor { get; set; }
    }

    [IgnoreAngularGenerator]
    public class LojaIntegradaSaleOrderEnvios
    {
        public DateTime data_criacao { get; set; }
        public DateTime? data_modificacao { get; set; }
        public LojaIntegradaSaleOrderFormaEnvio forma_envio { get; set; }
        public int id { get; set; }
        public string objeto { get; set; }
        /// <summary>
        /// prazo is an int with no unit stated in this shape.
        /// </summary>
        public int prazo { get; set; }
        public string valor { get; set; }
    }

    [IgnoreAngularGenerator]
    public class LojaIntegradaSaleOrderFormaEnvio
    {
        public object code { get; set; }
        public int id { get; set; }
        public string nome { get; set; }
        public object tipo { get; set; }
    }


    [IgnoreAngularGenerator]
    public class LojaIntegradaSaleOrderConfiguracoes
    {
        public bool ativo { get; set; }
        public bool disponivel { get; set; }
    }

    [IgnoreAngularGenerator]
    public class LojaIntegradaSaleOrderParcelamento
    {
        /// <summary>
        /// Both installment fields are nullable, so a missing installment stays null instead of
        /// zero.
        /// </summary>
        public int? numero_parcelas { get; set; }
        public decimal? valor_parcela { get; set; }
    }

    [IgnoreAngularGenerator]
    public class LojaIntegradaSaleOrderList
    {
        /// <summary>
        /// The page envelope pairs meta with objects, and each entry in objects is a lighter order
        /// than LojaIntegradaSaleOrder.
        /// </summary>
        public LojaIntegradaSaleOrderListMeta meta { get; set; }
        public List<LojaIntegradaSaleOrderListObject> objects { get; set; }
    }

    [IgnoreAngularGenerator]
    public class LojaIntegradaSaleOrderListObject
    {
        /// <summary>
        /// cliente here is a string, not the nested customer object of the full order.
        /// </summary>
        public string cliente { get; set; }
        public DateTime data_criacao { get; set; }
        public DateTime? data_expiracao { get; set; }
        /// <summary>
        /// Non-nullable here, unlike in LojaIntegradaSaleOrder, so a null in the listing is skipped
        /// and leaves the default value.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime data_modificacao { get; set; }
        public object id_anymarket { get; set; }
        public object id_externo { get; set; }
        public int numero { get; set; }
        public string peso_real { get; set; }
        public string resource_uri { get; set; }
        public LojaIntegradaSaleOrderListSituacao situacao { get; set; }
        public object utm_campaign { get; set; }
        public string valor_desconto { get; set; }
        public string valor_envio { get; set; }
        public string valor_subtotal { get; set; }
        public string valor_total { get; set; }
    }

    [IgnoreAngularGenerator]
    public class SituacaoPedidoRequest
    {
        /// <summary>
        /// Only codigo is carried, so a status change is expressed as a single code string.
        /// </summary>
        public string codigo { get; set; }
    }

    //===============stock==================

    [IgnoreAngularGenerator]
    public class LojaIntegradaStockRequest
    {
        /// <summary>
        /// Only gerenciado and quantidade reach the serialized JSON. The two situacao fields below
        /// carry Newtonsoft's JsonIgnore, so they are neither written nor read by Newtonsoft.
        /// </summary>
        public bool gerenciado { get; set; }

        public int quantidade { get; set; }

        /// <summary>
        /// Values set on this property stay local to the object; Newtonsoft never sends them.
        /// </summary>
        [JsonIgnore]
        public int situacao_em_estoque { get; set; }

        [JsonIgnore]
        public int situacao_sem_estoque { get; set; }
    }

    [IgnoreAngularGenerator]
    public class LojaIntegradaStockResponse
    {
        public bool gerenciado { get; set; }
        public int id { get; set; }
        public string produto { get; set; }
        public int quantidade { get; set; }
        /// <summary>
        /// The reply adds quantidade_reservada and quantidade_disponivel beside quantidade, each
        /// stored as received with no relation enforced between them.
        /// </summary>
        public int quantidade_reservada { get; set; }
        public int quantidade_disponivel { get; set; }
        public string resource_uri { get; set; }
        public int situacao_em_estoque { get; set; }
        public int situacao_sem_estoque { get; set; }
    }


    [IgnoreAngularGenerator]
    public class LojaIntegradaVariacao
    {
        /// <summary>
        /// grade is a string, matching the string lists LojaIntegradaItemDetail uses for grades and
        /// variacoes.
        /// </summary>
        public string grade { get; set; }
        public int id { get; set; }
        public object id_externo { get; set; }
        public string nome { get; set; }
        public string resource_uri { get; set; }
    }


    [IgnoreAngularGenerator]
    public class ProductFilter
    {
        /// <summary>
        /// Unlike every other member in this file, LastModifiedDate is in PascalCase. It is a
        /// non-nullable DateTime, so a filter created without a date holds DateTime.MinValue.
        /// </summary>
        public DateTime LastModifiedDate { get; set; }
    }

}
