using System;
using System.Collections.Generic;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Location;

namespace RalsaZo.Models.Tax
{
    /// <summary>
    /// Tax rule for one regime, tribute and invoice model. The In* flags pick the document types it
    /// applies to. TaxMatrixRuleList limits it by state, item or NCM. The string fields below
    /// TaxClassID hold display names that sit beside the numeric IDs, so both must be kept in step
    /// when a rule is edited.
    /// </summary>
    public class TaxMatrix
    {
        // Identificador da tabela
        public int TaxMatrixID { get; set; }
        // Identificador do Regime Tributário
        public int TaxRegimeID { get; set; }
        // Identificador da tributação p/ cálculo de impostos (ICMS, CONFINS e PIS)
        public int TaxTributeID { get; set; }
        // Modelo de documento fiscal
        public int InvoiceModelID { get; set; }
        // Identificador da Natureza da Operação
        public int? TransactionNatureID { get; set; }
        // Nome/Descrição da regra de tributação
        public string TaxMatrixName { get; set; }
        // Aplica na NFe
        public bool InNfe { get; set; }
        // Aplica na NFCe
        public bool InNFCe { get; set; }
        // Aplica na CTe
        public bool InCTe { get; set; }
        // Se está ativo e pode ser utilizado
        public bool InActive { get; set; }
        // Id do CFOP aplicado sobre esta regra
        public int? TaxCfopID { get; set; }
        // Calcula o Imposto de Importação
        public bool InII { get; set; }
        // Aliquota de II
        public double IIAliquote { get; set; }
        // ID do CST do PIS a aplicar
        public int PisCstID { get; set; }
        // Aliquota do PIS
        public double PisAliquote { get; set; }
        // ID do CST da COFINS a aplicar
        public int COFINSCstID { get; set; }
        // Aliquota do COFINS
        public double COFINSAliquote { get; set; }
        // ID do CST do IPI a aplicar
        public int IPICstID { get; set; }
        // Aliquota do IPI
        public double IPIAliquote { get; set; }
        // ID do CST do ICMS a aplicar
        public int ICMSCstID { get; set; }
        // Aliquota do ICMS
        public double ICMSAliquote { get; set; }
        // Aliquota do FCP
        public double FcpAliquote { get; set; }
        // Percentual da redução da base de cálculo
        public double ReductionPercentual { get; set; }
        // Indica se é uma Regra para não contribuinte
        public bool InNotPayer { get; set; }
        // Indica se é uma Regra para entregas situadas em outros estados
        public bool InCfopST { get; set; }
        // ID do Modo de Aplicação do ICMS
        public int TaxIcmsModeID { get; set; }
        // ID do Modo de Aplicação do ICMS-ST
        public int TaxIcmsSTModeID { get; set; }
        // Aliquota da Substituição Tributária
        public double SubstitutionAliquote { get; set; }
        // Aliquota a ser usado se ev. MODE=Atribuir alíquota sobre base de cálculo
        public double ModeAliquote { get; set; }
        // Aliquota do Crédito ICMS so Simples Nacional
        public double AliquoteCredIcms { get; set; }
        // Aliquota da Margem de Valor Agregado
        public double AliquotModality { get; set; }
        // Preço Fixo
        public double FixedPrice { get; set; }
        // Preço atribuido na compra para cálculo do ST.
        public double PricePreviouslyRetained { get; set; }
        // Código do Benefício Fiscal a ser aplicado na NFe/NFCe
        public string BenefitCode { get; set; }
        // Percentual da redução da base de cálculo para o valor retido
        public double EffectiveReductionPercentual { get; set; }
        // Aliquota efetiva do valor retido.
        public double EffectiveTaxAliquote { get; set; }
        // Quantidade do item considerada no valor unitário do produto
        public double SubstituteTax { get; set; }
        // Aliquota de Isenção
        public double ExemptionAliquote { get; set; }
        // Valor da isenção
        public double TaxExemptionValue { get; set; }
        // Código da Isenção
        public int ExemptionCode { get; set; }
        // Percentual da redução da base de cálculo para o ICMS-ST
        public double SubstReductionPercentual { get; set; }
        // Aliquota do diferimento do imposto
        public double DeferralAliquote { get; set; }
        // Status da informacão 0-PDV, 1-Omega, 2-Compartilhado
        public int InSystem { get; set; }
        // Status da informacão em Homologação ou Produção
        public Nullable<bool> InHomologation { get; set; }
        // Identificador da Classificação de Tributo
        public Nullable<int> TaxClassID { get; set; }
        // Nome do Regime Tributário
        public string TaxRegimeName { get; set; }
        // CST do PIS Calculado
        public string PisCst { get; set; }
        // CST do COFINS Calculado
        public string CofinsCst { get; set; }
        // CST do IPI Calculado
        public string IpiCst { get; set; }
        // CST do ICMS Calculado
        public string IcmsCst { get; set; }
        // Nome&CFOP da Transação Aplicada
        public string CfopName { get; set; }
        // Natureza de Operação Aplicada sobre a Regra de Tributos 
        public string TransactionNatureName { get; set; }
        // Estado de Origem do Produto
        public string StateName { get; set; }
        // Nome e Código de barras do produto
        public string BarcodeProduct { get; set; }
        // NCM Aplicado sobre o produto
        public string NcmCode { get; set; }
        // Lista de Utilização das Regras de Tributação
        public List<TaxMatrixRule> TaxMatrixRuleList { get; set; }
        // Agrupamento de Tributos Calculados
        public List<TaxCalc> GroupedTaxCalc { get; set; }
        // Tributo
        public TaxCalcTribute TaxTribute { get; set; }
        // Classificação Fiscal
        public TaxClass TaxClass { get; set; }
        // Regime Tributário
        public TaxRegime TaxRegime { get; set; }
        // Estado
        public State State { get; set; }
        // CFOP
        public TaxCfop TaxCfop { get; set; }
        // Tipo de Item Fiscal
        public TaxItemType TaxItemType { get; set; }
        // Lista de Produtos aplicados
        public List<Item> ItemList { get; set; }
        // Lista de NCMs aplicados
        public List<Ncm> NcmList { get; set; }
        // CST
        public TaxCst TaxCst { get; set; }
    }

