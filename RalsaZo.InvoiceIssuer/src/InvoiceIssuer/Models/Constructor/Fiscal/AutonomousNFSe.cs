using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Extensions.Configuration;
using RalsaZo.InvoiceIssuer.Models.Constructor.Base;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;

namespace RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal
{
    public class AutonomousNFSe: BaseAutonomous
    {
        #region [ CONSTANT ]
        private const string DEFAULT_TRANSACTION_NATURE = "1";
        private const string DEFAULT_CANCEL_REASON = "Erro na emissão";
        private const int CANCEL_REASON_MAX_LENGTH = 255;

        private const int CITY_RIO_DE_JANEIRO = 3304557;
        private const int CITY_CURITIBA = 4106902;

        private const string IBSCBS_DEFAULT_CST = "000";
        private const string IBSCBS_DEFAULT_CLASS_TRIB = "000001";

        /// <summary>Data a partir da qual NFS-e com empresa optante do Simples Nacional exige IBS/CBS.</summary>
        private static readonly DateTime IbsCbsNfseSimpleNationalMandatoryFromDate = new DateTime(2027, 1, 1);

        /// <summary>Data a partir da qual NFS-e de lucro real/presumido (e demais) exige IBS/CBS.</summary>
        private static readonly DateTime IbsCbsNfseMandatoryFromDate = new DateTime(2026, 10, 1);
        #endregion

        #region [ Document Information ]
        public string Hash { get; set; } = null;
        public string Batch => $"Lote{this.IssueDate.ToString("yyyyMMddhhmmss")}{this.InvoiceNumber}";
        public int Environment { get
            {
                if (_invoice.Environment != Models.Enumeration.Configuration.EnumEnvironment.Production) return 2;
                return 1;
            } }
        #endregion

        #region [ Provider Information ]

        public string CompanyCnpj { get; private set; } = null;

        public string CompanyCnpjP { get; private set; } = null;

        public string CompanyIM { get; private set; } = null;
        
        public string CompanyCityCode { get; private set; } = null;

        public int CompanyCrt { get; private set; } = 0;

        public int TaxRegimeID { get; private set; } = 0;

        public string PlaceOfService { get; private set; } = null;

        public string ISSDemandabilityID { get; private set; } = null;
        #endregion

        #region [ Invoice Information ]

        public string InvoiceSerie { get; private set; } = null;
        
        public string InvoiceNumber { get; private set; } = null;

        public string ServiceInvoiceNumber { get; private set; } = null;

        public DateTime IssueDate { get; private set; }

        public string IssueDateSample { get => this.IssueDate.ToString("yyyy-MM-dd"); }

        //2021-08-23T14:10:00
        public string IssueDateWithHour { get => this.IssueDate.ToString("yyyy-MM-ddTHH:mm:ss"); }
        //23/10/2024 14:51:01
        public string IssueDateWithHourReadable { get => this.IssueDate.ToString("dd/MM/yyyy HH:mm:ss"); }
        
        public string IssueDateWithHourP { get => this.IssueDate.ToString("dd-MM-yyyy hh:mm:ss"); }
        
        public string IssueYear { get => this.IssueDate.ToString("yyyy"); }
        
       public string IssueMonth { get => this.IssueDate.ToString("MM"); }
        #endregion

        #region [ Service Information ]
        public string Description { get; private set; } = null;
        public string ServiceValue { get; private set; } = null;
        public string Deduction { get; private set; } = null;
        public string PorDeduction { get; private set; } = null;
        public string Discount { get; private set; } = null;
        public string CalcBasis { get; private set; } = null;
        public string IPTUCredit { get; set; } = null;

        public string PISValue { get; private set; } = null;
        public string COFINSValue { get; private set; } = null;
        public string ISSQNValue { get; private set; } = null;
        public string IRPJValue { get; private set; } = null;
        public string CSLLValue { get; private set; } = null;
        public string INSSValue { get; private set; } = null;

        public string ActivityCode { get; private set; } = null;
        public string ActivityCodeFormated { get; private set; } = null;

        public string TaxationCode { get; private set; } = null;

        /// <summary>Código de atividade nacional, somente dígitos; vindo da tributação do item (<c>NationalActivityCode</c>, ou <c>ActivityCode</c> quando estiver no formato nacional).</summary>
        public string NationalActivityCode { get; private set; } = null;

        /// <summary>Código NBS; vindo da tributação do item.</summary>
        public string NbsCode { get; set; } = null;

        /// <summary>Indicador da operação (IndOp — padrão nacional Digital DN). Vindo da tributação do item.</summary>
        public string IndOpCode { get; set; } = null;

        /// <summary>Indica se serão enviados os dados do grupo de IBS/CBS (<c>"true"</c>/<c>"false"</c>), conforme <c>ShouldApplyIbsCbs</c>.</summary>
        public string IbsCbsApply { get; private set; } = null;

        /// <summary>CST dos grupos IBS/CBS (<c>TS_HeIndIBSCBS</c>); fixo em <c>IBSCBS_DEFAULT_CST</c>.</summary>
        public string IbsCbsCst { get; private set; } = null;

        /// <summary>classTrib dos grupos IBS/CBS (<c>TS_cClassTribIBSCBS</c>); fixo em <c>IBSCBS_DEFAULT_CLASS_TRIB</c>.</summary>
        public string IbsCbsClassTrib { get; private set; } = null;

        /// <summary>indFinNFSe (<c>TS_indFinNFSe</c>); default <c>"0"</c> (NFS-e normal).</summary>
        public string IbsCbsFinNFSe { get; private set; } = null;

