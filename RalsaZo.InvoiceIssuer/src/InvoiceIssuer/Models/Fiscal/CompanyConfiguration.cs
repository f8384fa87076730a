/*
 * Plain mutable settings object for one company, used while issuing invoices: contact data, order
 * and budget delivery times and validity periods, credit and discount limits, stock-blocking
 * flags, billet and payment-partner options, invoice provider names and certificate data. The only
 * logic is SourceID, which reports 1 until a value is assigned. MultipleInvoiceIssuerList holds
 * further instances of this same type, so one configuration can nest others. The class never syncs
 * that list with MultipleInvoiceIssuerInstallIDList, so callers must keep both consistent.
 */
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    /// <summary>
    /// Company settings used while issuing invoices.
    /// </summary>
    public class CompanyConfiguration
    {
        /// <summary>
        /// Backing field so an unset SourceID can be told apart from an explicit value.
        /// </summary>
        private int? _SourceID;
        /// <summary>
        /// Install identifier of this configuration; the IDs in MultipleInvoiceIssuerInstallIDList
        /// are of this kind.
        /// </summary>
        public int InstallID { get; set; }
        public string OfficialName { get; set; }
        public string AlternativeName { get; set; }
        public string Cnpj { get; set; }
        public string Cpf { get; set; }
        public string Ie { get; set; }
        public string IeST { get; set; }
        public string Im { get; set; }
        public string Phone { get; set; }
        public string Whatsapp { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Delivery times and validity periods are plain ints with no range check here, so an unset
        /// value reads as 0.
        /// </summary>
        public int DeliveryTimePurchaseOrder { get; set; }
        public int DeliveryTimeSaleOrder { get; set; }
        public int DeliveryTimePurchaseBudget { get; set; }
        public int DeliveryTimeSaleBudget { get; set; }
        public int ValidityPurchaseBudget { get; set; }
        public int ValiditySaleBudget { get; set; }
        /// <summary>
        /// The flag and ClientCreditLimit are stored independently; nothing here ignores or clears
        /// the limit when the flag is false.
        /// </summary>
        public bool UseClientCreditLimit { get; set; }
        public decimal ClientCreditLimit { get; set; }
        /// <summary>
        /// No bound is enforced on these maximums, so zero or negative values are accepted as set.
        /// </summary>
        public decimal MaximumDiscountPDV { get; set; }
        public decimal MaximumDiscountOrder { get; set; }
        public bool BlockSaleWithNegativeStock { get; set; }
        /// <summary>
        /// The flag and TimeZone are kept side by side; no time adjustment is computed in this
        /// class.
        /// </summary>
        public bool UseDaylightSaving { get; set; }
        public int TimeZone { get; set; }
        /// <summary>
        /// BilletAccount defaults to 0 and is not tied to UseBillet by this class.
        /// </summary>
        public bool UseBillet { get; set; }
        public int BilletAccount { get; set; }
        public string BilletWallet { get; set; }
        public string BilletTransferor { get; set; }
        public string BilletInstructions { get; set; }
        public bool UseBartab { get; set; }
        public bool UseBartabServer { get; set; }
        public bool UseKitchenPrinter { get; set; }
        public string DefaultFatState { get; set; }
        public bool ImportXmlInStockMoves { get; set; }
        public bool CreateItemFromPurchaseStockMoves { get; set; }
        public bool CreateItemFromSaleStockMoves { get; set; }
        public bool PartnerMoip { get; set; }
        public bool PartnerMercadoPago { get; set; }
        public int MercadoPagoPaymentTypeID { get; set; }
        public int PdvDeliveryMinimumTime { get; set; }
        public int PdvDeliveryMaximumTime { get; set; }
        public bool UsePdvDelivery { get; set; }
        /// <summary>
        /// Provider names are free strings and stay null until assigned.
        /// </summary>
        public string NfeProvider { get; set; }
        public string NfceProvider { get; set; }
        public bool IsCnpjActive { get; set; }
        /// <summary>
        /// An int rather than a bool, so it can hold more than two settings.
        /// </summary>
        public int SendEmailNfe { get; set; }
        public bool InvoiceSalesOrder { get; set; }
        /// <summary>
        /// Returns 1 while nothing has been assigned; assigning null is not possible through this
        /// int setter.
        /// </summary>
        public int SourceID {  get { return _SourceID.GetValueOrDefault(1); }  set { _SourceID = value; } }
        public bool IbsCbsExclusiveTaxpayer { get; set; }
        public bool BlockProductionWithNegativeStock { get; set; }
        public bool ReceiveStockExpirationNotifications { get; set; }
        public bool EnableExchangeCoupon { get; set; }
        public bool EnableStockPdv { get; set; }
        public int ValidityExchangeCoupon { get; set; }
        public bool RuralProducer { get; set; }
        public bool UseWaiterServiceTip { get; set; }
        public bool UseHiddenCloseOperation { get; set; }
        public int StockValorizationMethod { get; set; }
        /// <summary>
        /// Nullable, so "not set" (null) stays distinct from a limit of 0.
        /// </summary>
        public decimal? CashFreeLimit { get; set; }
        public int DefaultPrintFormat { get; set; }
        public bool UseIpiInImportXml { get; set; }
        public string WorkOrderTitle { get; set; }
        /// <summary>
        /// Certificate name and password are carried as plain strings alongside the other settings.
        /// </summary>
        public string CertificateNfeName { get; set; }
        public string CertificateNfePassword { get; set; }
        // Issuing companies of the other tenants this company may issue for (omnichannel)
        public System.Collections.Generic.List<CompanyConfiguration> MultipleInvoiceIssuerList { get; set; }
        // Comma separated install IDs behind MultipleInvoiceIssuerList
        public string MultipleInvoiceIssuerInstallIDList { get; set; }
        /// <summary>
        /// Nullable so that having no main company (null) is distinct from an ID of 0.
        /// </summary>
        public int? FranchisingMainCompanyID { get; set; }
        // Holds a RalsaZo.Models.Partners.Galrator.GalratorBilletConfig (RalsaZo.Models, which this project can't reference)
        public object GalratorBilletConfig { get; set; }
    }
}
