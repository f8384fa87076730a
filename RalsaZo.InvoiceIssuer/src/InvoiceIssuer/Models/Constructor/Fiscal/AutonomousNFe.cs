/*
 * Turns a fiscal Invoice into flat, display-ready strings, flags and lists used to render a DANFe
 * for an NF-e or NFC-e. The constructor only hands the invoice and configuration to
 * BaseAutonomous. Create then fills the properties by running a fixed chain of set steps against
 * the shared _invoice, and returns the same instance. The order of those steps matters because
 * some of them read what an earlier step wrote. setCompany reads EnvironmentID, which is copied at
 * the start of Create. setQRCode reads IsDanfeSimplifiedType2, and setAllowedDownloadList reads
 * RecipientCnpjCpf and StateUFCode. When source data is missing, setCompany and setQRCode return
 * early, many fields fall back to empty strings, and the configuration and XML reads swallow their
 * exceptions.
 */
using RalsaZo.InvoiceIssuer.Models.Constructor.Base;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal
{
    public partial class AutonomousNFe : BaseAutonomous
    {
        /// <summary>
        /// Kept as an int rather than a bool. Create copies the invoice's nullable value here and
        /// uses 0 when it is null.
        /// </summary>
        public int IsSyncEmission { get; set; } = 0;

        /// <summary>
        /// Stays 0 unless an earlier step of Create sets it. setAllowedDownloadList compares it
        /// with 29 to decide whether to add a fixed document to the download list.
        /// </summary>
        public int StateUFCode { get; private set; } = 0;
        public string StateUF { get; private set; }
        public string InvoiceKey { get; private set; }
        public string TransactionNatureName { get; private set; }
        public string IssueDateFormatted { get; private set; }
        public string IssueDateReadable { get; set; }
        public string IssueHourReadable { get; set; }
        public string EmissionDateReadable { get; set; }
        public string EmissionHourReadable { get; set; }
        public bool IsCanceled { get; set; }
        public bool IsNotAuthorized { get; set; }
        public bool IsHomologation { get; set; }
        public bool HideAuthorization { get; set; } = false;
        public bool HasStateMark { get; set; }

        /// <summary>
        /// Valida se o Protocolo recebido da SEFAZ é válido para exibição na DANFe.
        /// </summary>
        internal static bool HasProtocol(string protocol)
        {
            // Returns true only when the protocol has non-blank content and its trimmed text is
            // not the literal "[SEMVALIDADE]". For example, null gives false, "  [SEMVALIDADE] "
            // gives false, and "123" gives true.
            return !string.IsNullOrWhiteSpace(protocol)
                && protocol.Trim() != "[SEMVALIDADE]";
        }
        public string InputOutputDateFormatted { get; private set; }
        public string InputOutputDateReadable { get; set; }
        public string InputOutputTimeReadable { get; set; }
        public string ContingencyDateFormatted { get; private set; }
        public string ContingencyReasonFormatted { get; private set; }
        public bool IsContingency { get; private set; }
        public bool IsOwnIssuer { get; private set; }
        public string Model { get; private set; }
        public int OperationType { get; private set; }
        public int DestinationLocalID { get; private set; }
        public int CityIbgeCodeFormatted { get; private set; }
        public int PrintTypeID { get; private set; }
        public bool IsDanfeSimplifiedType2 { get; private set; } = false;

        /// <summary>
        /// True for every NFC-e. For other models it is true only when IsDanfeSimplifiedType2 has
        /// been set, and that same flag also makes setQRCode try the state-based URL resolver.
        /// </summary>
        public bool HasQrCodeSupplement => _invoice.InvoiceModel == EnumInvoiceModel.NFCe || IsDanfeSimplifiedType2;

        public int EmissionTypeID { get; private set; }
        public int DigitID { get; private set; }
        public int EnvironmentID { get; private set; } = 0;
        public int IsConsumerFormatted { get; private set; } = 0;
        public int InvoiceConsumerPresenceCodeFormatted { get; private set; } = 0;
        public int IntermediaryCodeFormatted { get; private set; } = 0;
        public string IntermediaryCNPJFormatted { get; private set; }
        public string IntermediaryIdentificationFormatted { get; private set; }
        public int inIntermediary { get; private set; }
        public string CompanyCnpj { get; private set; }
        public string CompanyCnpjFormatted { get; set; }
        public string CompanyName { get; private set; }
        public string CompanyStreetAddress { get; private set; }
        public string CompanyNumberAddress { get; private set; }
        public string CompanyComplementAddress { get; private set; }
        public string CompanyQuarter { get; private set; }
        public string CompanyCityIbgeCode { get; private set; }
        public string CompanyCity { get; private set; }
        public string CompanyStateUF { get; private set; }
        public string CompanyZipCode { get; private set; }
        public string CompanyCountryBacenCode { get; private set; }
        public string CompanyPhone { get; private set; }
        public string CompanyIE { get; private set; }
        public string CompanyIEST { get; private set; }
        public string CompanyCrtFormatted { get; private set; }
        /// <summary>
        /// Built by setCompany as "{S3_CDN_Url}/files/{InstallID}/profile/logo.png". It is set to
        /// an empty string when reading the configuration throws.
        /// </summary>
        public string urlCompanyLogo { get; private set; }
        public string RecipientCnpjCpf { get; private set; }
        public string RecipientCnpjCpfFormatted { get; private set; }
        public string RecipientExterior { get; private set; }
        public string RecipientName { get; private set; }
        public string RecipientStreetAddress { get; private set; }
        public string RecipientNumberAddress { get; private set; }
        public string RecipientComplementAddress { get; private set; }
        public string RecipientQuarter { get; private set; }
        public string RecipientCityIbgeCode { get; private set; }
        public string RecipientCity { get; private set; }
        public string RecipientStateUF { get; private set; }
        public string RecipientZipCode { get; private set; }
        public string RecipientCountryBacenCode { get; private set; }
        public string RecipientCountry { get; private set; }
        public string RecipientPhone { get; private set; }
        public int RecipientIcmsType { get; private set; }
        public string RecipientIcms { get; private set; }
        public string RecipientEmail { get; private set; }
        public string DeliveryCnpjCpfFormatted { get; private set; }
        public string DeliveryStreetAddress { get; private set; }
        public string DeliveryNumberAddress { get; private set; }
        public string DeliveryComplementAddress { get; private set; }
        public string DeliveryQuarter { get; private set; }
        public string DeliveryCityIbgeCode { get; private set; }
        public string DeliveryCity { get; private set; }
        public string DeliveryStateUF { get; private set; }
        public string DeliveryName { get; private set; }
        public string DeliveryZipcode { get; private set; }
        public string DeliveryPhone { get; private set; }
        public string DeliveryEmail { get; private set; }
        public string DeliveryIe { get; private set; }
        public string IcmsTotvBC { get; private set; }
        public string IcmsTotvICMS { get; private set; }
        public string IcmsTotvICMSDeson { get; private set; }
        public string IcmsTotvICMSDeferral { get; private set; }
        public string IcmsTotpICMSDeferral { get; private set; }
        public string IcmsTotpBCSinglePhase { get; private set; }
        public string IcmsTotpBCSinglePhaseRetained { get; private set; }
        public string IcmsTotpSinglePhase { get; private set; }
        public string IcmsTotpSinglePhaseRetained { get; private set; }
        public string IcmsTotvICMSOpDeferral { get; private set; }

        public string IcmsTotvFCPUFDest { get; private set; }
        public string IcmsTotvICMSUFDest { get; private set; }
        public string IcmsTotvICMSUFRemet { get; private set; }
        public string additionalInformationDIFALDest { get; private set; }
        public string additionalInformationDIFALRemet { get; private set; }
        public string IcmsTotvFCP { get; private set; }
        public string IcmsTotvBCST { get; private set; }
        public string IcmsTotvST { get; private set; }
        public string IcmsTotvFCPST { get; private set; }
        public string IcmsTotvFCPSTRet { get; private set; }
        public string TotalFCP { get; private set; }
        public string IcmsTotvProd { get; private set; }
        public string IcmsTotvFrete { get; private set; }
        public string IcmsTotvSeg { get; private set; }
        public string IcmsTotvDesc { get; private set; }
        public string IcmsTotvII { get; private set; }
        public string IcmsTotvIPI { get; private set; }
        public string IcmsTotvPIS { get; private set; }
        public string IcmsTotvCOFINS { get; private set; }
        public string IcmsTotvOutro { get; private set; }
        public string IcmsTotvNF { get; private set; }
        /// <summary>
        /// These three totals are filled only by setIBSCBSTotals, from the stored XML. Each one
        /// stays null when its node is absent, cannot be parsed, or the XML cannot be loaded.
        /// </summary>
        public string IcmsTotvIBS { get; private set; }
        public string IcmsTotvCBS { get; private set; }
        public string IcmsTotvIS { get; private set; }
        public string TotalTaxFormatted { get; private set; }
        public string ApproximateTax { get; private set; }
        public string ApproximateTaxFormatted { get; private set; }

        public string IssqnTotalServiceValue { get; set; }
        public string IssqnTotalTaxValue { get; set; }
        public string IssqnCalculationBase { get; set; }
        public string ShippingType { get; private set; }
        public string TransportDocument { get; private set; }
        public string TransportName { get; private set; }
        public string TransportIE { get; private set; }
        public string TransportAddress { get; private set; }
        public string TransportCity { get; private set; }
        public string TransportState { get; private set; }
        public string TransportANTTCode { get; private set; }
        public string TransportVehiclePlate { get; private set; }
        public string TransportVehicleState { get; private set; }
        public bool IsVolumeAmount { get; private set; }
        public bool IsDevolution { get; private set; }
        public double VolumeAmount { get; private set; } = 0;
        public string VolumeType { get; private set; }
        public string VolumeMark { get; private set; }
        public string VolumeNumber { get; private set; }
        public string NetWeight { get; private set; }
        public string GrossWeight { get; private set; }
        public string BillNumberFormatted { get; private set; }
        public string OriginValue { get; private set; }
        public string DiscountValue { get; private set; }
        public string TotalValue { get; private set; }
        public string AdditionalInformation { get; private set; }
        public string AdditionalInformationTax { get; private set; }
        public string AdditionalInformationFormatted { get; private set; }
        public string AdditionalInformationTaxFormatted { get; private set; }
        public string Danfe { get; private set; }
        public string DanfeFormatted { get; private set; }
        public string TargetIssueCode { get; set; }
        public string InvoiceSerie { get; set; }
        public string InvoiceNumber { get; set; }
        public string Protocol { get; set; }
        public string ProtocolDate { get; set; }
        public List<object> ItemsFormatted { get; set; }
        public string TotalItemUnitQuantity { get; private set; }
        public string TotalItemQuantity { get; private set; }
        public List<object> ListDuplicates { get; private set; }
        public List<object> ListPayments { get; private set; }
        public List<object> ListPaymentLinks { get; private set; }
        public bool HasPaymentLinks { get; private set; }
        public string changeValue { get; private set; }

        public bool IsRecipient { get; private set; }
        public bool IsDelivery { get; private set; }
        public bool IsBilling { get; private set; }
        public string QRCode { get; private set; }
        /// <summary>
        /// Computed on every read by calling StringTools.GetBase64QrCode on the current QRCode.
        /// Nothing is cached, so repeated reads repeat the work.
        /// </summary>
        public string QRCodeImage => StringTools.GetBase64QrCode(this.QRCode);
        public string urlQRCode { get; private set; }
        public string urlQRCodeForm { get; private set; }
        public List<object> ReturnAccessKeysFormatted { get; private set; }
        public string refNFe { get; private set; }
        public string Suframa { get; private set; }
        private double icmsTotvII { get; set; }
        private double icmsTotvIPI { get; set; }
        private double icmsTotvST { get; set; }

        public string IssueDateEvent { get; private set; }

        /// <summary>
        /// Computed on every read from the raw Danfe value, not from the spaced DanfeFormatted.
        /// </summary>
        public string DanfeBarcode => StringTools.GetBase64Barcode(Danfe);
        public string TotalPages { get; set; }
        public string CurrentPage { get; set; }
        public List<object> InvoiceDownloadAllowedList { get; private set; }
        public string ExportLeavingUF { get; private set; }
        public string ExportLeavingLocal { get; private set; }
        public string ExportShippingPlace { get; private set; }
        public string TechnicalRepresentativeDocument { get; private set; }
        public string TechnicalRepresentativeName { get; private set; }
        public string TechnicalRepresentativeEmail { get; private set; }
        public string TechnicalRepresentativePhone { get; private set; }
        public string TechnicalCSRTID { get; private set; }
        public string TechnicalCSRT { get; private set; }
        public string IssuerApplicationVersion { get; private set; }
        public string AgroPesticidePrescriptionNumber { get; set; }
        public string AgroTechnicalRepresentativeDocument { get; set; }
        public string AgroIssueUF { get; set; }
        public string AgroGuideSerie { get; set; }
        public string AgroGuideNumber { get; set; }
        public string AgroGuideTypeID { get; set; }
        public bool IsAgro { get; set; }
        public string PurchaseCommitmentNumber { get; private set; }
        public string PurchaseOrderNumber { get; private set; }
        public string PurchaseContractNumber { get; private set; }
        public bool IsPurchase { get; private set; }

        /// <summary>
        /// Only stores the invoice and configuration through the base constructor. No property is
        /// filled until Create runs.
        /// </summary>
        public AutonomousNFe(Invoice invoice, IConfiguration configuration)
            : base(invoice, configuration)
        {
        }

        public override BaseAutonomous Create()
        {
            // Copied before any set step because setCompany checks it to choose between the
            // official name and the homologation notice.
            this.EnvironmentID = this._invoice.EnvironmentID;
            // A null IsSyncEmission on the invoice becomes 0.
            this.IsSyncEmission = this._invoice.IsSyncEmission.HasValue ? this._invoice.IsSyncEmission.Value : 0;
            this.FixDocument();
            this.setIde();
            this.setDevolution();
            this.setDanfe();
            this.setInvoiceKey();
            this.setCompany();
            this.setRecipient();
            this.setDelivery();
            this.setItem();
            this.setTax();
            this.setShippingType();
            this.setTransport();
            this.setVolume();
            this.setDuplicates();
            this.setPayments();
            this.setPaymentLinks();
            this.setAdditionalInformation();
            this.setProtocol();
            this.setQRCode();
            this.setAllowedDownloadList();
            this.setExport();
            this.setTechnicalRepresentative();
            this.setAgro();
            this.setPurchase();

            // Returns the populated instance itself, typed as the base class, so the caller gets
            // the same object it called Create on.
            return this;
        }

        private void setAllowedDownloadList()
        {
            // A new list is created on every call, so running Create twice replaces the list
            // instead of appending to the old one.
            this.InvoiceDownloadAllowedList = new List<object>();

            // Compatibilidade a nivel de sistema
            string allowedDocument = string.Empty;
            // Any exception from the configuration read is swallowed. A failing or missing
            // DOCUMENT_ALLOWED leaves allowedDocument empty, and then no configured entry is
            // added.
            try
            {
                allowedDocument = ConfigurationTools.GetString(this.configuration, "DOCUMENT_ALLOWED", null, false);
            }
            catch { }
            if (!string.IsNullOrEmpty(allowedDocument))
            {
                // The configured document is skipped when RecipientCnpjCpf equals this fixed
                // value. RecipientCnpjCpf must therefore already be filled when this step runs.
                if (this.RecipientCnpjCpf != "13998916000124")
                {
                    this.InvoiceDownloadAllowedList.Add(new FiscalInvoiceDownloadAllowed
                    {
                        DocumentAllowed = allowedDocument
                    });
                }
            }

            // Depends on StateUFCode having been set earlier in Create. While it is still 0, this
            // fixed entry is never added.
            if (this.StateUFCode == 29)
            {
                this.InvoiceDownloadAllowedList.Add(new FiscalInvoiceDownloadAllowed
                {
                    DocumentAllowed = "13937073000156"
                });
            }

            // Invoice-supplied entries are copied only for the NFe and NFCe models. Null entries
            // are skipped, and each remaining document is passed through RemoveSpecialCharacters.
            // Entries are not de-duplicated, so a document that appears both in the configuration
            // and on the invoice is listed twice.
            if (this._invoice.InvoiceModel == EnumInvoiceModel.NFe || this._invoice.InvoiceModel == EnumInvoiceModel.NFCe)
            {
                if (this._invoice.InvoiceDownloadAllowedList != null)
                {
                    foreach (FiscalInvoiceDownloadAllowed l in this._invoice.InvoiceDownloadAllowedList)
                    {
                        if (l == null)
                            continue;

                        this.InvoiceDownloadAllowedList.Add(new FiscalInvoiceDownloadAllowed
                        {
                            DocumentAllowed = StringTools.RemoveSpecialCharacters(l.DocumentAllowed)
                        });
                    }
                }
            }
        }

        protected virtual void setDanfe()
        {
            // The raw value is copied even when it is null or empty, because DanfeBarcode reads
            // it. DanfeFormatted is left null in that case.
            this.Danfe = this._invoice.Danfe;
            if (!string.IsNullOrEmpty(this._invoice.Danfe))
                this.DanfeFormatted = TextTools.InsertValueInterval(this._invoice.Danfe, 4, ' ');
        }

        protected virtual void setQRCode()
        {
            // Returns early only for a non-NFC-e with no provider. An NF-e that has a provider
            // still gets its QR code and URLs copied.
            if (this._invoice.InvoiceModel != EnumInvoiceModel.NFCe && this._invoice.provider == null)
                return;

            this.QRCode = this._invoice.QRCode;

            // When the provider or its config is missing, both URLs become empty strings. This
            // happens, for example, for an NFC-e with a null provider.
            this.urlQRCode = this._invoice.provider?.config != null ? this._invoice.provider.config.urlQRCode : string.Empty;
            this.urlQRCodeForm = this._invoice.provider?.config != null ? this._invoice.provider.config.urlQRCodeForm : string.Empty;

            // For the simplified type 2 layout, the URLs are looked up by the company's state and
            // environment. They are overwritten only when TryResolve succeeds; otherwise the
            // provider URLs are kept. The state passed may be null when CompanyFatAddress is
            // missing.
            if (this.IsDanfeSimplifiedType2)
            {
                string resolvedQRCode;
                string resolvedQRCodeForm;
                if (NfceQrCodeUrlResolver.TryResolve(this._invoice.CompanyFatAddress?.StateUF, this._invoice.Environment, out resolvedQRCode, out resolvedQRCodeForm))
                {
                    this.urlQRCode = resolvedQRCode;
                    this.urlQRCodeForm = resolvedQRCodeForm;
                }
            }
        }

        protected virtual void setIBSCBSTotals()
        {
            // With no stored XML, the IBS, CBS and IS totals keep whatever values they already
            // had.
            if (string.IsNullOrEmpty(this._invoice.Xml))
                return;

            try
            {
                XmlDocument doc = new XmlDocument();
                // Clearing the resolver stops LoadXml from fetching external DTDs or entities
                // referenced by the document.
                doc.XmlResolver = null;
                doc.LoadXml(this._invoice.Xml);

                XmlNamespaceManager nsManager = new XmlNamespaceManager(doc.NameTable);
                // Binds the prefix nfe to the namespace that the NF-e XML elements use, so the
                // first XPath in each pair can match them.
                nsManager.AddNamespace("nfe", "http://www.portalfiscal.inf.br/nfe");

                // The namespaced path is tried first. The local-name() path is a fallback that
                // matches the same element chain whatever namespace or prefix the document uses.
                XmlNode nodeVIBS = doc.SelectSingleNode("//nfe:total/nfe:IBSCBSTot/nfe:gIBS/nfe:vIBS", nsManager)
                    ?? doc.SelectSingleNode("//*[local-name()='total']/*[local-name()='IBSCBSTot']/*[local-name()='gIBS']/*[local-name()='vIBS']");

                XmlNode nodeVCBS = doc.SelectSingleNode("//nfe:total/nfe:IBSCBSTot/nfe:gCBS/nfe:vCBS", nsManager)
                    ?? doc.SelectSingleNode("//*[local-name()='total']/*[local-name()='IBSCBSTot']/*[local-name()='gCBS']/*[local-name()='vCBS']");

                XmlNode nodeVIS = doc.SelectSingleNode("//nfe:total/nfe:IBSCBSTot/nfe:vIS", nsManager)
                    ?? doc.SelectSingleNode("//*[local-name()='total']/*[local-name()='IBSCBSTot']/*[local-name()='vIS']");

                double vIBS;
                // Parsing with InvariantCulture makes "123.45" read as 123.45 whatever the
                // server's culture is. Text that fails to parse leaves the property unchanged
                // instead of setting it to zero.
                if (nodeVIBS != null && double.TryParse(nodeVIBS.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out vIBS))
                    this.IcmsTotvIBS = NumericTools.FormatDecimalEN(vIBS);

                double vCBS;
                if (nodeVCBS != null && double.TryParse(nodeVCBS.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out vCBS))
                    this.IcmsTotvCBS = NumericTools.FormatDecimalEN(vCBS);

                double vIS;
                if (nodeVIS != null && double.TryParse(nodeVIS.InnerText, NumberStyles.Any, CultureInfo.InvariantCulture, out vIS))
                    this.IcmsTotvIS = NumericTools.FormatDecimalEN(vIS);
            }
            catch
            {
                // Tolerante a XML malformado — campos ficam vazios.
            }
        }

        protected virtual void setInvoiceKey()
        {
            // A null or empty series becomes an empty string, and a missing invoice number also
            // becomes an empty string. Both are used to build the key below.
            this.InvoiceSerie = !string.IsNullOrEmpty(this._invoice.InvoiceSerie) ? this._invoice.InvoiceSerie : string.Empty;
            this.InvoiceNumber = this._invoice.InvoiceNumber.HasValue ? this._invoice.InvoiceNumber.GetValueOrDefault().ToString() : string.Empty;

            if (this._invoice.InInquireDanfe)
            {
                // In inquiry mode, the key is the first character of OriginID's text followed by
                // OriginKey left-padded with zeros to 7 digits. For example, OriginID 35 and
                // OriginKey 123 give "3" + "0000123" = "30000123". An OriginKey longer than 7
                // digits is not cut, so the key grows past 8 characters.
                this.InvoiceKey = this._invoice.OriginID.ToString().Substring(0, 1) + this._invoice.OriginKey.ToString().PadLeft(7, '0');
            }
            else
            {
                // Otherwise, the key is the CRC32 of the UTF-8 bytes of the series followed by the
                // number, integer-divided by 43. The largest possible uint divided by 43 is
                // 99882960, so the result never has more than 8 digits. PadLeft(8) therefore
                // always yields exactly 8 characters.
                uint crc = CRC32.Compute(System.Text.Encoding.UTF8.GetBytes(InvoiceSerie + InvoiceNumber));
                uint chave = crc / 43;
                this.InvoiceKey = chave.ToString().PadLeft(8, '0');
            }
        }

        protected virtual void setCompany()
        {
            // Without both the company and its billing address, every company field stays null and
            // the logo URL is never built.
            if (this._invoice.Company == null || this._invoice.CompanyFatAddress == null)
                return;

            // The document is validated with IsCnpj. A valid CNPJ is capped at 14 characters and
            // formatted as a CNPJ; anything else is treated as a CPF, capped at 11 characters and
            // formatted as a CPF. An empty cleaned document leaves both fields null.
            if (!string.IsNullOrEmpty(StringTools.CleanDocument(this._invoice.Company.Cnpj)))
            {
                if (ValidationTools.IsCnpj(this._invoice.Company.Cnpj))
                {
                    this.CompanyCnpj = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(this._invoice.Company.Cnpj), 14);
                    this.CompanyCnpjFormatted = StringTools.FormatCnpj(this.CompanyCnpj);
                }
                else
                {
                    this.CompanyCnpj = StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(this._invoice.Company.Cnpj), 11);
                    this.CompanyCnpjFormatted = StringTools.FormatCpf(this.CompanyCnpj);
                }
            }

            // Outside production, the issuer name is replaced by the fixed homologation notice. In
            // production, the official name is cleaned with "+&" passed as the delimiter and
            // capped at 60 characters, or becomes empty when missing.
            this.CompanyName = this.EnvironmentID == (int)EnumInvoiceIdEnvironment.Production
                ? (!string.IsNullOrEmpty(this._invoice.Company.OfficialName) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(this._invoice.Company.OfficialName, delimiter: "+&"), 60) : string.Empty)
                : "NF-E EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";

            // Each text address field follows the same pattern: an empty source gives an empty
            // string, otherwise special characters are removed and the result is capped at 60
            // characters.
            this.CompanyStreetAddress = !string.IsNullOrEmpty(this._invoice.CompanyFatAddress.StreetName) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(this._invoice.CompanyFatAddress.StreetName), 60) : string.Empty;
            this.CompanyNumberAddress = !string.IsNullOrEmpty(this._invoice.CompanyFatAddress.StreetNumber) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(this._invoice.CompanyFatAddress.StreetNumber), 60) : string.Empty;
            this.CompanyComplementAddress = !string.IsNullOrEmpty(this._invoice.CompanyFatAddress.AddressComplement) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(this._invoice.CompanyFatAddress.AddressComplement), 60) : string.Empty;
            this.CompanyQuarter = !string.IsNullOrEmpty(this._invoice.CompanyFatAddress.Quarter) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(this._invoice.CompanyFatAddress.Quarter), 60) : string.Empty;
            // The code is formatted to length 7 first and then stripped of special characters, so
            // this field is never compared against an empty-string default.
            this.CompanyCityIbgeCode = StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(this._invoice.CompanyFatAddress.CityIbgeCode, 7));
            this.CompanyCity = !string.IsNullOrEmpty(this._invoice.CompanyFatAddress.City) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(this._invoice.CompanyFatAddress.City), 60) : string.Empty;
            this.CompanyStateUF = !string.IsNullOrEmpty(this._invoice.CompanyFatAddress.StateUF) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(this._invoice.CompanyFatAddress.StateUF).ToUpper(), 2) : string.Empty;
            // The cleaned zip code is capped at 8 characters with the false flag and then
            // left-padded with zeros. A 7-digit value therefore gains one leading zero.
            this.CompanyZipCode = !string.IsNullOrEmpty(this._invoice.CompanyFatAddress.ZipCode) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(this._invoice.CompanyFatAddress.ZipCode), 8, false).PadLeft(8, '0') : string.Empty;
            // Any code that is not positive, including 0 or unset, is replaced by the fixed
            // default "1058". Positive codes are formatted to 4 characters and stripped of
            // letters.
            this.CompanyCountryBacenCode = this._invoice.CompanyFatAddress.CountryBacenCode > 0 ? StringTools.RemoveSpecialCharacters(NumericTools.FormatLength(this._invoice.CompanyFatAddress.CountryBacenCode, 4), removeAlpha: true) : "1058";
            // The phone is kept only when it is non-empty, is not "0", and has 10 or 11 characters
            // after cleaning. For example, "(11) 3333-4444" cleans to 10 characters and is kept,
            // while a 9-character number becomes empty.
            this.CompanyPhone = !string.IsNullOrEmpty(this._invoice.Company.Phone) &&
                               this._invoice.Company.Phone != "0" &&
                               (StringTools.RemoveSpecialCharacters(this._invoice.Company.Phone).Length == 10 || StringTools.RemoveSpecialCharacters(this._invoice.Company.Phone).Length == 11)
                ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(this._invoice.Company.Phone), 14, fillLeft: false)
                : string.Empty;

            // Contribuinte exclusivo IBS/CBS: sem IE, mostra campo vazio em vez de "ISENTO".
            this.CompanyIE = !string.IsNullOrEmpty(this._invoice.Company.Ie)
                ? ValidationTools.FormatIe(this._invoice.CompanyFatAddress.StateUF, this._invoice.Company.Ie, false)
                : (this._invoice.Company.IbsCbsExclusiveTaxpayer ? string.Empty : "ISENTO");

            // The substitution tax registration is formatted against the company's state, and is
            // empty when absent. It never falls back to "ISENTO" the way CompanyIE does.
            this.CompanyIEST = !string.IsNullOrEmpty(this._invoice.Company.IeST) ? ValidationTools.FormatIe(this._invoice.CompanyFatAddress.StateUF, this._invoice.Company.IeST, false) : string.Empty;
            // The tax regime code is formatted to a single character.
            this.CompanyCrtFormatted = NumericTools.FormatLength(this._invoice.CompanyCrt, 1);

            try
            {
                // The true flag marks this key as required in the call. Any exception from reading
                // it or formatting the URL falls through to the catch, which leaves the logo URL
                // empty.
                var s3_cdn_url = ConfigurationTools.GetString(this.configuration, "S3_CDN_Url", null, true);
                this.urlCompanyLogo = string.Format("{0}/files/{1}/profile/logo.png", s3_cdn_url, this._invoice.InstallID);
            }
            catch
            {
                this.urlCompanyLogo = string.Empty;
            }
        }

        /// <summary>
        /// The first matching rule sets the destination code: 1 for NFC-e, 3 for exterior, 2 when
        /// interstateOperationException holds, then 1 for a same-state delivery to a consumer with
        /// presence code 1. After that, billing and company states are compared case-insensitively.
        /// For example, company "SP" with billing "rj" gives 2, and with billing "sp" gives 1.
        /// </summary>
        private void setDestinationLocalID()
        {
            if (this._invoice.InvoiceModel == EnumInvoiceModel.NFCe)
            {
                this.DestinationLocalID = 1;
            }
            else if (this._invoice.IsExterior)
            {
                this.DestinationLocalID = 3;
            }
            else if (this.interstateOperationException())
            {
                this.DestinationLocalID = 2;
            }
            else if (this._invoice.CompanyFatAddress != null && this._invoice.DeliveryAddress != null && !string.IsNullOrEmpty(this._invoice.DeliveryAddress.State) && this._invoice.CompanyFatAddress.StateUF == this._invoice.DeliveryAddress.State && this._invoice.IsConsumer == 1 && this._invoice.InvoiceConsumerPresenceCode.HasValue && this._invoice.InvoiceConsumerPresenceCode.GetValueOrDefault() == 1)
            {
                // DestinoOperacao 1: Operação Interna
                this.DestinationLocalID = 1;
            }
            else if (this._invoice.BillingAddress != null && this._invoice.CompanyFatAddress != null && !string.IsNullOrEmpty(this._invoice.BillingAddress.State) && !string.IsNullOrEmpty(this._invoice.CompanyFatAddress.StateUF))
            {
                // DestinoOperacao 1: Operação interna ou 2: Operação interestadual
                this.DestinationLocalID = this._invoice.BillingAddress.State.ToLower() == this._invoice.CompanyFatAddress.StateUF.ToLower() ? 1 : 2;
            }
            else
            {
                // Reached when the billing state or company state is missing, so incomplete
                // addresses default to 1.
                this.DestinationLocalID = 1;
            }
        }
    }
}