        /// <summary>indFinal (<c>TS_indFinal</c>); default <c>"0"</c> (consumidor não final).</summary>
        public string IbsCbsIndFinal { get; private set; } = null;

        /// <summary>indDest (<c>TS_indDest</c>); default <c>"0"</c> (sem indicador de destinação).</summary>
        public string IbsCbsIndDest { get; private set; } = null;

        public string MunIncidencia { get; set; } = null;
        public string Cnae { get; private set; } = null;

        public string Aliq { get; private set; } = null;

        public string AliqPorc { get; private set; } = null;
        public string WithHoldingISS { get; private set; } = null;
        public string NetValueNFse { get; private set; } = null;

        #endregion

        #region [ Billing Information ]

        public string BillingCpfCnpj { get; private set; } = null;

        public string BillingCpfCnpjP { get; private set; } = null;

        public string BillingIM { get; private set; } = null;

        public string BillingName { get; set; } = null;

        public string BillingAddress { get; private set; } = null;

        public string BillingNumber { get; private set; } = null;

        public string BillingComplement { get; private set; } = null;

        public string BillingComplementP { get; private set; } = null;

        public string BillingDistrict { get; private set; } = null;

        public int BillingCityCode { get; private set; } = 0;

        public string BillingState { get; private set; } = null;

        public string BillingCity { get; private set; } = null;

        public string BillingZipCode { get; private set; } = null;

        public string BillingZipCodeP { get; private set; } = null;

        public string BillingMail { get; private set; } = null;

        public string BillingPhone { get; private set; } = null;

        public string Protocol { get; private set; } = null;
        #endregion

        /// <summary>
        /// Lista dos itens formatados para envio
        /// </summary>
        public List<Object> ItemsFormatted { get; set; }

        #region [ Company Information ]
        public string CompanyCpfCnpj { get; private set; } = null;

        public string CompanyName { get; private set; } = null;

        public string CompanyAlternativeName { get; private set; } = null;

        public string CompanyAddress { get; private set; } = null;

        public string CompanyNumber { get; private set; } = null;

        public string CompanyComplement { get; private set; } = null;

        public string CompanyDistrict { get; private set; } = null;

        public string CompanyCity { get; private set; } = null;

        public string CompanyState { get; private set; } = null;
        public string CompanyStateUF { get; private set; } = null;

        public string CompanyZipCode { get; private set; } = null;

        public string CompanyMail { get; private set; } = null;

        public string CompanyPhone { get; private set; } = null;

        public string urlCompanyLogo { get; private set; } = null;
        #endregion

        public string CodigoUsuario { get; set; } = null;

        public string DeliveryDate { get; private set; } = null;

        public string AdditionalInformation { get; set; } = null;

        public bool IsOwnIssuer { get; set; } = false;

        /// <summary>
        /// Regime Especial de Tributação.
        /// </summary>
        public string SpecialTaxRegime { get; set; } = null;

        public int IncentiveTax { get; set; } = 0;

        public int CulturalIncentive { get; set; } = 0;

        public int CulturalIncentiveMigrate { get; set; } = 0;

        public string EmptyMunicipalTaxCodeMigrate { get; private set; } = null;

        /// <summary>
        /// Obtém o texto do motivo do cancelamento
        /// </summary>
        /// <example>Erro na emissão da nota fiscal eletrônica. O certo é...</example>
        public string CancelReason { get; private set; } = null;

        /// <summary>
        /// Obtém ou define o código IBGE da cidade em que o fato gerador do imposto ocorreu.
        /// </summary>
        /// <example>3550308, código IBGE do município de São paulo</example>
        public string CityIbgeCode { get; set; } = null;

        /// <summary>
        /// Obtém ou define o id da natureza de operação
        /// </summary>
        public string TransactionNature { get; set; } = null;

        /// <summary>
        /// Obtém ou define o código da obra para envio de Construção Civil
        /// </summary>
        public string ConstructionCode { get; set; } = null;

        /// <summary>
        /// Obtém ou define o código da ART para envio de Construção Civil
        /// </summary>
        public string ArtCode { get; set; } = null;

        /// <summary>
        /// Obtém ou define o número do CEI para envio de Construção Civil
        /// </summary>
        public string CeiNumber { get; set; } = null;

        /// <summary>
        /// Obtém ou define o código de registro para envio de Construção Civil
        /// </summary>
        public string RegistrationCode { get; set; } = null;

        /// <summary>
        /// Obtém ou define o código a NF Encapsuladora para envio de Construção Civil
        /// </summary>
        public string EncapsulationNFCode { get; set; } = null;

        /// <summary>
        /// Ocultar os valores x sempre calculados como 0 (Zero).
        /// </summary>
        public bool HideValues { get; set; } = false;

        /// <summary>
        /// Obtém ou define se o cliente é uma pessoa não informada
        /// </summary>
        public bool? IsPersonNotInformed { get; set; } = null;

        /// <summary>
        /// Elemento opcSimpNac — opção do Simples Nacional informado na tag no XML.
        /// </summary>
        public int SimpleNationalOptant { get; set; } = 0;

