/*
 * Defines a request for promotion consumption: store and customer identifiers, a timestamp, a
 * coupon code, totals, the list of ProductPromotion items, an access token and a type. Names use
 * lower case with underscores, so default serializers emit those exact names.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.FourReal.Api
{
    public class ConsumptionPromotionRequest
    {
        public string cc_id { get; set; }
        public string rede_id { get; set; }
        public string loja_id { get; set; }
        public string cnpj_loja { get; set; }
        public string cpf_cliente { get; set; }
        public DateTime data_hora { get; set; }
        public string codigo_cupom { get; set; }
        /// <summary>
        /// Monetary totals are strings, so decimal formatting is up to whoever fills them.
        /// </summary>
        public string valor_total_produtos_comprados { get; set; }
        public string valor_total_servicos { get; set; }
        public List<ProductPromotion> OperacaoItem { get; set; }
        public string token_de_acesso { get; set; }
        public string tipo { get; set; }
    }

    /// <summary>
    /// ProductPromotion likewise keeps points, amounts and quantity as strings.
    /// </summary>
    public class ProductPromotion
    {
        public string ProdutoNome { get; set; }
        public string ProdutoSKU { get; set; }
        public string ValorEmPontos { get; set; }
        public string ValorEmReais { get; set; }
        public string Quantidade { get; set; }
        public string TipoOperacao { get; set; }
    }
}
