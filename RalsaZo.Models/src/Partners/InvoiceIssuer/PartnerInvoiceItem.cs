namespace RalsaZo.Models.Partners.InvoiceIssuer
{
    /// <summary>
    /// One invoice line with its fiscal codes and rates.
    /// </summary>
    public class PartnerInvoiceItem
    {
        /// <summary>
        /// Id do item na API solicitante. Formato -> 100000
        /// </summary>
        public int ItemLegacyCode { get; set; }
        /// <summary>
        /// Código de barras do produto.
        /// </summary>
        public string BarCode { get; set; }
        /// <summary>
        /// Código EAN, algumas empresas utilizam, outras não.
        /// </summary>
        public string EAN { get; set; }
        /// <summary>
        /// Preferencia a usar nome normalizado da ERP e NCMDataBase.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Nome antigo do produto, antes do processo de normalização e padronização.
        /// </summary>
        public string ClearName { get; set; }
        /// <summary>
        /// Unidade de medida, formato: Se Peça -> "PC".
        /// </summary>
        public string MeasureUnit { get; set; }
        /// <summary>
        /// Quantidade atual do produto em estoque.
        /// </summary>
        public double Quantity { get; set; }
        /// <summary>
        /// Valor de Custo do Produto.
        /// </summary>
        public double CostValue { get; set; }
        /// <summary>
        /// Valor da peça unica transacionada.
        /// </summary>
        public double SaleUnitValue { get; set; }
        /// <summary>
        /// Valor total de transação dessa peça do item passado. 
        /// Ex: Produto TT0001 -> 2 unidades ->  R$ 5,65 unidade uma unidade -> Danfe emitida com o mesmo uma unidade do produto por R$ 11,30.
        /// </summary>
        public double SaleTotalValue { get; set; }
        /// <summary>
        /// Valor de Desconto do Produto na Venda.
        /// </summary>
        public double Discount { get; set; }
        /// <summary>
        /// Indica Se a Venda é Isenta de Impostos.
        /// </summary>
        public int ItemTaxType { get; set; }
        /// <summary>
        /// CST ID do Item Caso Passado o Mesmo, Significa Que o Produto Faz Parte da Substituição Tributária.
        /// </summary>
        public int? CstID { get; set; }
        /// <summary>
        /// CFOP para Fins Comerciais (Decidir Para CFOP 6101 ou 6107)
        /// </summary>
        public int CFOPCode { get; set; }
        /// <summary>
        /// Retorno do Código Taxa Genérico Pré-Configurado
        /// </summary>
        public string TaxNcmCode { get; set; }
        /// <summary>
        /// Retorno do Código NCM do Item.
        /// </summary>
        public string TaxNcmCodeNumber { get; set; }
        /// <summary>
        /// Código de Exceção Para Algum Produto em Específico da Substituição Tributária.
        /// </summary>
        public string TaxNcmCodeException { get; set; }
        /// <summary>
        /// Valor do Tributo de NCM, Caso Esta Taxa Não Seja Decrescida(Aumentada).
        /// </summary>
        public double? TaxNcmCodeTotalTax { get; set; }
        /// <summary>
        /// Codigo CEST 
        /// </summary>
        public string CestCode { get; set; }
        /// <summary>
        /// Código ICMS do Produto
        /// </summary>
        public int? ICMSCst { get; set; }
        /// <summary>
        /// Valor do ICMS
        /// </summary>
        public double? ICMSAliquote { get; set; }
        /// <summary>
        /// Porcentagem de redução na Base de Calculo do ICMS
        /// </summary>
        public double? ICMSReductionBasePercentage { get; set; }
        /// <summary>
        /// Taxa de Isenção do Imposto do ICMS
        /// </summary>
        public double? ICMSExemptionAliquote { get; set; }
        /// <summary>
        /// Alíquota de Cálculo do ICMS
        /// </summary>
        public double? ICMSEffectiveAliquote { get; set; }
        /// <summary>
        /// Porcentagem efetiva a ser passada efetuar a redução do Base de Cálculo.
        /// </summary>
        public double? ICMSEffectiveReductionBasePercentage { get; set; }
        /// <summary>
        /// Código do CST PIS caso aja impostos Federais.
        /// </summary>
        public int? PISCst { get; set; }
        /// <summary>
        /// Porcentagem de Taxa do PIS (Aliquota PIS: 0.65/100% = Retorno)
        /// </summary>
        public double? PisAliquote { get; set; }
        /// <summary>
        /// Código do CST Cofins caso aja impostos Federais.
        /// </summary>
        public int? CofinsCst { get; set; }
        /// <summary>
        /// Porcentagem de Taxa do Cofins (Aliquota PIS: 0.65/100% = Retorno)
        /// </summary>
        public double? CofinsAliquote { get; set; }
        /// <summary>
        /// Código do CST IPI 
        /// </summary>
        public int? IpiCst { get; set; }
        /// <summary>
        /// Porcentagem do IPI 
        /// </summary>
        public double? IpiAliquote { get; set; }
        /// <summary>
        /// Taxa de Imposto Federal de Contribuição em Cima do Estado.
        /// </summary>
        public double? FCPAliquote { get; set; }
        /// <summary>
        /// Sequência do Produto Dentro das Notas EX: 001, 002, 003 ..
        /// </summary>
        public int? InvoiceItemSequencial { get; set; }
        /// <summary>
        /// Armazena o Numero do Pedido de Compra Caso Esta Venda Seja de Origem Interestadual, Deve Se Usada Uma Ordem de Compra Junto da Nota Fiscal.
        /// </summary>
        public string PurchaseOrderNumber { get; set; }
        /// <summary>
        /// Numero do Item Caso For Uma Venda Interestadual (Ibre).
        /// </summary>
        public int? PurchaseOrderItemNumber { get; set; }
        /// <summary>
        /// Avulso - Classificado por Órgãos Públicos o Código de Benefício Fiscal que o Estado e Municipio.
        /// </summary>
        public string BenefitCode { get; set; }
    }
}