        /// <summary>
        /// Indicates whether IBS/CBS applies: always in homologation or when configuration forces it (<c>APPLY_IBSCBS</c> = "1");
        /// otherwise once the provider obligation date (1st Oct 2026 normal, 1st Jan 2027 Simples Nacional) is reached.
        /// </summary>
        /// <param name="configuration">Configuration (<c>APPLY_IBSCBS</c>).</param>
        /// <param name="inHomologation">Homologation environment flag.</param>
        /// <param name="isSimpleNational">Installation is optant or enquadrated in simple national.</param>
        /// <param name="utcToday">Current UTC instant normalized to date usage.</param>
        public static bool ShouldApplyIbsCbs(
            IConfiguration configuration,
            bool? inHomologation,
            bool isSimpleNational,
            DateTime utcToday)
        {
            if (inHomologation == true)
                return true;

            var applyIbsCbs = ConfigurationTools.GetString(configuration, "APPLY_IBSCBS");
            if (applyIbsCbs == "1")
                return true;

            var thresholdDateUtc = isSimpleNational
                ? IbsCbsNfseSimpleNationalMandatoryFromDate
                : IbsCbsNfseMandatoryFromDate;

            return utcToday.Date >= thresholdDateUtc;
        }

        #region [ Constructors ]
        public AutonomousNFSe(Invoice invoice, IConfiguration configuration) :
            base(invoice, configuration)
        { }
        #endregion

        #region [ CreateMethods ]
        public override BaseAutonomous Create()
        {
            this.FixDocument();
            this.setCompany();
            this.setCompanyAdress();
            this.setInvoiceKey();
            this.setDate();
            this.setDescription();
            this.setItem();
            this.setTax();
            this.setBilling();
            this.setHash();
            this.setProtocol();
            this.setAdditionalInformation();
            this.setCivilConstruction();
            return this;
        }

