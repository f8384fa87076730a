/*
 * Groups an install's fiscal document settings under FiscalConfiguration, with one class per
 * document kind. The Cte, Nfce and Nfe classes each keep unsuffixed fields plus a Homolog-suffixed
 * copy of them, an IsHomolog flag, and a list of documents allowed to download invoices.
 * Skip-number requests have their own classes: a single record, a list of records, and a desktop
 * pair that carries a response string. All types are plain data holders with no logic, and none of
 * their lists are initialized, so they start null.
 */
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.General;
using RalsaZo.Models.Location;
using RalsaZo.Models.Tax;
using System.Collections.Generic;

namespace RalsaZo.Models.Configuration
{
    /// <summary>
    /// Root container; each section is a separate object, and any of them may be null when not
    /// supplied.
    /// </summary>
    public class FiscalConfiguration
    {
        public Fiscal.Fiscal Fiscal { get; set; }
        public FiscalDesktop FiscalDesktop { get; set; }
        public FiscalNfce FiscalNfce { get; set; }
        public FiscalNfe FiscalNfe { get; set; }
        public FiscalNfse FiscalNfse { get; set; }
        public FiscalCte FiscalCte { get; set; }
        public FiscalCfe FiscalCfe { get; set; }
    }

    /// <summary>
    /// Settings for the Cte document kind. The invoice number, series and print orientation are
    /// plain ints, so an unset value reads as 0.
    /// </summary>
    public class FiscalCte
    {
        public bool UseCte { get; set; }
        public string CteProvider { get; set; }
        public int CteInvoiceNumber { get; set; }
        public int CteInvoiceSerie { get; set; }
        public int CtePrintOrientationID { get; set; }

        public string CteDefaultAdditionalInformation { get; set; }
        public int CrtID { get; set; }
        public bool UseHostedCertificate { get; set; }
        public bool HasCteEmission { get; set; }
        public string CteIEST { get; set; }

        /// <summary>
        /// The fields from here down mirror the ones above, with the Homolog suffix and the same
        /// types.
        /// </summary>
        public string CteProviderHomolog { get; set; }
        public int CteInvoiceNumberHomolog { get; set; }
        public int CteInvoiceSerieHomolog { get; set; }
        public int CtePrintOrientationIDHomolog { get; set; }

        public string CteIESTHomolog { get; set; }
        public string CteDefaultAdditionalInformationHomolog { get; set; }
        /// <summary>
        /// Nullable, so null, false and true are three distinct states to handle.
        /// </summary>
        public bool? IsHomologIssueCte { get; set; }
        /// <summary>
        /// Not initialized, so it is null until assigned.
        /// </summary>
        public List<FiscalInvoiceDownloadAllowed> AuthorizedDownloadList { get; set; }
    }

    //parte do desktop
    public class FiscalDesktop
    {
        /// <summary>
        /// Address of a local server as an IP string and a port; nothing here validates either.
        /// </summary>
        public string DesktopClientServerIP { get; set; }
        public int DesktopClientServerPort { get; set; }
    }

    /// <summary>
    /// One allowed document entry for an install, also exposed through
    /// IFiscalInvoiceDownloadAllowed.
    /// </summary>
    public class FiscalInvoiceDownloadAllowed : IFiscalInvoiceDownloadAllowed
    {
        public int InvoiceDownloadAllowedId { get; set; }
        public int InstallId { get; set; }
        public string DocumentAllowed { get; set; }

    }

    /// <summary>
    /// Settings for the Nfce document kind, with the same pairing of unsuffixed and Homolog fields
    /// as FiscalCte.
    /// </summary>
    public class FiscalNfce
    {
        public bool UseNfce { get; set; }
        public string NfceProvider { get; set; }
        public int NfceInvoiceNumber { get; set; }
        public int NfceInvoiceSerie { get; set; }
        public int NfceDefaultCfopID { get; set; }
        public string NfceDefaultObservation { get; set; }
        public string NfceQrCodeID { get; set; }
        public string NfceQrCodeCSC { get; set; }
        public int NfcePrintFormat { get; set; }
        public int CrtID { get; set; }
        public bool UseHostedCertificate { get; set; }
        //homologação
        public bool IsHomologIssueNfce { get; set; }
        public string NfceProviderHomolog { get; set; }
        public int NfceInvoiceNumberHomolog { get; set; }
        public int NfceInvoiceSerieHomolog { get; set; }
        public int NfceDefaultCfopIDHomolog { get; set; }
        public string NfceDefaultObservationHomolog { get; set; }
        public string NfceQrCodeIDHomolog { get; set; }
        public string NfceQrCodeCSCHomolog { get; set; }
        public int NfcePrintFormatHomolog { get; set; }
        public List<FiscalInvoiceDownloadAllowed> AuthorizedDownloadList { get; set; }
    }

