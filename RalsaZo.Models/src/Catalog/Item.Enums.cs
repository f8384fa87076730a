/*
 * Declares catalog enums for item file columns, vehicle species and types, and discount campaign
 * settings. The column enum takes implicit values in declaration order, and only its first 59
 * members carry a Description label text. The vehicle and discount enums use explicit numbers
 * starting at 1, so the default 0 is not a defined member of any of them.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Catalog
{
    /// <summary>
    /// Values follow declaration order: BarCode is 0, Errors is 58 and Wholesale is 115, so
    /// inserting or moving a member renumbers every later member and changes the meaning of any
    /// integer already stored or sent.
    /// </summary>
    public enum ItemFileColumnTypes
    {
        /// <summary>
        /// The label is the Description text, not the member name, so code that matches on labels
        /// needs these strings exactly, accents and spacing included.
        /// </summary>
        [Description("CÓDIGO DE BARRAS")]
        BarCode,
        [Description("TIPO DE PRODUTO")]
        ItemType,
        [Description("DESCRIÇÃO")]
        Name,
        [Description("PREÇO DE CUSTO")]
        Cost,
        [Description("PREÇO VENDA VAREJO")]
        SaleValue,
        [Description("PREÇO VENDA ATACADO")]
        WholesaleValue,
        [Description("QUANTIDADE MÍNIMA ATACADO")]
        WholesaleAmount,
        [Description("UNIDADE")]
        ItemUnitName,
        [Description("ATIVO")]
        Active,
        [Description("CATEGORIA DO PRODUTO")]
        CategoryName,
        [Description("SUBCATEGORIA DO PRODUTO")]
        SubcategoryName,
        [Description("MOVIMENTA ESTOQUE")]
        InStockValue,
        [Description("ESTOQUE MÍNIMO")]
        StockMinimumValue,
        [Description("QUANTIDADE EM ESTOQUE")]
        StockCurrentValue,
        [Description("MARCA")]
        BrandName,
        [Description("MODELO")]
        Model,
        [Description("CÓDIGO BALANÇA")]
        BalanceCode,
        [Description("CÓDIGO INTERNO")]
        InternalCode,
        [Description("TAGS")]
        Tags,
        /// <summary>
        /// TIPO is also the start of TIPO DE PRODUTO and TIPO NF, so a match on the beginning of a
        /// label cannot tell these three members apart.
        /// </summary>
        [Description("TIPO")]
        TaxItemTypeValue,
        [Description("NCM")]
        NcmCode,
        [Description("CFOP")]
        CfopCode,
        [Description("ORIGEM")]
        CstDescription,
        [Description("CEST")]
        CestCode,
        [Description("CATEGORIA PDV")]
        PdvGroup,
        [Description("BOTÃO PDV")]
        PdvCombo,
        [Description("CATEGORIA NA LOJA VIRTUAL")]
        EcommerceCategoryName,
        [Description("SUBCATEGORIA NA LOJA VIRTUAL")]
        EcommerceSubcategoryName,
        [Description("NOME NA LOJA VIRTUAL")]
        EcommerceName,
        [Description("PREÇO DE")]
        EcommerceListPrice,
        [Description("PREÇO POR")]
        EcommerceSaleValue,
        /// <summary>
        /// The dimension and weight labels state their units in the text: centimetres for size and
        /// kilograms for weight.
        /// </summary>
        [Description("ALTURA (cm)")]
        Heigth,
        [Description("LARGURA (cm)")]
        Width,
        [Description("PROFUNDIDADE (cm)")]
        Length,
        [Description("PESO (Kg)")]
        GrossWeith,
        [Description("DESCRIÇÃO DO PRODUTO")]
        Description,
        [Description("GARANTIA")]
        Warranty,
        [Description("ITENS INCLUSOS")]
        IncludedItens,
        [Description("ESPECIFICAÇÕES")]
        Specification,
        [Description("VENDA CONTROLADA")]
        ControlledSale,
        [Description("PREÇO MÁXIMO")]
        MaxSaleValue,
        [Description("COD ANVISA")]
        AnvisaCode,
        [Description("COD INTEGRAÇÃO")]
        IntegrationCode,
        [Description("TIPO NF")]
        InvoiceModel,
        [Description("ICMS CST")]
        IcmsCST,
        [Description("ICMS ALIQUOTA")]
        IcmsAliq,
        [Description("P. DE RED. DA BC DO ICMS")]
        IcmsReductionPercentual,
        [Description("ALIQUOTA FCP")]
        IcmsFCPAliquote,
        [Description("ICMS ST CST")]
        IcmsSTCST,
        [Description("ICMS ST ALIQUOTA")]
        IcmsSTAliq,
        [Description("ICMS ST ALIQUOTA SUBST.")]
        IcmsSTSubstitutionAliquote,
        [Description("ICMS ST MVA")]
        IcmsSTModeAliquote,
        [Description("P. DE RED. DA BC DO ICMS ST")]
        IcmsSTReductionPercentual,
        [Description("ALIQUOTA FCP ST")]
        IcmsSTFCPAliquote,
        [Description("PIS CST")]
        PisCST,
        [Description("PIS ALIQUOTA")]
        PisAliq,
        [Description("COFINS CST")]
        CofinsCST,
        [Description("COFINS ALIQUOTA")]
        CofinsAliq,
        /// <summary>
        /// Errors (58) is the last member with a Description, and a DescriptionAttribute lookup on
        /// any member after it finds none.
        /// </summary>
        [Description("Erros")]
        Errors,
        /// <summary>
        /// From AdditionalInfo (59) on, several names echo labelled members but are distinct
        /// values: Brand is 60 while BrandName is 14, and IcmsFCPAliq is 79 while IcmsFCPAliquote
        /// is 47.
        /// </summary>
        AdditionalInfo,
        Brand,
        Category,
        Cest,
        Cfop,
        CfopExternal,
        CfopExternalSp,
        CfopInternal,
        ControlledSaleValue,
        Department,
        EcommerceCategory,
        EcommerceDescription,
        EcommerceGrossWeith,
        EcommerceHeight,
        EcommerceIncludedItens,
        EcommerceLength,
        EcommerceSpecification,
        EcommerceSubcategory,
        EcommerceWarranty,
        EcommerceWidth,
        IcmsFCPAliq,
        IcmsSTFCPAliq,
        InvoiceType,
        IsInsert,
        ItemUnit,
        MaxDiscount,
        Ncm,
        NetWeight,
        ProductCodeB2c,
        Size,
        Subcategory,
        Tag,
        TaxItemType,
        TributationCFOP,
        TributationCOFINSAliquotOrValue,
        TributationCOFINSCST,
        TributationCSOSN,
        TributationCST,
        TributationCSTCOFINS,
        TributationCSTIPI,
        TributationCSTPIS,
        TributationCalcBasisCOFINS,
        TributationCalcBasisCOFINSST,
        TributationCalcBasisIPI,
        TributationCalcBasisPIS,
        TributationCalcBasisPISST,
        TributationICMSST,
        TributationIPIAliquotOrValue,
        TributationIPICST,
        TributationNFCe,
        TributationPISAliquotOrValue,
        TributationPISCST,
        TributationStCreditCSOSN,
        Unit,
        VariationName,
        Weight,
        Wholesale,
    }

    /// <summary>
    /// Values run from 1 to 6, so default(VehicleSpecieEnum) is 0, which names no member, and an
    /// unset field of this type holds that value.
    /// </summary>
    public enum VehicleSpecieEnum
    {
        /// <summary> Passageiro </summary>
        Passenger = 1,

        /// <summary> Carga </summary>
        Cargo = 2,

        /// <summary> Misto </summary>
        Mixed = 3,

        /// <summary> Competição </summary>
        Race = 4,

        /// <summary> Tração </summary>
        Traction = 5,

        /// <summary> Especial </summary>
        Special = 6
    }

    /// <summary>
    /// Numbers are explicit and skip 1, 9, 12, 15, 16 and 24, with no 0, so a cast such as
    /// (VehicleTypeEnum)9 still compiles and yields an unnamed value.
    /// </summary>
    public enum VehicleTypeEnum
    {
        /// <summary> Ciclomotor </summary>
        Moped = 2,

        /// <summary> Motoneta </summary>
        MotorScooter = 3,

        /// <summary> Motocicleta </summary>
        Motorcycle = 4,

        /// <summary> Triciclo </summary>
        Tricycle = 5,

        /// <summary> Automóvel </summary>
        Automobile = 6,

        /// <summary> Micro-ônibus </summary>
        MiniBus = 7,

        /// <summary> Ônibus </summary>
        Bus = 8,

        /// <summary> Reboque </summary>
        TrailerTruck = 10,

        /// <summary> Semirreboque </summary>
        SemiTrailerTruck = 11,

        /// <summary> Camioneta </summary>
        PickupTruckSUV = 13,

        /// <summary> Caminhão </summary>
        Truck = 14,

        /// <summary> Caminhão-trator </summary>
        TruckTractor = 17,

        /// <summary> TrWheel </summary>
        TrWheel = 18,

        /// <summary> TrMets </summary>
        TrMets = 19,

        /// <summary> TrMixed </summary>
        TrMixed = 20,

        /// <summary> Quadriciclo </summary>
        Quadricycle = 21,

        /// <summary> Chassi/Plataforma </summary>
        ChassisPlatform = 22,

        /// <summary> Caminhonete </summary>
        PickupTruck = 23,

        /// <summary> Utilitário </summary>
        Utility = 25,

        /// <summary> Motor Home </summary>
        MotorHome = 26,
    }

    /// <summary>
    /// Starts at 1, so the default 0 names no configuration.
    /// </summary>
    public enum DiscountCampaignConfigurationEnum
    {
        Individual = 1,
        Unique = 2,
    }

    /// <summary>
    /// Starts at 1, so the default 0 names no rule type.
    /// </summary>
    public enum DiscountCampaignRuleTypesEnum
    {
        Item = 1,
        Categoria = 2,
        Subcategoria = 3,
    }

    /// <summary>
    /// Starts at 1, so the default 0 names no campaign type.
    /// </summary>
    public enum DiscountCampaignTypesEnum
    {
        Pedido = 1,
        Item = 2,
        Frete = 3,
    }
}