    /// <summary>
    /// Flat row for paged listings of tax rules. Its rates are float while TaxMatrix uses double,
    /// so copying a rate from TaxMatrix needs an explicit cast and can lose precision.
    /// </summary>
    public class TaxMatrixPagedList
    {
        // Identificador da tabela
        public int TaxMatrixID { get; set; }
        // Nome do Regime Tributário
        public string TaxRegimeName { get; set; }
        // Aplica para NFC-e
        public bool InNFCe { get; set; }
        // Aplica para NF-e
        public bool InNfe { get; set; }
        // Status
        public bool InActive { get; set; }
        // Aliquorta do PIS
        public float PisAliquote { get; set; }
        // CST do PIS
        public string PisCst { get; set; }
        // Aliquorta do COFINS
        public float CofinsAliquote { get; set; }
        // CST do CONFINS
        public string CofinsCst { get; set; }
        // Aliquorta do IPI
        public float IpiAliquote { get; set; }
        // CST do IPI
        public string IpiCst { get; set; }
        // Aliquorta do ICMS
        public float IcmsAliquote { get; set; }
        // CST do ICMS
        public string IcmsCst { get; set; }
        // Nome&CFOP da Transação Aplicada
        public string CfopName { get; set; }
        // Natureza de Operação Aplicada sobre a Regra de Tributos 
        public string TransactionNatureName { get; set; }
        // Estado de Origem do Produto
        public string StateName { get; set; }
        // Nome e Código de barras do produto
        public string BarcodeProduct { get; set; }
        // NCM Aplicado sobre o produto
        public string NcmCode { get; set; }

    }

