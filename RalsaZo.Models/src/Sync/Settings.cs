/*
 * Defines data-only settings types: a Company record carrying identity, fiscal document, provider,
 * device and sales options, and three transaction nature types covering natures, their CFOP links
 * and per-item CFOP links. Each class implements an interface from RalsaZo.Models.Fiscal, so it
 * can be passed wherever that interface is expected. Apart from two read-only properties that
 * alias other members, no logic runs here. TransactionNatureTaxCfop and
 * TransactionNatureTaxCfopItem point back to their nature through TransactionNatureID.
 */
using RalsaZo.Models.Fiscal;
using Newtonsoft.Json;

namespace RalsaZo.Models.Sync
{
    /// <summary>
    /// Most on/off options below are typed int, while EnableExchangeCoupon, EnableStockPdv and
    /// RuralProducer are bool, so keep each member's own type when mapping values in or out.
    /// </summary>
    public class Company : ICompanyInvoice
    {
        /// <summary>
        /// ID is a string, unlike the int OmegaID, so compare and store it as text.
        /// </summary>
        public string ID { get; set; }

        public string Name { get; set; }

        public string UF { get; set; }

        public string CNPJ { get; set; }

        public string IE { get; set; }

        public string IM { get; set; }

        public string Domain { get; set; }

        public int OmegaID { get; set; }
        public string Logo { get; set; }
        public int CreditProgramType { get; set; }
        public string AdditionalInformationNfce { get; set; }
        public string AdditionalInformationTaxNfce { get; set; }
        /// <summary>
        /// Kept as raw text; nothing in this class parses or checks it.
        /// </summary>
        public string ConfigJson { get; set; }
        public double MaxDiscount { get; set; }
        public string AlternativeName { get; set; }
        public string Email { get; set; }
        public string IeST { get; set; }
        public string Phone { get; set; }
        public string Whatsapp { get; set; }
        public int NfePrintOrientation { get; set; }
        public int NfePrintOrientationHomolog { get; set; }
        public int IdTaxRegime { get; set; }
        public int? NfseSpecialTaxRegime { get; set; }
        public int CrtNumber { get; set; }
        public int UseNfe { get; set; }
        public int UseNfse { get; set; }
        public int UseNfce { get; set; }
        public int UseCfe { get; set; }
        public string NfeProvider { get; set; }
        public string NfceProvider { get; set; }
        public string CfeProvider { get; set; }
        public int NfeProviderEnabled { get; set; }
        public int NfceProviderEnabled { get; set; }
        public int CfeProviderEnabled { get; set; }
        public int NfseProviderEnabled { get; set; }
        public string NfeProviderMessage { get; set; }
        public string NfceProviderMessage { get; set; }
        public string CfeProviderMessage { get; set; }
        public string NfseProviderMessage { get; set; }
        public string NfeProviderName { get; set; }
        public string NfceProviderName { get; set; }
        public string CfeProviderName { get; set; }
        public string NfseProviderName { get; set; }
        public int DesktopEnabled { get; set; }
        public string DesktopVersion { get; set; }
        public int DesktopPort { get; set; }
        public int A1Enabled { get; set; }
        public string DesktopLocalServerIp { get; set; }
        public int DesktopLocalServerPort { get; set; }
        public int IdSource { get; set; }
        public string QRCodeNfceTokenID { get; set; }
        public string QRCodeNfceTokenCsc { get; set; }
        /// <summary>
        /// Raw bytes that stay null until assigned.
        /// </summary>
        public byte[] Certificate { get; set; }
        public string CertificateNfeName { get; set; }
        public string CertificateNfePassword { get; set; }
        public int SendEmailNfe { get; set; }
        public int CfeModel { get; set; }
        public string CfeActivationCode { get; set; }
        public string CfeSerialNumber { get; set; }
        public string CfeSignature { get; set; }
        public string CfeBrand { get; set; }
        public int? CfeBrandID { get; set; }
        public long NfceOfflineNumber { get; set; }
        public int NfceOfflineSerie { get; set; }
        public bool EnableExchangeCoupon { get; set; }
        public bool EnableStockPdv { get; set; }
        public int ValidityExchangeCoupon { get; set; }
        public int UseBarTab { get; set; }
        public int UseBarTabServer { get; set; }
        public int UseKitchenPrinter { get; set; }
        public int UseDelivery { get; set; }
        /// <summary>
        /// DeliveryFee and CashFreeLimit are nullable decimals, so null stays distinct from 0;
        /// MaxDiscount and ConsumptionLimit are double and need explicit conversion before mixing
        /// with them.
        /// </summary>
        public decimal? DeliveryFee { get; set; }
        /// <summary>
        /// Holds whole numbers only, so a value such as 12.5 cannot be stored; null is distinct
        /// from 0.
        /// </summary>
        public int? TipPercentage { get; set; }
        public int UseServiceWaiterTip { get; set; }
        public int UseHiddenCloseOperation { get; set; }
        public int StockValorizationMethod { get; set; }
        public decimal? CashFreeLimit { get; set; }
        public double ConsumptionLimit { get; set; }
        public int TefType { get; set; }
        public int UseButtonGroupPrinter { get; set; }
        public CompanyAddress BillingAddress { get; set; }
        /// <summary>
        /// Read-only view of BillingAddress through IAddressInvoice; assign BillingAddress to
        /// change what this returns.
        /// </summary>
        public IAddressInvoice BillingAddressInvoice { get { return BillingAddress; } }
        public string CompanyPartnerConfig { get; set; }
        /// <summary>
        /// Kept as a string, not a DateTime, so no date format is enforced here.
        /// </summary>
        public string ServerSyncDate { get; set; }
        public int? SegmentID { get; set; }
        public int? SourceID { get; set; }
        public string CPF { get; set; }
        public bool RuralProducer { get; set; }
    }