        protected virtual void setCompanyAdress()
        {
            if (this._invoice.Company == null) return;

            CompanyName = !String.IsNullOrEmpty(this._invoice.Company.OfficialName) ? this._invoice.Company.OfficialName.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "+&").Trim() : String.Empty;
            CompanyAlternativeName = !String.IsNullOrEmpty(this._invoice.Company.AlternativeName) ? this._invoice.Company.AlternativeName.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").Trim() : String.Empty;
            CompanyAddress = !String.IsNullOrEmpty(_invoice.CompanyFatAddress.StreetName) ? _invoice.CompanyFatAddress.StreetName.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").Trim() : String.Empty;
            CompanyNumber = !String.IsNullOrEmpty(_invoice.CompanyFatAddress.StreetNumber) ? _invoice.CompanyFatAddress.StreetNumber : String.Empty;
            CompanyComplement = !String.IsNullOrEmpty(_invoice.CompanyFatAddress.AddressComplement) ? $"- ({_invoice.CompanyFatAddress.AddressComplement.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").FormatMaxLength(30, false)}) - " : String.Empty;
            CompanyDistrict = !String.IsNullOrEmpty(_invoice.CompanyFatAddress.Quarter) ? _invoice.CompanyFatAddress.Quarter : String.Empty;
            CompanyCity = !String.IsNullOrEmpty(_invoice.CompanyFatAddress.City) ? _invoice.CompanyFatAddress.City : String.Empty;
            CompanyCityCode = !String.IsNullOrEmpty(_invoice.CompanyFatAddress?.CityIbgeCode.ToString()) ? this.withinState() ? String.Empty : _invoice.CompanyFatAddress.CityIbgeCode.ToString() : String.Empty;
            CompanyState = !String.IsNullOrEmpty(_invoice.CompanyFatAddress.StateUF) ? _invoice.CompanyFatAddress.StateUF : String.Empty;
            CompanyZipCode = !String.IsNullOrEmpty(_invoice.CompanyFatAddress.ZipCode) ? _invoice.CompanyFatAddress.ZipCode.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").FormatMaxLength(8, false).PadLeft(8, '0') : String.Empty;
            CompanyPhone = !String.IsNullOrEmpty(_invoice.Company.Phone) && _invoice.Company.Phone != "0" && (_invoice.Company.Phone.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").Length == 10 || _invoice.Company.Phone.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").Length == 11) ? _invoice.Company.Phone.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").FormatMaxLength(14, false) : String.Empty;
        }

        protected virtual void setCompany()
        {
            if (this._invoice.Company == null) return;
            
            CompanyCnpj = !String.IsNullOrEmpty(_invoice.Company.Cnpj) ? _invoice.Company.Cnpj.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "") : String.Empty;
            CompanyCnpjP = !String.IsNullOrEmpty(_invoice.Company.Cnpj) ? _invoice.Company.Cnpj.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").FormatCnpj() : String.Empty;
            CompanyIM = !String.IsNullOrEmpty(_invoice.Company.Im) ? _invoice.Company.Im : String.Empty;
            CompanyCrt = _invoice.TaxRegimeID;
            CompanyCityCode = _invoice.CityCode > 0 ? this.withinState() ? String.Empty : _invoice.CityCode.ToString() : string.Empty;
            DeliveryDate = _invoice.UseInputOutputHour ? _invoice.InputOutputDate.Value.ToString("yyyy-MM-ddTHH:mm:ss") : _invoice.InputOutputDate != null ? _invoice.InputOutputDate.Value.ToString("yyyy-MM-dd") : _invoice.IssueDate.GetValueOrDefault().ToString("yyyy-MM-dd");
            TransactionNature = _invoice.TransactionNatureID == 0 ? DEFAULT_TRANSACTION_NATURE : _invoice.TransactionNatureID.ToString();
            SpecialTaxRegime = _invoice.NfseSpecialTaxRegime != 0 ? _invoice.NfseSpecialTaxRegime.ToString() : String.Empty;
            PlaceOfService = _invoice.CompanyFatAddress.CityIbgeCode == 2931350 ? _invoice.CompanyFatAddress.CityIbgeCode != _invoice.BillingAddress.CityIbgeCode ? "2" : "1" : String.Empty;
            IncentiveTax = _invoice.NfseIncentiveTax != 0 ? _invoice.NfseIncentiveTax : 2;
            CulturalIncentive = 2;
            CulturalIncentiveMigrate = _invoice.CompanyFatAddress.CityIbgeCode == CITY_RIO_DE_JANEIRO ? 0 : CulturalIncentive;
            EmptyMunicipalTaxCodeMigrate = _invoice.CompanyFatAddress.CityIbgeCode == CITY_CURITIBA ? "true" : "false";
            this.CancelReason = !String.IsNullOrWhiteSpace(_invoice.CancelReason) ? _invoice.CancelReason.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: false, removeDash: true, removeDotComa: true, neverRemove: ".,;:()/\\-").FormatMaxLength(CANCEL_REASON_MAX_LENGTH, true) : DEFAULT_CANCEL_REASON;

            string s3CDN = ConfigurationTools.GetString(configuration, "S3_CDN_Url", validate: true);
            urlCompanyLogo = $"{s3CDN}/files/{_invoice.InstallID}/profile/logo.png";
        } 

        private bool withinState()
        {
            return _invoice.TransactionNatureID == 1 && _invoice.CityCode == 3550308;
        }

        protected virtual void setInvoiceKey()
        {
            InvoiceSerie = !String.IsNullOrEmpty(_invoice.InvoiceSerie) ? _invoice.InvoiceSerie : String.Empty;
            InvoiceNumber = _invoice.InvoiceNumber.HasValue ? _invoice.InvoiceNumber.GetValueOrDefault().ToString() : String.Empty;
            ServiceInvoiceNumber = _invoice.ServiceInvoiceNumber.HasValue ? _invoice.ServiceInvoiceNumber.GetValueOrDefault().ToString() : (!String.IsNullOrEmpty(_invoice.Danfe) && _invoice.Danfe.Length > 30) ? int.Parse(_invoice.Danfe.Substring(25, 9)).ToString() : String.Empty;
        }

        protected virtual void setDate()
        {
            IssueDate = _invoice.IssueDate.GetValueOrDefault();
        }

        protected virtual void setDescription()
        {
            if (this._invoice.Items == null) return;

            StringBuilder builder = new StringBuilder();

            foreach (InvoiceItem item in _invoice.Items)
            {
                if (builder.Length > 0) builder.Append("!CHR13!");
                if (!String.IsNullOrEmpty(item.Item.Name)) builder.AppendFormat("{0} (R$ {1})", item.Item.Name.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: true, removeDotComa: false, neverRemove: "").Trim(), item.Total.FormatMoney());
            }

            if (!String.IsNullOrEmpty(_invoice.ServiceDescription)) builder.AppendFormat("!CHR13!!CHR13!{0}", _invoice.ServiceDescription.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: true, removeDotComa: true, neverRemove: "$,.:;\\/\"´'!@#$%&*()-+_=?^º¹²³").FormatMaxLength(2000, true));
            if (!String.IsNullOrEmpty(_invoice.AdditionalInformation)) builder.AppendFormat("!CHR13!!CHR13!{0}", _invoice.AdditionalInformation.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: true, removeDotComa: true, neverRemove: "$,.:;\\/\"´'!@#$%&*()-+_=?^º¹²³").FormatMaxLength(2000 - builder.Length, true));
            IsOwnIssuer = _invoice.IsOwnIssuer;
            Description = builder.ToString().RemovePageBreak(" ").FormatMaxLength(2000, true);
        }

        protected virtual void setItem()
        {
            if (new int[] { 2931350, 4314407 }.Contains(_invoice.CompanyFatAddress.CityIbgeCode))
            {

                ISSDemandabilityID = "1";
                List<Object> items = new List<Object>();

                foreach (InvoiceItem item in _invoice.Items)
                {
                    string descricaoItem = string.Empty;
                    string itemName = string.IsNullOrEmpty(item.Name) ? item.Item.Name : item.Name.Replace("][", " ");
                    
                    itemName = itemName.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: true, removeDotComa: true, neverRemove: @"$,.:;\-\/""'!@#$%&*()+_=?^").Trim();

                    if (Environment == 2)
                    {
                        descricaoItem = "NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                    }
                    else
                    {
                        descricaoItem = !string.IsNullOrEmpty(itemName)
                                                    ? itemName.FormatMaxLength(120, false).Trim()
                                                    : string.Empty;
                    }

                    double? itemAliq = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ISSQN)?.Aliq;

                    string taxationCode = !string.IsNullOrEmpty(item.InternalCode)
                                                ? item.InternalCode.FormatMaxLength(60, true)
                                                : item.Item.BarCode.FormatMaxLength(60, true);

                    string discriminacao = descricaoItem;
                    string quantidade = item.Amount.FormatDecimalEN(15, 4);
                    string valor = item.Value.FormatDecimalEN(21, 4);
                    string unidadeMedida = !string.IsNullOrEmpty(item.ItemUnit?.Code) ? item.ItemUnit.Code.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").FormatMaxLength(6, false) : string.Empty;
                    string unidadeDeducao = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? "0.00" : string.Empty;
                    string codigoMunicipio = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ISSQN)?.Cnae.RemoveSpecialCharacters(removeAccents: true, removeLineEnter: true, removeDash: true, removeDotComa: true, neverRemove: "") : string.Empty;
                    string descricaoDoCodigoOuAtividadeMunicipio = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ISSQN)?.ActivityCode : string.Empty;
                    string aliquotaItemListaServico = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ISSQN)?.Tax != null ? item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ISSQN).Tax.Value.FormatDecimalEN(15, 2) : null;
                    string valorDesconto = item.Discount.FormatDecimalEN(15, 2);
                    string aliquotaIss = itemAliq != null ? (itemAliq.GetValueOrDefault(0) / 100).FormatDecimalEN(15, 2) : "0.00";

                    string valorTotalLiquido = (item.Amount * item.Value).FormatDecimalEN(21, 2);
                    string baseCalculoIss = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ISSQN)?.Bc != null ? item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ISSQN).Bc.Value.FormatDecimalEN(15, 2) : null;
                    string codigoAtividade = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ISSQN)?.ActivityCode;
                    string codigoCidade = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? _invoice.CompanyFatAddress.CityIbgeCode.ToString() : string.Empty;
                    string valorDeducao = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? (item.Amount * item.Value).FormatDecimalEN(21, 2) : string.Empty;
                    string percentualDedutivel = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? "0.0000" : string.Empty;
                    string valorDedutior = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? "0.0000" : string.Empty;
                    string deducaoPor = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? "0.0000" : string.Empty;
                    string baseCalcloDedução = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? "0.00" : string.Empty;
                    string codigoMunicipioIncidencia = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? "0.0000" : string.Empty;
                    string aliquotaDePrestacao = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? "0.0000" : string.Empty;
                    string formaDePagamento = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? "0.00" : string.Empty;
                    string retencao = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? "0.0000" : string.Empty;
                    string issRetido = _invoice.CompanyFatAddress.CityIbgeCode == 4314407 ? "0.00" : string.Empty;

                    items.Add(new 
                    { 
                        taxationCode, discriminacao, quantidade, valor, unidadeMedida, unidadeDeducao, 
                        codigoMunicipio, descricaoDoCodigoOuAtividadeMunicipio, aliquotaItemListaServico,
                        valorDesconto, aliquotaIss, valorTotalLiquido, baseCalculoIss, codigoAtividade,
                        codigoCidade, valorDeducao, percentualDedutivel, valorDedutior,
                        deducaoPor, baseCalcloDedução, codigoMunicipioIncidencia, aliquotaDePrestacao, 
                        formaDePagamento, retencao, issRetido
                    });
                }

                ItemsFormatted = items;
            }
            else
            {
                ISSDemandabilityID = String.Empty;
            }

            if (_invoice.MethodRequest == Models.Enumeration.Configuration.EnumMethodRequest.Cancel) _invoice.Items = null;
        }

        protected virtual void setTax()
        {
            this.HideValues = _invoice.TaxRegimeID < 3;
            this.SimpleNationalOptant = _invoice.TaxRegimeID == 1 ? 1 : 2;
            this.SimpleNationalOptant = _invoice.NfseSpecialTaxRegime == 5 ? 1 : this.SimpleNationalOptant;

            if (_invoice.Items == null) return;
            
            ServiceValue = _invoice.ServiceTotal.FormatDecimalEN(15, 2);
            PorDeduction = (_invoice.Deduction != 0 ? _invoice.Deduction / _invoice.ServiceTotal : 0).FormatDecimalEN(15, 2);
            Discount = (_invoice.Discount > 0) ? _invoice.Discount.FormatDecimalEN(15, 2) : "0.00";
            CalcBasis = (_invoice.ServiceTotal - _invoice.Deduction - _invoice.Discount).FormatDecimalEN(15, 2);

            List<InvoiceItemTax> taxPis = new List<InvoiceItemTax>();
            _invoice.Items.ForEach(x => taxPis.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.PIS).ToList()));
            double taxPisValue = taxPis.Sum(x => x.Tax.GetValueOrDefault());
			PISValue = taxPisValue.FormatDecimalEN(15, 2);

            List<InvoiceItemTax> taxCofins = new List<InvoiceItemTax>();
            _invoice.Items.ForEach(x => taxCofins.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.COFINS).ToList()));
            double taxCofinsValue = taxCofins.Sum(x => x.Tax.GetValueOrDefault());
            COFINSValue = taxCofinsValue.FormatDecimalEN(15, 2);

            List<InvoiceItemTax> taxIssqn = new List<InvoiceItemTax>();
            _invoice.Items.ForEach(x => taxIssqn.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.ISSQN).ToList()));
            double taxIssqnValue = taxIssqn.Sum(x => x.Tax.GetValueOrDefault());
            ISSQNValue = taxIssqnValue > 0 && this.ISSRequired() ? taxIssqnValue.FormatDecimalEN(15, 2) : "0.00";

            List<InvoiceItemTax> taxIrpj = new List<InvoiceItemTax>();
            _invoice.Items.ForEach(x => taxIrpj.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.IRPJ).ToList()));
            double taxIrpjValue = taxIrpj.Sum(x => x.Tax.GetValueOrDefault());
            IRPJValue = taxIrpjValue.FormatDecimalEN(15, 2);

            List<InvoiceItemTax> taxCSLL = new List<InvoiceItemTax>();
            _invoice.Items.ForEach(x => taxCSLL.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.CSLL).ToList()));
            double taxCSLLValue = taxCSLL.Sum(x => x.Tax.GetValueOrDefault());
            CSLLValue = taxCSLLValue.FormatDecimalEN(15, 2);

            List<InvoiceItemTax> taxINSS = new List<InvoiceItemTax>();
            _invoice.Items.ForEach(x => taxINSS.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.INSS).ToList()));
            double taxINSSValue = taxINSS.Sum(x => x.Tax.GetValueOrDefault());
            INSSValue = taxINSSValue.FormatDecimalEN(15, 2);

            List<InvoiceItemTax> taxes = new List<InvoiceItemTax>();
            _invoice.Items.ForEach(x => taxes.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.ISSQN).ToList()));
            InvoiceItemTax tax = taxes.FirstOrDefault();
            if (tax == null)
            {
                if (_invoice.InvoiceModel == EnumInvoiceModel.NFSe) return;
                throw new FiscalValidationException("Emissão de nota fiscal de serviço sem informações de imposto.");
            }

            _invoice.Deduction = _invoice.PersonInvoice.WithHoldingISS && _invoice.TaxRegimeID > 2 ? taxPisValue + taxCofinsValue + taxCSLLValue + taxIrpjValue + taxINSSValue + taxIssqnValue : taxPisValue + taxCofinsValue + taxCSLLValue + taxIrpjValue + taxINSSValue;
            Deduction = _invoice.Deduction.FormatDecimalEN(15, 2);

            ActivityCode = tax.ActivityCode;
            TaxationCode = tax.TaxationCode;
            string activityDigits = tax.NationalActivityCode?.GetNumericCharacters();
            string taxationDigits = tax.TaxationCode?.GetNumericCharacters();

            if (string.IsNullOrEmpty(activityDigits)
                && AutonomousNFSe.IsNationalActivityCodeFormat(tax.ActivityCode))
            {
                activityDigits = tax.ActivityCode.GetNumericCharacters();
            }

            bool activityDigitsValid = long.TryParse(activityDigits, out long activityParsed);
            bool taxationDigitsValid = long.TryParse(taxationDigits, out long taxationParsed);

            if (!string.IsNullOrEmpty(activityDigits)
                && !string.IsNullOrEmpty(taxationDigits)
                && activityDigitsValid
                && taxationDigitsValid
                && activityParsed == taxationParsed)
            {
                NationalActivityCode = taxationDigits;
            }
            else
            {
                NationalActivityCode = activityDigits;
            }

            NbsCode = tax.NbsCode;
            string tributeIndicatorDigits = tax.IndOpCode?.GetNumericCharacters();
            IndOpCode = tributeIndicatorDigits;

            setIbsCbs();
            
            Cnae = tax.Cnae.RemoveSpecialCharacters(removeAccents: true, removeLineEnter: true, removeDash: true, removeDotComa: true, neverRemove: "");
            Aliq = _invoice.NfseSpecialTaxRegime == 5 ? 0d.FormatDecimalEN(5, 4) : tax.Aliq.GetValueOrDefault(0).FormatDecimalEN(5, 4);

            AliqPorc = tax.Aliq.GetValueOrDefault(0).FormatDecimalEN(5, 2);
            WithHoldingISS = _invoice.PersonInvoice.WithHoldingISS ? "true" : "false";
            NetValueNFse = (_invoice.ServiceTotal - taxPisValue - taxCofinsValue - _invoice.Discount - taxIrpjValue - taxCSLLValue - taxINSSValue - (_invoice.PersonInvoice.WithHoldingISS ? taxIssqnValue : 0)).FormatDecimalEN(15, 2);

            IPTUCredit = _invoice.IPTUCredit.FormatDecimalEN(15, 2);
        }

        public static bool IsNationalActivityCodeFormat(string activityCode)
        {
            if (string.IsNullOrWhiteSpace(activityCode)) return false;
            string raw = activityCode.Trim().Replace(".", string.Empty);
            return raw.Length == 6 && raw.All(char.IsDigit);
        }

        protected virtual void setIbsCbs()
        {
            bool isSimpleNational = _invoice.TaxRegimeID == 1 || _invoice.NfseSpecialTaxRegime == 5;
            IbsCbsApply = ShouldApplyIbsCbs(configuration, _invoice.InHomologation, isSimpleNational, DateTime.UtcNow) ? "true" : "false";
            IbsCbsCst = IBSCBS_DEFAULT_CST;
            IbsCbsClassTrib = IBSCBS_DEFAULT_CLASS_TRIB;
            IbsCbsFinNFSe = "0";
            IbsCbsIndFinal = "0";
            IbsCbsIndDest = "0";
        }

        protected virtual void setBilling()
        {
            IsPersonNotInformed = _invoice.IsPersonNotInformed.HasValue ? _invoice.IsPersonNotInformed.Value : false;

            if (_invoice.PersonInvoice == null || (String.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj) && String.IsNullOrEmpty(_invoice.PersonInvoice.Cpf)))
            {
                this.setNoClient();
                return;
            }
            
            BillingCpfCnpj = !String.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj) ? _invoice.PersonInvoice.Cnpj.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "") : _invoice.PersonInvoice.Cpf.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "");
            BillingCpfCnpjP = !String.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj) ? _invoice.PersonInvoice.Cnpj.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").FormatCnpj() : _invoice.PersonInvoice.Cpf.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").FormatCpf();

            BillingIM = !String.IsNullOrEmpty(_invoice.PersonInvoice.Im) ? _invoice.PersonInvoice.Im.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").Trim().RemoveSpaces() : String.Empty;
            if (_invoice.Items?.Where(x => x.InternalCode == "2000000000016" || x.InternalCode == "2000000000017")?.Count() > 0) BillingIM = String.Empty;

            BillingName = !String.IsNullOrEmpty(_invoice.PersonInvoice.OfficialName) ? _invoice.PersonInvoice.OfficialName.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "+&") : String.Empty;

            if (this._invoice.BillingAddress == null) return;

            BillingAddress = !String.IsNullOrEmpty(_invoice.BillingAddress.Address) ? _invoice.BillingAddress.Address.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").FormatMaxLength(50, false) : String.Empty;
            BillingNumber = !String.IsNullOrEmpty(_invoice.BillingAddress.Number) ? _invoice.BillingAddress.Number.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").FormatMaxLength(10, false) : String.Empty;
            BillingComplement = !String.IsNullOrEmpty(_invoice.BillingAddress.Complement) ? _invoice.BillingAddress.Complement.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").FormatMaxLength(30, false) : String.Empty;
            BillingComplementP = !String.IsNullOrEmpty(_invoice.BillingAddress.Complement) ? $"- ({_invoice.BillingAddress.Complement.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").FormatMaxLength(30, false)}) - " : String.Empty;
            BillingDistrict = !String.IsNullOrEmpty(_invoice.BillingAddress.District) ? _invoice.BillingAddress.District.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").FormatMaxLength(30, false) : String.Empty;
            BillingCityCode = _invoice.BillingAddress.CityIbgeCode;
            BillingState = !String.IsNullOrEmpty(_invoice.BillingAddress.State) ? _invoice.BillingAddress.State.FormatMaxLength(2, false) : String.Empty;
            BillingCity = !String.IsNullOrEmpty(_invoice.BillingAddress.City) ? _invoice.BillingAddress.City.FormatMaxLength(25, false) : String.Empty;
            BillingZipCode = !String.IsNullOrEmpty(_invoice.BillingAddress.Zipcode) ? _invoice.BillingAddress.Zipcode.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").PadLeft(8, '0').FormatMaxLength(8, false).Trim() : String.Empty;
            BillingZipCodeP = !String.IsNullOrEmpty(_invoice.BillingAddress.Zipcode) ? _invoice.BillingAddress.Zipcode.RemoveSpecialCharacters(removeAccents: false, removeLineEnter: true, removeDash: false, removeDotComa: false, neverRemove: "").PadLeft(8, '0').FormatMaxLength(8, false).Trim().FormatZipcode() : String.Empty;
            BillingMail = !String.IsNullOrEmpty(_invoice.PersonInvoice.Email) ? _invoice.PersonInvoice.Email : String.Empty;
            BillingPhone = !String.IsNullOrEmpty(_invoice.PersonInvoice.Phone) ? _invoice.PersonInvoice.Phone : String.Empty;
        }

        private void setNoClient()
        {
            this.BillingCpfCnpj = string.Empty;
            this.BillingCpfCnpjP = string.Empty;
            this.BillingIM = string.Empty;
            this.BillingName = string.Empty;
            this.BillingAddress = string.Empty;
            this.BillingNumber = string.Empty;
            this.BillingComplement = string.Empty;
            this.BillingComplementP = string.Empty;
            this.BillingDistrict = string.Empty;
            this.BillingState = string.Empty;
            this.BillingCity = string.Empty;
            this.BillingZipCode = string.Empty;
            this.BillingZipCodeP = string.Empty;
            this.BillingMail = string.Empty;
            this.BillingPhone = string.Empty;
        }

        protected virtual void setHash()
        {
            if (_invoice.Items == null) return;

            List<InvoiceItemTax> issqn = new List<InvoiceItemTax>();
            _invoice.Items.ForEach(x => issqn.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.ISSQN).ToList()));
            if (issqn == null || issqn.Count == 0) return;

            string activityCode = "";
            if (issqn.FirstOrDefault()?.ActivityCode.Length > 18)
            {
                activityCode = issqn.FirstOrDefault().ActivityCode.GetNumericCharacters().ToString().PadLeft(4, '0');
            }
            else
            {
                activityCode = (long.Parse(issqn.FirstOrDefault().ActivityCode.GetNumericCharacters())).ToString().PadLeft(4, '0');
            }
            string documentNumber = !String.IsNullOrEmpty(_invoice.PersonInvoice.Cnpj) ? _invoice.PersonInvoice.Cnpj.FormatMaxLength(14, false).PadLeft(14, '0') : _invoice.PersonInvoice.Cpf.FormatMaxLength(14, false).PadLeft(14, '0');
            string documentType = string.Empty;
            if (!Enum.IsDefined(typeof(EnumPersonEntityType), _invoice.PersonInvoice.PersonEntityType))
            {
                documentNumber = string.Empty.PadLeft(14, '0');
                documentType = "3";
            } else if (_invoice.PersonInvoice.PersonEntityType == EnumPersonEntityType.Legal)
            {
                documentType = "2";
            } else
            {
                documentType = "1";
            }

            if (_invoice.provider.config.pattern.hashType == "blumenau")
            {
                Hash = CompanyIM.PadLeft(8, '0') +                                                                                     // Inscrição municipal com 8 posições para Blumenau
                    InvoiceSerie.PadRight(5, ' ') +                                                                                                           // Série da nota fiscal
                    InvoiceNumber.PadLeft(12, '0') +                                                                       // Número da nota fiscal de serviço com 12 posições preenchidas com zeros a esquerda
                    _invoice.IssueDate.GetValueOrDefault().ToString("yyyyMMdd") + "T" +                                         // Data de emissão
                    "N" +                                                                                                                               // Indica se é RPS Normal então configurar para N
                    (_invoice.PersonInvoice.WithHoldingISS ? "S" : "N") +                                                                             // Indica se o ISS é retido
                    ((_invoice.ServiceTotal - _invoice.Discount) * 100).ToString("0").PadLeft(15, '0') +                                      // Valor total com duas casas decimais de precisão, multiplicado por 100 e sem os pontos ou virgulas, com zeros a esquerda com o total de 15
                    _invoice.Deduction.ToString("0").PadLeft(15, '0') +                                                                          // Total das deduções, com zeros a esquerda com o total de 15
                    activityCode +             // Código do Serviço prestado
                    documentType +              // Tipo do cliente tomador do serviço sendo 1 para Pessoa Jurídica, 2 para Pessoa Fisíca e 3 para Estrangeiro, esse tipo é definido de acordo com a informação dele
                    documentNumber;                                                                                            // Documento do cliente tomador, esse número depende do valor anterior se for CNPJ ou CPF o documento no CNPJ deve ser preenchido as 14 posições já para o CPF as 3 primeiras devem ser 0*14
            }
            else
            {

                Hash = CompanyIM +                                                                                                      // Inscrição municipal
                    InvoiceSerie.PadRight(5, ' ') +                                                                                                           // Série da nota fiscal
                    InvoiceNumber.PadLeft(12, '0') +                                                                       // Número da nota fiscal de serviço com 12 posições preenchidas com zeros a esquerda
                    _invoice.IssueDate.GetValueOrDefault().ToString("yyyyMMdd") + "T" +                                         // Data de emissão
                    "N" +                                                                                                                               // Indica se é RPS Normal então configurar para N
                    (_invoice.PersonInvoice.WithHoldingISS ? "S" : "N") +                                                                             // Indica se o ISS é retido
                    ((_invoice.ServiceTotal - _invoice.Discount) * 100).ToString("0").PadLeft(15, '0') +                                      // Valor total com duas casas decimais de precisão, multiplicado por 100 e sem os pontos ou virgulas, com zeros a esquerda com o total de 15
                    _invoice.Deduction.ToString("0").PadLeft(15, '0') +                                                                          // Total das deduções, com zeros a esquerda com o total de 15
                    activityCode.PadLeft(5, '0') +             // Código do Serviço prestado com 5 posições
                    documentType +              // Tipo do cliente tomador do serviço sendo 1 para Pessoa Jurídica, 2 para Pessoa Fisíca e 3 para Estrangeiro, esse tipo é definido de acordo com a informação dele
                    documentNumber;                                                                                            // Documento do cliente tomador, esse número depende do valor anterior se for CNPJ ou CPF o documento no CNPJ deve ser preenchido as 14 posições já para o CPF as 3 primeiras devem ser 0*14
            }
        }

        protected virtual void setProtocol()
        {
            Protocol = String.IsNullOrEmpty(_invoice.Protocol) ? "" : _invoice.Protocol;
        }

        protected virtual void setAdditionalInformation()
        {
            AdditionalInformation = String.Empty;
            AdditionalInformation += _invoice.CancelDate.HasValue ? $"Esta NFS-e foi CANCELADA em {_invoice.CancelDate.Value.ToString("dd/MM/yyyy")}; " : String.Empty;
            AdditionalInformation += _invoice.CompanyCrt != 3 ? $"Documento emitido por ME ou EPP optante pelo Simples Nacional; " : String.Empty;
            AdditionalInformation += _invoice.TaxRegimeID == 2 ? $"Esta NFS-e foi emitida por um MEI - Microempreendedor Individual; " : String.Empty;
            AdditionalInformation += $"Esta NFS-e substitui o RPS Nº {ServiceInvoiceNumber} Série {InvoiceSerie} emitido em {IssueDate.ToString("dd/MM/yyyy")}; ";
        }


        private void FixDocument()
        {
            if (_invoice.InvoiceCarrier != null) _invoice.InvoiceCarrier.CnpjCpf = DocumentValidation.FixCnpjCpf(_invoice.InvoiceCarrier?.CnpjCpf);
            _invoice.Company.Cnpj = DocumentValidation.FixCnpjCpf(_invoice.Company.Cnpj);
            if (_invoice.PersonInvoice != null) _invoice.PersonInvoice.Cnpj = DocumentValidation.FixCnpjCpf(_invoice.PersonInvoice?.Cnpj);
            if (_invoice.PersonInvoice != null && _invoice.PersonInvoice.Cpf != "99999999999")
            {
                _invoice.PersonInvoice.Cpf = DocumentValidation.FixCnpjCpf(_invoice.PersonInvoice?.Cpf);
            }
            _invoice.DeliveryCnpjCpf = DocumentValidation.FixCnpjCpf(_invoice.DeliveryCnpjCpf);
            _invoice.RemoveCnpjCpf = DocumentValidation.FixCnpjCpf(_invoice.RemoveCnpjCpf);
        }

        private void setCivilConstruction()
        {
            if (_invoice.Items == null) return;

            InvoiceItem invoiceItem = _invoice.Items.FirstOrDefault(x => x.Item.IsService);

            ConstructionCode = invoiceItem?.ConstructionCode ?? String.Empty;
            ArtCode = invoiceItem?.ArtCode ?? String.Empty;
            CeiNumber = invoiceItem?.CeiNumber ?? String.Empty;
            RegistrationCode = invoiceItem?.RegistrationCode ?? String.Empty;
            EncapsulationNFCode = invoiceItem?.EncapsulationNFCode ?? String.Empty;
        }

        private bool ISSRequired()
        {
            switch (_invoice.CompanyFatAddress.CityIbgeCode)
            {
                case 3122306:
                    // quando a empresa emitente e o cliente são da mesma cidade e não há retenção, o ISS não deve ser emitido.
                    if (_invoice.CompanyFatAddress.CityIbgeCode == _invoice.BillingAddress.CityIbgeCode && 
                        !_invoice.PersonInvoice.WithHoldingISS)
                    {
                        return false;
                    }

                    return true;

                case 4205555:

                    // quando a empresa emitente e o cliente são da mesma cidade e não há retenção, o ISS não deve ser emitido.
                    if (_invoice.CompanyFatAddress.CityIbgeCode == _invoice.BillingAddress.CityIbgeCode && 
                        !_invoice.PersonInvoice.WithHoldingISS)
                    {
                        return false;
                    }

                    return true;
            }

            return true;
        }
        #endregion
    }
}