    /// <summary>
    /// Binds a TaxMatrix to where it is used. TaxMatrixRuleValueID is read through
    /// TaxMatrixRuleTypeID: a state, item or NCM ID, or 0 for the general case. The same number
    /// means different records under different types.
    /// </summary>
    public class TaxMatrixRule
    {
        // Identificador da tabela
        public int TaxMatrixRuleID { get; set; }
        // Referência a Matriz de Tributo
        public int TaxMatrixID { get; set; }
        // Regra Aplicada (Estado, Item, NCM ou Geral)
        public TaxMatrixRuleTypeEnum TaxMatrixRuleTypeID { get; set; }
        // ID do Uso da Regra: ID do Estado, ID do Item, ID do NCM ou 0
        public int TaxMatrixRuleValueID { get; set; }
    }

    /// <summary>
    /// Lookup row for a tax regime, referenced by TaxMatrix.TaxRegimeID.
    /// </summary>
    public class TaxRegime
    {
        // Identificador da tabela
        public int TaxRegimeID { get; set; }
        // Nome do Regime Tributário
        public string Name { get; set; }

    }

    /// <summary>
    /// Back-office operation nature with its CFOP links, exposed to invoicing through
    /// ITransactionNatureInvoice. OperationTypeID is 1 for entry and 2 for exit. OperationType and
    /// ActiveValue are text forms of OperationTypeID and IsActive and must agree with them.
    /// </summary>
    public class TransactionNature : Fiscal.ITransactionNatureInvoice
    {
        // Identificador da tabela
        public int TransactionNatureID { get; set; }
        // Código da Natureza de Operação
        public string Code { get; set; }
        // Nome da Natureza de Operação
        public string Name { get; set; }
        // Descrição curta sobre a natureza de operação
        public string Description { get; set; }
        // Referência ao tipo de operação em 'OperationType' onde 1=Entrada, 2=Saída
        public int OperationTypeID { get; set; }
        // Nome do Tipo de Operação: 1=ENTRADA, 2=SAÍDA
        public string OperationType { get; set; }
        // Indica se a natureza de operação está Ativa
        public bool IsActive { get; set; }
        // Texto de Ativo/Inativo
        public string ActiveValue { get; set; }
        // Natureza de Operação Interna (está dentro do estado)
        public bool IsWithinState { get; set; }
        // Indica que é um cfop próprio
        public bool IsOwnEmitter { get; set; }
        // Indica se é um registro do sistema
        public bool IsSystem { get; set; }
        // Origem do registro (PDV, Omega ou Compartilhada)
        public int Origin { get; set; }
        // Indica se está física movimenta o estoque
        public bool IsStockMovement { get; set; }
        // Lista de relacionamento com o CFOP
        public List<TransactionNatureCfop> CfopList { get; set; }
        // Lista de relacionamento com os item e o CFOP
        public List<TransactionNatureCfopItem> CfopItemList { get; set; }

    }

