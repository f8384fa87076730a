/*
 * Mutable invoice data model built on BaseFiscal; nearly every member is a plain auto-property.
 * Only two members compute anything. DeliveryCnpjCpf normalises a raw backing field when it is
 * read. IsDanfeSimplifiedType2 combines the inherited InvoiceModel with PrintOrientationID and
 * TemplateType. The CalculateTax extension in TaxCalculation reads the header, the parties, Items
 * and the matrix lists, and writes its results back into each item's tax list.
 */
using RalsaZo.InvoiceIssuer.Utility.Tools;
using System;
using System.Collections.Generic;
using RalsaZo.InvoiceIssuer.Models.Fiscal.Base;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.Models.Fiscal;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    /// <summary>
    /// Invoice aggregate holding header, totals, parties, items, payments, event results and
    /// export, transport and agro data.
    /// </summary>
    public class Invoice : BaseFiscal
    {
        public string UniqueID { get; set; }

        public int? IsSyncEmission { get; set; }

        public int InvoiceID { get; set; }

        public long? InvoiceNumber { get; set; }

        public string InvoiceSerie { get; set; }

        public int OriginID { get; set; }

        public string OriginName { get; set; }

        public DateTime? IssueDate { get; set; }

        public DateTime? InputOutputDate { get; set; }

        public DateTime? CancelDate { get; set; }

        public DateTime? CorrectionDate { get; set; }

        public string Correction { get; set; }

        public int PrintOrientationID { get; set; }

        /// <summary>
        /// CalculateTax branches on this value. It filters the consumption matrix only for 3. It
        /// uses the own-rate formula for the rate gap and adds tribute 8 only for 1 or 4. It also
        /// passes the value to RegimeGate for tributes 7 and 9.
        /// </summary>
        public int CompanyCrt { get; set; }

        public int TaxRegimeID { get; set; }

        public int NfseSpecialTaxRegime { get; set; }

        public int NfseIncentiveTax { get; set; }
        /// <summary>
        /// Monetary totals are double, whereas Aliquote rates are decimal; converting between them
        /// can add rounding.
        /// </summary>
        public double Total { get; set; }

        /// <summary>
        /// CalculateTax fills per-item tax lines and does not recompute these invoice-level totals,
        /// so they keep whatever value was assigned.
        /// </summary>
        public double ProductTotal { get; set; }

        public double ServiceTotal { get; set; }

        public double Discount { get; set; }

        public double Shipping { get; set; }

        public double GeneralTaxes { get; set; }

        public double Insurance { get; set; }

        public double Deduction { get; set; }

        public double FederalTax { get; set; }

        public double ImportTax { get; set; }

        public double StateTax { get; set; }

        public double MunicipalTax { get; set; }

        public double TotalTax { get; set; }

        public string RemoveCnpjCpf { get; set; }

        /// <summary>
        /// Trimmed, then padded to 11 when up to 11 characters or to 14 when up to 14; longer
        /// values or null or blank give an empty string. Example: " 1234567890 " becomes
        /// "01234567890".
        /// </summary>
        public string DeliveryCnpjCpf
        {
            get
            {
                var cnpjCpf = deliveryCnpjCpf?.Trim();

                if (string.IsNullOrEmpty(cnpjCpf))
                    return string.Empty;

                // A 12-character value is padded to 14. For example, "123456789012" becomes
                // "00123456789012". A 15-character value gives an empty string.
                return cnpjCpf.Length <= 11 ? cnpjCpf.PadLeft(11, '0') : cnpjCpf.Length <= 14 ? cnpjCpf.PadLeft(14, '0') : string.Empty;
            }
            // The setter stores the value without checks, so reading the property back can differ
            // from what was assigned.
            set { deliveryCnpjCpf = value; }
        }

        /// <summary>
        /// These four flags are independent booleans, and nothing in this class stops more than one
        /// of them being true.
        /// </summary>
        public bool Issued { get; set; }

        public bool Canceled { get; set; }

        public bool Processing { get; set; }

        public bool Denied { get; set; }

        public int? SendStatusID { get; set; }

        public int OriginKey { get; set; }

        public int PersonInvoiceID { get; set; }

        public bool? IsPersonNotInformed { get; set; }

        public int BillingAddressID { get; set; }

        public int PickupAddressID { get; set; }

        public int DeliveryAddressID { get; set; }

        public int ConsignorAddressID { get; set; }

        public int OperationTypeID { get; set; }

        public int OperationTypeCode { get; set; }

        public int TransactionNatureID { get; set; }

        public int? TakenInvoiceID { get; set; }

        /// <summary>
        /// For CTe, CalculateTax matches rules on this ID and the billing state, not on item CFOPs.
        /// </summary>
        public int DefaultCfopID { get; set; }

        public string DefaultCfopCode { get; set; }

        /// <summary>
        /// Raw value kept as assigned; only the getter normalises it.
        /// </summary>
        private string deliveryCnpjCpf;
        /// <summary>
        /// CalculateTax treats 1 and 3 differently in the rate-gap paths for consumers in another
        /// state; other values skip those paths.
        /// </summary>
        public int? IcmsContributorTypeID { get; set; }
        /// <summary>
        /// Compared with 1 in CalculateTax to mark a consumer sale; any other value skips the
        /// consumer-only state rules.
        /// </summary>
        public int IsConsumer { get; set; }
        public int? InvoiceConsumerPresenceCode { get; set; }
        public int? IntermediaryCode { get; set; }
        public string IntermediaryCNPJ { get; set; }
        public string IntermediaryIdentification { get; set; }
        /// <summary>
        /// When the two characters at offset 20 parse to 55, CalculateTax takes the characters at
        /// offset 2 plus 2000 as the reference year. The key therefore needs at least 22 characters
        /// with digits in those places, or the parse throws.
        /// </summary>
        public string ReturnAccessKey { get; set; }
        /// <summary>
        /// CalculateTax overwrites this with "2" whenever IsComplementary is true.
        /// </summary>
        public string TargetIssueCode { get; set; }
        public string IbptSource { get; set; }
        /// <summary>
        /// For NFSe, CalculateTax looks up the first matrix rule whose TaxCalcID equals this value
        /// and throws FiscalValidationException when none exists.
        /// </summary>
        public int CompanyActivityCodeID { get; set; }
        public string CompanyActivityCode { get; set; }
        public int EmissionCode { get; set; }
        public string PaymentCode { get; set; }
        /// <summary>
        /// CalculateTax reads TaxExceptionTypeID from this through a null-conditional, so a null
        /// party only makes exception-type rules fail to match.
        /// </summary>
        public PersonInvoice PersonInvoice { get; set; }
        /// <summary>
        /// CalculateTax reads State and StateIbgeCode from this object, and most of its paths do so
        /// without a null check.
        /// </summary>
        public PersonInvoiceAddress BillingAddress { get; set; }
        public PersonInvoiceAddress PickupAddress { get; set; }
        /// <summary>
        /// Its State is matched only for an NFe consumer sale by a company whose address StateUF is
        /// "SP".
        /// </summary>
        public PersonInvoiceAddress DeliveryAddress { get; set; }
        public PersonInvoice ConsignorInvoice { get; set; }
        public PersonInvoiceAddress ConsignorAddress { get; set; }
        public InvoiceCarrier InvoiceCarrier { get; set; }
        public CompanyConfiguration Company { get; set; }
        /// <summary>
        /// Its StateUF is compared with the billing state to decide same-state FCP and the
        /// interstate paths in CalculateTax.
        /// </summary>
        public CompanyAddress CompanyFatAddress { get; set; }
        public TransactionNature TransactionNature { get; set; }
        /// <summary>
        /// CalculateTax iterates this list and replaces each item's InvoiceItemTaxList, so any tax
        /// lines set before the call are discarded.
        /// </summary>
        public List<InvoiceItem> Items { get; set; }
        public List<InvoicePayment> Payments { get; set; }
        public List<PaymentTransactionLink> PaymentTransactionLinks { get; set; }
        public List<InvoiceDuplicate> Duplicates { get; set; }
        public List<InvoiceControl> InvoiceControl { get; set; }

        public string QRCodeTokenID { get; set; }
        public string QRCodeTokenCsc { get; set; }
        public string Danfe { get; set; }
        public string QRCode { get; set; }
        public string Xml { get; set; }
        public string XmlUrl { get; set; }
        public string ReferenceXmlUrl { get; set; }
        public string CancelXml { get; set; }
        public string CancelXmlUrl { get; set; }
        public string Protocol { get; set; }
        public string ProtocolXml { get; set; }
        public string ProtocolXmlUrl { get; set; }
        public string CancelProtocol { get; set; }

        public string CancelProtocolXml { get; set; }
        public string CancelProtocolXmlUrl { get; set; }
        public string CorrectionProtocol { get; set; }

        public string CorrectionProtocolXml { get; set; }
        public string CorrectionProtocolXmlUrl { get; set; }
        public string CorrectionXml { get; set; }
        public string CorrectionXmlUrl { get; set; }
        public int? CorrectionSequence { get; set; }
        public string AdditionalInformation { get; set; }
        public string AdditionalInformationTax { get; set; }
        public DateTime? ContingencyDate { get; set; }
        public string ContingencyReason { get; set; }
        public string CancelReason { get; set; }
        public int PaymentType { get; set; }
        public int InstallID { get; set; }
        public string BillNumber { get; set; }
        public double BillValue { get; set; }
        public double BillOriginalValue { get; set; }
        public double BillDiscount { get; set; }
        /// <summary>
        /// Not nullable, unlike InvoiceNumber, so an unset value reads as 0.
        /// </summary>
        public long NextInvoiceNumber { get; set; }
        public long? COO { get; set; }

        public string OfflineID { get; set; }

        public long? ServiceInvoiceNumber { get; set; }

        public bool UseInputOutputHour { get; set; }
        /// <summary>
        /// Not serialisable as JSON across all platforms; populate it in process.
        /// </summary>
        public TimeZoneInfo ConfiguredTimeZone { get; set; }
        /// <summary>
        /// Source rules for CalculateTax. The ICMS path for CSTs 60 and 500 can set NfTaxIcmsModeID
        /// to 4 on an entry here, and every later item that picks the same rule sees that change.
        /// </summary>
        public List<TaxMatrix> taxMatrix { get; set; }
        /// <summary>
        /// Read only when CompanyCrt is 3, InApplyIBSCBS is true and the item has no classification
        /// of its own.
        /// </summary>
        public List<TaxMatrixConsumption> TaxMatrixConsumptionList { get; set; }
        public List<FiscalInvoiceDownloadAllowed> InvoiceDownloadAllowedList { get; set; }

        public bool IsComplementary { get; set; }

        /// <summary>
        /// Propriedade utilizada para saber se a fatura é um ajuste
        /// </summary>
        public bool IsAdjust { get; set; }

        public bool IsOwnIssuer { get; set; }
        /// <summary>
        /// When matching consumption rules, null is read as false, so those rules must have
        /// IsHomologation false.
        /// </summary>
        public bool? InHomologation { get; set; }
        public double IPTUCredit { get; set; }
        public string ServiceDescription { get; set; }
        /// <summary>
        /// Read by IsDanfeSimplifiedType2 together with PrintOrientationID.
        /// </summary>
        public TemplateTypeEnum TemplateType { get; set; }
        /// <summary>
        /// Identifica se o danfe simplificado da NFe que será emitida é o modelo Tipo 2, para isso ele considera o modelo NFe e PrintOrientationID igual a 171 ou o TemplateType Tipo2
        /// </summary>
        /// <returns>True per Type 2</returns>
        public bool IsDanfeSimplifiedType2()
        {
            // Always false for non-NFe models, whatever the orientation or template.
            return InvoiceModel == EnumInvoiceModel.NFe && (PrintOrientationID == (int)EnumPrintOrientation.DANFESimplificadoTipo2 || TemplateType == TemplateTypeEnum.Tipo2);
        }

        /// <summary>
        /// When false, CalculateTax looks up no import rule, and no item gets an import line or the
        /// grossed-up tribute 1 base.
        /// </summary>
        public bool IsExterior { get; set; }
        public string ExportLeavingUF { get; set; }
        public string ExportLeavingLocal { get; set; }
        public string ExportShippingPlace { get; set; }

        public int? RefInvoiceTypeID { get; set; }

        public bool InInquireDanfe { get; set; }
        public List<RefInvoiceInformation> RefInvoiceInformationList { get; set; }

        /// <summary>
        /// The CTe flags are nullable; null means not informed, not false.
        /// </summary>
        public bool? IsGlobalizedCTe { get; set; }
        public bool? IsMultipleRecipients { get; set; }
        public bool? IsMultipleSenders { get; set; }
        public bool? IsSubstitutionCTe { get; set; }
        public string SubstitutionAccessKey { get; set; }
        public bool? IsComplementaryCTe { get; set; }
        public string ComplementaryCTeAccessKey { get; set; }
        public bool? IsSubcontractCTe { get; set; }
        public string StartCityIbgeCode { get; set; }
        public string StartCity { get; set; }
        public string StartStateUF { get; set; }
        public string EndCityIbgeCode { get; set; }
        public string EndCity { get; set; }
        public string EndStateUF { get; set; }

        public bool? IsImported { get; set; }
        public bool? IsNewInvoicePage { get; set; }
        public string InvoiceActionLogJson { get; set; }
        /// <summary>
        /// Only the value true adds a tribute 10 line to every item; false and null add none.
        /// </summary>
        public bool? InApplyIBSCBS { get; set; }
        public string AgroPesticidePrescriptionNumber { get; set; }
        public string AgroTechnicalRepresentativeDocument { get; set; }
        public string AgroIssueUF { get; set; }
        public string AgroGuideSerie { get; set; }
        public string AgroGuideNumber { get; set; }
        public int? AgroGuideTypeID { get; set; }
        public string PurchaseCommitmentInfo { get; set; }
        public string PurchaseOrderInfo { get; set; }
        public string PurchaseContractInfo { get; set; }
    }
}