    /// <summary>
    /// Settings for the Nfe document kind, with the same pairing; here both IsHomologIssue and
    /// IsHomologSkipNumber are nullable.
    /// </summary>
    public class FiscalNfe
    {
        public bool UseNfe { get; set; }
        public string NfeProvider { get; set; }
        public int NfeInvoiceNumber { get; set; }
        public int NfeInvoiceSerie { get; set; }
        public int NfePrintOrientationID { get; set; }
        public int NfeDefaultShippingTypeID { get; set; }
        public string NfeDefaultAdditionalInformation { get; set; }
        public int NfeDefaultConsumerPresenceCode { get; set; }
        public int CrtID { get; set; }
        public bool UseHostedCertificate { get; set; }
        public bool HasNfeEmission { get; set; }
        public string NfeIEST { get; set; }

        public string NfeProviderHomolog { get; set; }
        public int NfeInvoiceNumberHomolog { get; set; }
        public int NfeInvoiceSerieHomolog { get; set; }
        public int NfeDefaultShippingTypeIDHomolog { get; set; }
        public int NfeDefaultConsumerPresenceCodeHomolog { get; set; }
        public int NfePrintOrientationIDHomolog { get; set; }
        public string NfeIESTHomolog { get; set; }
        public string NfeDefaultAdditionalInformationHomolog { get; set; }
        public bool? IsHomologIssue { get; set; }
        public bool? IsHomologSkipNumber { get; set; }

        public List<FiscalInvoiceDownloadAllowed> AuthorizedDownloadList { get; set; }

    }
    /// <summary>
    /// Settings for the Nfse document kind. Unlike the other kinds, it has no Homolog copies, and
    /// its series is a string.
    /// </summary>
    public class FiscalNfse
    {
        public bool UseNfse { get; set; }
        public bool UseHostedCertificate { get; set; }

        /// <summary>
        /// A long, unlike the int invoice numbers of the other document kinds.
        /// </summary>
        public long NfseInvoiceNumber { get; set; }
        public string NfseInvoiceSerie { get; set; }
        public int NfsePrintOrientationID { get; set; }
        public int NfsePrintFormat { get; set; }
        public string NfsePassword { get; set; }
        public string NfseUser { get; set; }
        public string NfsePrimaryAuthenticationKey { get; set; }//aInscricaoMunicipal
        public int? NfseSpecialTaxRegime { get; set; }
        public int? NfseIncentiveTax { get; set; }
        public int CrtID { get; set; }//aRegimeTributario
        /// <summary>
        /// Each activity carries its own IsMainActivity flag; nothing here limits how many are
        /// marked as main.
        /// </summary>
        public List<FiscalNfseActivity> Activities { get; set; }
        public City City { get; set; }
        public string NfseDefaultObservation { get; set; }
        public bool? NfseFederalEnvironment { get; set; }//aAmbiente
    }

    public class FiscalNfseActivity
    {
        public int ID { get; set; }
        public string ActivityCode { get; set; }//aItemListaServico
        public string TaxCode { get; set; }
        public string Cnae { get; set; }
        public decimal Aliquote { get; set; }
        public bool IsMainActivity { get; set; }
    }

    /// <summary>
    /// One skip-number request: a range from StartingNumber to EndingNumber for a model, series and
    /// year, with a justification. The Homolog fields repeat the range data.
    /// </summary>
    public class FiscalSkipnumber
    {
        public InvoiceModelEnum InvoiceModel { get; set; }
        public int Serie { get; set; }
        public int Year { get; set; }
        public int StartingNumber { get; set; }
        public int EndingNumber { get; set; }
        public string Justification { get; set; }
        public string Cnpj { get; set; }
        /// <summary>
        /// State and city codes are nullable longs and may be absent.
        /// </summary>
        public long? StateIbgeCode { get; set; }
        public long? CityIbgeCode { get; set; }
        public bool? IsHomologSkipNumber { get; set; }
        public int SerieHomolog { get; set; }
        public int YearHomolog { get; set; }
        public int StartingNumberHomolog { get; set; }
        public int EndingNumberHomolog { get; set; }
        public string JustificationHomolog { get; set; }
    }

    /// <summary>
    /// Wraps the skip-number records in an IList, so any list implementation fits.
    /// </summary>
    public class FiscalSkipNumberList
    {
        public IList<FiscalSkipnumber> FiscalSkipNumbers { get; set; }
    }

    //parte do desktop
    public class FiscalSkipNumberDesktop
    {
        /// <summary>
        /// Pairs a skip-number record with a raw response string. The member names are lower-case,
        /// so a serializer that keeps names as written emits them that way.
        /// </summary>
        public FiscalSkipnumber skipNumber { get; set; }
        public string zenvoVoSkipNumberResponse { get; set; }
    }
}