    /// <summary>
    /// Link between an operation nature and a CFOP for one installation. Code, name, devolution
    /// flag and sale flag are read through Cfop, so those members depend on Cfop being loaded.
    /// </summary>
    public class TransactionNatureCfop : Fiscal.ITransactionNatureTaxCfopInvoice
    {
        // Identificador da tabela
        public int TransactionNatureCfopID { get; set; }
        // Referência ao CFOP
        public int TaxCfopID { get; set; }
        // Referência à natureza de Operação
        public int TransactionNatureID { get; set; }
        // Nome da Natureza de Operação
        public string TransactionNatureName { get; set; }
        // Identificador da instalação
        public int InstallID { get; set; }
        // Indica que é o CFOP Principal
        public bool IsMain { get; set; }
        // CFOP
        public TaxCfop Cfop { get; set; }
        // Indica se é um registro do sistema
        public bool IsSystem { get; set; }
        // Indica se aparece no NFC-e
        public bool ShowNFCe { get; set; }
        // Indica se aparece no CF-e/SAT
        public bool ShowCFe { get; set; }
        // Indica se é uma CFOP de substituiçõa tributária
        public bool IsCfopST { get; set; }
        // Indica se é CFOP de venda ou não
        public bool? IsCfopSale { get; set; }
        // Referência para a RalsaZo.Models.Fiscal.ITransactionNatureTaxCfopInvoice.TransactionNatureTaxCfopID
        public int TransactionNatureTaxCfopID
        {
            // Satisfies the invoice interface by giving back this row's own key.
            get
            {
                return TransactionNatureCfopID;
            }
        }
        // Código do CFOP
        public string TaxCfopCode
        {
            get
            {
                // Without a loaded Cfop the code is empty rather than an exception, so an empty
                // code can mean "not loaded" as well as "blank".
                if (this.Cfop == null) return string.Empty;
                return this.Cfop.Code;
            }
        }
        // Nome da Relação de Transação x CFOP
        public string Name
        {
            get
            {
                // Example: nature "Venda" with CFOP code "5102" named "Venda merc." gives "Venda -
                // [Cfop=5102] Venda merc.". The result is empty when Cfop is missing.
                if (this.Cfop == null) return string.Empty;
                return string.Format("{0} - [Cfop={1}] {2}", this.TransactionNatureName, this.Cfop.Code, this.Cfop.Name);
            }
        }
        // Indica se é um CFOP de devolução pela referência do Cfop
        public bool IsDevolutionCFOP
        {
            get
            {
                // An unloaded Cfop reads as "not devolution", so callers cannot tell a missing
                // Cfop from a false flag.
                if (this.Cfop == null) return false;
                return this.Cfop.IsDevolution;
            }
        }
        public int Code { get; set; }
        public TaxCfop TaxCfop { get; set; }
    }

    /// <summary>
    /// Per-item CFOP override for an operation nature within one installation. Code and sale flag
    /// are read through Cfop.
    /// </summary>
    public class TransactionNatureCfopItem : Fiscal.ITransactionNatureTaxCfopItemInvoice
    {
        // Identificador da tabela
        public int TransactionNatureCfopItemID { get; set; }
        // Referência ao CFOP
        public int TaxCfopID { get; set; }
        // Referência à natureza de Operação
        public int TransactionNatureID { get; set; }
        // Identificador da instalação
        public int InstallID { get; set; }
        // Identificador do Produto
        public int ItemID { get; set; }
        // CFOP
        public TaxCfop Cfop { get; set; }
        // Produto
        public Item Item { get; set; }
        // Referência para a RalsaZo.Models.Fiscal.ITransactionNatureTaxCfopItemInvoice.TransactionNatureTaxCfopItemID
        public int TransactionNatureTaxCfopItemID
        {
            get
            {
                // Interface key is this row's own ID.
                return TransactionNatureCfopItemID;
            }
        }
        // Código do CFOP
        public string TaxCfopCode
        {
            get
            {
                // The code is empty when Cfop is not loaded.
                if (this.Cfop == null) return string.Empty;
                return this.Cfop.Code;
            }
        }
        // Indica se é CFOP de venda pela referência do Cfop
        public bool? IsCfopSale
        {
            get
            {
                // Gives null, not false, when Cfop is missing, so three states reach the caller.
                if (this.Cfop == null) return null;
                return this.Cfop.IsCfopSale;
            }
        }
    }

    /// <summary>
    /// Export shape of TransactionNature without Name, flags or CFOP lists.
    /// </summary>
    public class TransactionNatureExport
    {

        // Identificador da tabela
        public int TransactionNatureID { get; set; }
        // Código da Natureza de Operação
        public string Code { get; set; }
        // Descrição curta sobre a natureza de operação
        public string Description { get; set; }
        // Referência ao tipo de operação em 'OperationType' onde 1=Entrada, 2=Saída
        public int OperationTypeID { get; set; }
        // Nome do Tipo de Operação: 1=ENTRADA, 2=SAÍDA
        public string OperationType { get; set; }
        // Indica se a natureza de operação está Ativa
        public bool IsActive { get; set; }
        // Texto de Ativo/Inativo
        public string ActiveValue { get; set; }

    }

}
