using System.Collections.Generic;

namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Classe para InvoiceItemTax - Prospecto.
    /// </summary>
    public class InvoiceItemTax
    {
        /// <summary>
        /// Identificador do InvoiceItem.
        /// </summary>        
        public int InvoiceItemTaxID { get; set; }

        /// <summary>
        /// Identificador do Item.
        /// </summary>        
        public int InvoiceItemID { get; set; }

        /// <summary>
        /// Descrição do Imposto.
        /// </summary>        
        public string Name { get; set; }

        /// <summary>
        /// Identificador da CST.
        /// </summary>        
        public int? Cst { get; set; }

        public int? IcmsSTTaxModeID { get; set; }

        public int? IcmsTaxModeID { get; set; }

        public double? Bc { get; set; }

        public double? BcST { get; set; }

        public double? BcRetained { get; set; }

        public double? BcSinglePhase { get; set; }   

        public double? BcSinglePhaseRetained { get; set; }
                
        public double? Aliq { get; set; }

        public double? Tax { get; set; }

        public double? TaxSinglePhase { get; set; }

        public double? TaxRetained { get; set; }

        public int TaxTributeID { get; set; }

        /// <summary>
        /// Aliquota para credito de ICMS do SIMPLES.
        /// </summary>        
        public double? AliqCred { get; set; }

        /// <summary>
        /// Valor do ICMS do Simples.
        /// </summary>        
        public double? IcmsCred { get; set; }

        /// <summary>
        /// Codigo de atividade do CNAE [Codigo de atividade]
        /// </summary>     
        public string ActivityCode { get; set; }

        /// <summary>
        /// Codigo de tributação municipal [Código de tributação municipal]
        /// INFORMAR APENAS A TERCEIRA/QUARTA PARTE DESSE CÓDIGO
        /// EX: NO EXEMPLO 14.05.02 A 3ª PARTE É 05 E 4ª PARTE É 02
        /// PARTE8.2
        /// </summary>     
        public string TaxationCode { get; set; }

        /// <summary>
        /// Código Nacional de Atividade Econômica - [Classificação Nacional de Atividades Econômicas do Solicitante]    
        /// </summary>
        public string Cnae { get; set; }

        public double? FcpAliquote { get; set; }

        /// <summary>
        /// Aliquota Estadual.
        /// </summary>        
        public double? StateAliquote { get; set; }
        /// <summary>
        /// Aliquota Interestadual.
        /// </summary>        
        public double? InterStateAliquote { get; set; }
        /// <summary>
        /// % de entrada.
        /// </summary>        
        public double? InterStatePercentage { get; set; }
        /// <summary>
        /// Base do de calculo do destinatario deverá ja ser informado descontado.
        /// </summary>        
        public double? BasisDestinationCalculation { get; set; }
        /// <summary>
        /// Aliquota do Fcp.
        /// </summary>        
        public double? Fcp { get; set; }
        /// <summary>
        /// Aliquota do FcpST.
        /// </summary>        
        public double? FcpST { get; set; }

        public double? ReductionPercentual { get; set; }
        /// <summary>
        /// Aliquota de modalidade.
        /// </summary>        
        public double? AliquotModality { get; set; }
        /// <summary>
        /// Aliquota de substituição.
        /// </summary>        
        public double? AliquoteSubstitution { get; set; }
        /// <summary>
        /// Valor do tributo substituto.
        /// </summary>        
        public double? SubstituteTax { get; set; }
        
        /// <summary>
        /// Alíquota da substituição
        /// </summary>
        public double? SenderIcms { get; set; }

        public double? ReceiverIcms { get; set; }

        public int TempID { get; set; }

        public bool? in_icmsst { get; set; }



        /// <summary>
        /// TaxExemptionValue
        /// </summary>
        public double? TaxExemptionValue { get; set; }

        /// <summary>
        /// ExemptionCode
        /// </summary>
        public int? ExemptionCode { get; set; }

        /// <summary>
        /// SubstReductionPercentual
        /// </summary>
        public double? SubstReductionPercentual { get; set; }

        #region [ PROPRIEDADES DEFERIMENTO DO ICMS ]

        /// <summary>
        /// Alíquota efetiva (alíquota do imposto)
        /// </summary>
        public double? DeferralAliquote { get; set; }

        /// <summary>
        /// Valor diferido do imposto.
        /// </summary>
        public double? DeferralValue { get; set; }

        #endregion


        #region [ CONSTRUTORES ]

        public InvoiceItemTax()
        {
        }

        /// <summary>
        /// Builds a tax line from a calculated tax. tax must not be null.
        /// </summary>
        public InvoiceItemTax(ITaxCalcInvoice tax)
        {
            // Prefers the tribute name. Falls back to the tax's own name when the tribute name is
            // null.
            Name = tax.TaxTributeName ?? tax.Name;
            // A null or empty CST code becomes 0. Leading zeros are lost, e.g. "060" becomes 60. A
            // non-numeric code makes int.Parse throw FormatException. An out-of-range code makes
            // it throw OverflowException.
            Cst = string.IsNullOrEmpty(tax.TaxCstCode) ? 0 : int.Parse(tax.TaxCstCode);
            IcmsSTTaxModeID = tax.NfTaxIcmsSTModeID;
            IcmsTaxModeID = tax.NfTaxIcmsModeID;
            TaxTributeID = tax.TaxTributeID;

            //Preenchimento de valores zerados para resolver problema com valores nulos no webservice no select do tax
            Aliq = 0;
            Bc = 0;
            BcST = 0;
            BcRetained = 0;
            Tax = 0;
            DeferralValue = 0;

            // The amount fields not zeroed above, such as BcSinglePhase, TaxSinglePhase,
            // TaxRetained, Fcp and FcpST, stay null.
            ActivityCode = tax.ActivityCode;
            TaxationCode = tax.TaxationCode;
            Cnae = tax.Cnae;
            // The FCP rate goes into FcpAliquote. The Fcp property itself is not filled here.
            FcpAliquote = tax.FcpValue;
            ReductionPercentual = tax.ReductionPercentual;
            AliquotModality = tax.AliquotModality;
            AliquoteSubstitution = tax.AliquoteSubstitution;
            TaxExemptionValue = tax.TaxExemptionValue;
            ExemptionCode = tax.ExemptionCode;
            SubstReductionPercentual = tax.SubstReductionPercentual;
            DeferralAliquote = tax.DeferralAliquote;

            // StateAliquote is set only when NotTaxPayer is exactly 1. A null NotTaxPayer counts
            // as 0, which leaves StateAliquote null.
            if (tax.NotTaxPayer.GetValueOrDefault() == 1)
                StateAliquote = tax.Aliquote;
        }

        #endregion
    }
}
