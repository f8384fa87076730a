namespace RalsaZo.Interfaces.Fiscal
{
    /// <summary>
    /// Interface do imposto de um item, representado no banco pela tabela "InvoiceCore.InvoiceItemTax".
    /// </summary>
    internal interface IInvoiceItemTax
    {
        /// <summary>
        /// Internal: only code in this assembly can see this interface.
        /// </summary>
        int InvoiceItemID { get; }//ID do item
        string Name { get; }//Nome do imposto
        int? Cst { get; }//Cst do imposto
        int? IcmsSTTaxModeID { get; }//Código do modelo de cálculo do ICMSST
        int? IcmsTaxModeID { get; }//Código do modelo de cálculo do ICMS
        double? Bc { get; }//Base de cálculo
        /// <summary>
        /// Rate applied to Bc. For example, Bc 100 at Aliq 18 gives Tax 18, if the rate is a
        /// percentage.
        /// </summary>
        double? Aliq { get; }
        double? Tax { get; }//Valor do imposto
        /// <summary>
        /// Only codes 1 and 2 are listed.
        /// </summary>
        int TaxTributeID { get; }//Tipo do imposto em códigos 1 = Não tributado, 2 = Isento
        double? AliqCred { get; }//Aliquota do crédito
        double? IcmsCred { get; }//Valor do ICMS em crédito
        string ActivityCode { get; }//Código da atividade
        string TaxationCode { get; }//Código da tributação
        string Cnae { get; }//CNAE
        /// <summary>
        /// Nullable values are null when the tax does not use them.
        /// </summary>
        double? FcpAliquote { get; }//Aliquota do FCP (Fundo de combate a probreza)
        double? StateAliquote { get; }//Aliquota estadual
        double? InterStateAliquote { get; }//Aliquota interestadual
        double? InterStatePercentage { get; }//Porcentagem do imposto interestadual
        double? BasisDestinationCalculation { get; }//Base de cálculo de destino
        double? Fcp { get; }//Valor do FCP
        double? ReductionPercentual { get; }//Porcentagem da redução
        double? AliquotModality { get; }//Aliquota da modalidade
        double? SenderIcms { get; }//Valor do ICMS do remetente
        double? ReceiverIcms { get; }//Valor do ICMS do destinatário
    }
}