    /// <summary>
    /// A class with this name in RalsaZo.Models.Tax implements the same interface, so code that
    /// imports both namespaces must qualify the name.
    /// </summary>
    public class TransactionNature : ITransactionNatureInvoice
    {
        /// <summary>
        /// Has no setter and simply returns TransactionNatureID, so set TransactionNatureID and ID
        /// follows.
        /// </summary>
        public int ID { get { return TransactionNatureID; } }

        public int TransactionNatureID { get; set; }

        public string Name {get; set; }

        public int OperationTypeID { get; set; }
    }

    /// <summary>
    /// TaxCfopCode, Name and IsDevolutionCFOP are stored values here, whereas the Tax namespace's
    /// TransactionNatureCfop computes them from its Cfop object, so these must be filled in
    /// directly.
    /// </summary>
    public class TransactionNatureTaxCfop: ITransactionNatureTaxCfopInvoice
    {
        public int TransactionNatureTaxCfopID { get; set; }

        public int TaxCfopID { get; set; }
        
        public string TaxCfopCode { get; set; }

        public int TransactionNatureID { get; set; }

        public string Name { get; set; }

        // Nota Fiscal ao Consumimdor (1 = Exibe no ECF, 0 = Não exibe no ECF)
        public int NfceShow { get; set; }

        // Cupom Fiscal Eletrônico (1 = Exibe no ECF, 0 = Não exibe no ECF)
        public int CfeShow { get; set; }

        public int NfceDefault { get; set; }

        public bool IsDevolutionCFOP { get; set; }

        public bool IsCfopST { get; set; }

        /// <summary>
        /// Nullable, so null stays distinct from false.
        /// </summary>
        public bool? IsCfopSale { get; set; }

    }

    /// <summary>
    /// Stores TaxCfopCode and IsCfopSale directly instead of reading them from a Cfop object,
    /// linking one ItemID to a CFOP within a transaction nature.
    /// </summary>
    public class TransactionNatureTaxCfopItem : ITransactionNatureTaxCfopItemInvoice
    {
        public int TransactionNatureTaxCfopItemID { get; set; }

        public int TransactionNatureID { get; set; }

        public int TaxCfopID { get; set; }

        public string TaxCfopCode { get; set; }

        public int ItemID { get; set; }

        public bool? IsCfopSale { get; set; }
    }
}
