/*
 * Flat summary of one install as a single data object. It covers identity, status, segment, time
 * zone, desktop and POS settings, fiscal switches, certificate state, profiles, a consultant, B2C
 * configuration and many on/off product flags. Only CfeRestrictions has logic: it is a JSON string
 * view over the _CfeRestrictions list, converted with Json.NET on every read and write, so the two
 * reflect the same data. Every other member is stored as set, with no checks between related
 * fields.
 */
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Models.Person;
using RalsaZo.Models.Tax;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Configuration
{
    public class InstallSummaryInfo
    {
        public int InstallID { get; set; }
        public string Domain { get; set; }
        public int SourceID { get; set; }
        public string SourceName { get; set; }
        public int StatusID { get; set; }
        public string StatusName { get; set; }
        public int SegmentID { get; set; }
        public string SegmentName { get; set; }
        public string SegmentCode { get; set; }
        public bool IsSegmentConfirmed { get; set; }
        public int? TimeZoneID { get; set; }
        public string TimeZoneName { get; set; }
        public bool DayLightSavingTime { get; set; }
        public bool DesktopEnabled { get; set; }
        public string DesktopVersion { get; set; }
        public int DesktopPort { get; set; }
        public bool A1Enabled { get; set; }
        public string DesktopLocalServerIp { get; set; }
        public int DesktopLocalServerPort { get; set; }
        public bool UseBarTab { get; set; }
        public bool UseBarTabServer { get; set; }
        public bool UseKitchenPrinter { get; set; }
        public bool UseButtonGroupPrinter { get; set; }
        public decimal ConsumptionLimit { get; set; }
        public decimal DeliveryFee { get; set; }
        public bool SellProducts { get; set; }
        public bool SellServices { get; set; }
        public bool UseSaleOrder { get; set; }
        public bool UseEcommerce { get; set; }
        /// <summary>
        /// Nullable, so an install with no regime set is null rather than the enum's zero value.
        /// </summary>
        public EnumCrt? CrtID { get; set; }
        public bool UsePos { get; set; }

        public bool UseNfe { get; set; }
        public bool UseNfce { get; set; }
        public bool UseNfse { get; set; }
        public bool UseCfe { get; set; }

        /// <summary>
        /// Backing list for CfeRestrictions. Both are public, so Json.NET serializes this list once
        /// as an array and again as a string through CfeRestrictions.
        /// </summary>
        public List<CfeRestrictions> _CfeRestrictions { get; set; }
        public string CfeRestrictions
        {
            get 
            {
                // Serializes on every read, so a null list comes back as the text null, not as a
                // null string.
                return JsonConvert.SerializeObject(_CfeRestrictions);
            }
            set 
            {
                // A null string clears the list, and any other text is parsed as a JSON array of
                // CfeRestrictions. The text null parses to a null list, so reading the value and
                // writing it back keeps the list null.
                _CfeRestrictions = value == null ? null : JsonConvert.DeserializeObject<List<CfeRestrictions>>(value);
            }
        }

        public bool HasCfePossibility { get; set; }

        public string CfeModelName { get; set; }

        /// <summary>
        /// InstallDays is stored separately; nothing here computes it from InstallDate.
        /// </summary>
        public DateTime InstallDate { get; set; }
        public int InstallDays { get; set; }
        public DateTime? DeletedDate { get; set; }
        public bool IsConfirmed { get; set; }
        public string BankPersonal { get; set; }
        public string BankCompany { get; set; }

        public string PartnerAdvertiseKeys { get; set; }
        public string ResearchKeys { get; set; }
        public string CdnUrl { get; set; }

        /// <summary>
        /// The day count and the validity text are independent fields, and the count may be null.
        /// </summary>
        public int? CertificateDaysToExpire { get; set; }
        public string CertificateValidate { get; set; }

        /// <summary>
        /// Profiles of the install, each carrying its own permissions and users.
        /// </summary>
        public IList<Profile> Profiles { get; set; }

        public Consultant Consultant { get; set; }


        public bool MarketplaceIntegrationVisible { get; set; }
        public bool MarketplaceIntegrationActive { get; set; }


        public List<B2cConfiguration> B2cConfigurationList { get; set; }
        public bool UsePosNewVersion { get; set; }
        public int ActivePosNumber { get; set; }
        public double MonthSaleTarget { get; set; }
        public string EcommerceTemplateName { get; set; }
        public bool AcceptClearDatabase { get; set; }

        /// <summary>
        /// The boolean flags from here on are independent switches; this class derives none of them
        /// from another.
        /// </summary>
        public bool PdvInUse { get; set; }
        public bool DeliveryMais { get; set; }
        public bool SuportePremium { get; set; }        
        public bool RalsaZoMais { get; set; }
        public bool MarketPlaceMais { get; set; }
        public bool AdsFree { get; set; }
        public bool ArquivoMais { get; set; }
        public bool PdvMais { get; set; }
        public bool PrimeiroUso { get; set; }        
        public bool MeuFENNOVIO { get; set; }
        public bool ConciliaFacil { get; set; }
        public bool Belvo { get; set; }
        public bool FennovioSign { get; set; }        
        public bool RalsaZoPDV { get; set; }
        public bool ComboEssencial { get; set; }
        public bool ComboRestaurantes { get; set; }
        public bool ComboEcommerce { get; set; }
        public bool ComboFiscal { get; set; }
        public bool ComboCertificadoAnuncio { get; set; }
        public bool ComboCertificadoArquivo { get; set; }
        public bool CertificadoDigital { get; set; }                
        public bool AppNFSE { get; set; }
        public bool ShowBankingOnboard { get; set; }
        public bool RalsaZoBanking { get; set; }
        public bool RalsaZoBankingPix { get; set; }
        public bool IsTestInstall { get; set; }
        /// <summary>
        /// An int, separate from the string DesktopVersion above; nothing here relates the two.
        /// </summary>
        public int DesktopClientVersion { get; set; }
        public bool CanSignPos { get; set; }
        /// <summary>
        /// Both are nullable, so an unset value differs from 0 or false.
        /// </summary>
        public int? StepsStatus { get; set; }
        public bool? OnBoardingQuestions { get; set; }
    }
}
