namespace RalsaZo.Models.Partners.InvoiceIssuer
{
    /// <summary>
    /// Tax rule matched by model, destination state, CFOP and NCM.
    /// </summary>
    public class PartnerTaxMatrix
    {
        public string PartnerLegacyCode { get; set; }
        /// <summary>
        /// Nome do Usuario Que Carrega o Preço do Produto. Aparece nos outros Itens para Reutilizar os mesmos.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 55 = Nota Fiscal Eletronica | 65 = Nota Fiscal Consumidor (CUPOM FISCAL) | Cupom Fiscal Eletrônico.
        /// </summary>
        public int InvoiceModel { get; set; }
        /// <summary>
        /// UF do Estado que Aparece na Hora da Venda Dinamica, Caso For Algo Já Habilitado.
        /// </summary>
        public string StateDestination { get; set; }
        /// <summary>
        /// Os Codigos CFOP podem ser Mapeados na Internet ou Podem Ser Confirmados no CFOP Escolhido para Produto Dentro das tabelas do Anotation ve qual o certo para cada situação.
        /// </summary>
        public int CfopCode { get; set; }
        /// <summary>
        /// Codigo NCM do Produto.
        /// </summary>
        public string NcmCode { get; set; }
        /// <summary>
        /// Caso essa Taxa Seja Para o Consumidor Final.
        /// </summary>
        public bool IsConsumer { get; set; }
        /// <summary>
        /// Se o Imposto for Sobre o Produto (1) na Nota Fiscal, Se For No Serviço (2).
        /// </summary>
        public int TaxTribute { get; set; }
        /// <summary>
        /// Código CST para o Pagamento do Taxa Como Determina a Lei Fiscal.
        /// </summary>
        public int CstCode { get; set; }
        /// <summary>
        /// Imposto Efetivo Em Relação ao Recebimento na Hora da Emissão da Mesma.
        /// </summary>
        public double Aliquote { get; set; }
        /// <summary>
        /// Aliquota de Sobre Taxa para Envio em Convênio Contrário a Este Estado.
        /// </summary>
        public double? FcpAliquote { get; set; }
        /// <summary>
        /// Caso ICMS Possa Vir com Substituição, Veja nas tabelas da Lei, São Diferentes dos Outros.
        /// </summary>
        public int? IcmsMode { get; set; }
        /// <summary>
        /// Números de ICMS que Pode Vir com Subsituição, Pode Ser Preenchido Com as Tabelas da Lei Também.
        /// </summary>
        public int? IcmsSTMode { get; set; }
        /// <summary>
        /// Alíquota de Crédito Caso Dentro do Estado da Loja.
        /// </summary>
        public double? AliquoteCreditIcms { get; set; }
        /// <summary>
        /// Valor Fixado Sobre Base de Cálculo
        /// </summary>
        public double? FixedPrice { get; set; }
        /// <summary>
        /// Caso Haja Um Preco Já Pago Pela Retenção Vai Passar Esse Valor Correto.
        /// </summary>
        public double? PricePreviouslyRetained { get; set; }
        /// <summary>
        /// Muitos Órgãos Publicos Passam Um Codigo de Benefício, Que Contemplam Ele Com Uma Taxa Menor, Preenche Caso Haja o Mesmo.
        /// </summary>
        public string BenefitCode { get; set; }
        /// <summary>
        /// Porcentagem Equivalente à Redução Efetiva Necessária Para o Percentual Correto da Emissão.
        /// </summary>
        public double? EffectiveReductionPercentual { get; set; }
        /// <summary>
        /// ALíquota Efetivo do ICMS Sobre o Produto
        /// </summary>
        public double? EffectiveTaxAliquote { get; set; }
        /// <summary>
        /// Aliquota de Beneficiamento, Tem de ser calculada sobre o Produto.
        /// </summary>
        public double? ExemptionAliquote { get; set; }
        /// <summary>
        /// Caso Haja Alguma Taxa Já Retida Com Outro Beneficiamento, Passar Ela Aqui.
        /// </summary>
        public double? TaxExemptionValue { get; set; }
        /// <summary>
        /// O Codigo de Exemoção é Multilateral Pede Para Eles Fornecerem Alguma Documentação Auxiliar, Vai na Descrição. Concavio ou Outros.
        /// </summary>
        public int? ExemptionCode { get; set; }
        /// <summary>
        /// Alíquota Que Efetiva a Redução no Produto para Substituição Tributária.
        /// </summary>
        public double? STReductionPercentual { get; set; }
        /// <summary>
        /// Tem de Ser Calculado Efetivamente Com Tabelas da Lei Para Poder Saber de Deferimento Antecipado Que Alguns Estados Possuem.
        /// </summary>
        public double? DeferralAliquote { get; set; }
        /// <summary>
        /// Porcentagem Efetiva para Efetuar a Redução da Base de Cálculo da Mesma.
        /// </summary>
        public double? ReductionPercentual { get; set; }
    }
}
