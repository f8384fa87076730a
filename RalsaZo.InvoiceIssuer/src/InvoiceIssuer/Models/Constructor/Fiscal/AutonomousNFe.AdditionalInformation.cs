/*
 * Fills the NF-e fields for additional information, protocol, devolution, export, technical
 * representative, agricultural guide and purchase references, all read from _invoice into
 * properties of this partial class. setAdditionalInformation is the largest step: it builds fiscal
 * notes from item ICMS entries (FCP totals, credit amounts grouped by rate, Simples Nacional
 * wording, interstate DIFAL, exempted and deferred ICMS), joins them with the free text and caps
 * the length. It reads IsDevolution, so setDevolution has to run before it for the IPI return note
 * to reflect the items. setTechnicalRepresentative reads contact data from configuration and adds
 * a CSRT id and a SHA-1 hash that ties the configured CSRT to the invoice's Danfe.
 */
using RalsaZo.InvoiceIssuer.Models.Constructor.Base;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.Rendering;

namespace RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal
{
    public partial class AutonomousNFe : BaseAutonomous
    {

        protected virtual void setAdditionalInformation()
        {
            // With no items the method returns before any property is assigned, so
            // AdditionalInformation and both formatted texts keep their previous values.
            if (_invoice.Items == null) return;

            // Null or empty free text becomes an empty string; otherwise it is passed through
            // RemoveSpecialCharacters with the listed character set.
            String additionalInformationText = !string.IsNullOrEmpty(_invoice.AdditionalInformation) ? StringTools.RemoveSpecialCharacters(_invoice.AdditionalInformation, false, true, true, true, "$,.:;\\/\"´'!@#$%&*()\\-+_=?^º¹²³") : string.Empty;
            // Only when OriginID is 1 and the company has InvoiceSalesOrder set is the origin key
            // added in front, as in "Pedido: 123; text".
            if (_invoice.OriginID == 1 && _invoice.Company.InvoiceSalesOrder)
                additionalInformationText = $"Pedido: {_invoice.OriginKey}; {additionalInformationText}";
            // AdditionalInformation keeps only the user text and order prefix; the tax notes are
            // added later, into AdditionalInformationFormatted only.
            AdditionalInformation = additionalInformationText;
            String additionalInformationOptant = string.Empty;
            String additionalInformationIcmsCredit = string.Empty;
            String additionalInformationIpiDevol = string.Empty;
            // The Simples Nacional declaration is used for every CRT value other than 3, and it
            // only reaches the output through the CRT branch further down.
            String additionalInformationOptantSN = _invoice.CompanyCrt != 3 ? "DOCUMENTO EMITIDO POR ME OU EPP OPTANTE PELO SIMPLES NACIONAL. " : string.Empty;
            String additionalInformationTotalFCP = string.Empty;
            String additionalInformationTotalICMSDeson = string.Empty;
            String additionalInformationTotalICMSDeferral = string.Empty;

            // One entry per item, which is null when the item has no ICMS tax. The CST filter
            // below skips those null entries.
            IEnumerable<InvoiceItemTax> invoiceItemTax = _invoice.Items.Select(x => x.InvoiceItemTaxList.FirstOrDefault(c => c.TaxTributeID == (int)EnumTaxTribute.ICMS));
            Double icmsCredit = 0;
            Double icmsAliquotaDif = 0;
            List<InvoiceItemTax> icmsCreditST = new List<InvoiceItemTax>();
            // Each item's ICMS entries with a positive credit rate are sorted by rate within that
            // item and then appended, so grouping happens per item block.
            _invoice.Items.ForEach(x => icmsCreditST.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.ICMS && y.AliqCred > 0).OrderBy(o => o.AliqCred)));
            List<InvoiceItemTax> icmsFcp = new List<InvoiceItemTax>(); //insercao do FCP

            _invoice.Items.ForEach(x => icmsFcp.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == (int)EnumTaxTribute.ICMS && (y.Fcp > 0 || y.FcpST > 0))));
            // Null FCP or FCP ST values count as zero, so an entry that has only one of the two
            // adds nothing to the other total.
            Double icmsTotFCPST = icmsFcp.Sum(tax => tax.FcpST == null ? 0 : (double)tax.FcpST);
            Double icmsTotFCP = icmsFcp.Sum(tax => tax.Fcp == null ? 0 : (double)tax.Fcp);
            if (icmsTotFCP > 0) //inserir descrição do FCP
                additionalInformationTotalFCP += " Total do FCP = " + NumericTools.FormatDecimalEN(icmsTotFCP, 15, 2);
            // With both totals the separator is " / " and the ST part ends the text with ";"; with
            // FCP alone the text ends with ";"; with ST alone only the ST part appears.
            if (icmsTotFCPST > 0 && icmsTotFCP > 0)
                additionalInformationTotalFCP += " / ";
            else if (icmsTotFCP > 0)
                additionalInformationTotalFCP += ";";
            if (icmsTotFCPST > 0)
                additionalInformationTotalFCP += " Total do FCP ST = " + NumericTools.FormatDecimalEN(icmsTotFCPST, 15, 2) + ";";

            if (icmsCreditST.Count > 0)
            {
                for (int i = 0; i < icmsCreditST.Count; i++)
                {
                    // Consecutive entries with the same rate are summed, and a new rate flushes
                    // the previous run. For example, rates 4, 4, 12 with credits 10, 5, 3 give "R$
                    // 15,00 … 4,00%" here and the final run of 3 at 12% after the loop (decimal
                    // marks follow the current culture).
                    if (icmsAliquotaDif > 0 && icmsCreditST[i].AliqCred != icmsAliquotaDif)
                    {
                        if (!string.IsNullOrEmpty(additionalInformationIcmsCredit))
                            additionalInformationIcmsCredit += ", ";
                        additionalInformationIcmsCredit += $"NO VALOR DE R$ {icmsCredit.ToString("#,##0.00")} CORRESPONDENTE À ALÍQUOTA DE {icmsAliquotaDif.ToString("#,##0.00")}%";
                        icmsAliquotaDif = 0;
                        icmsCredit = 0;
                    }
                    icmsCredit += (double)icmsCreditST[i].IcmsCred.Value;
                    icmsAliquotaDif = (double)icmsCreditST[i].AliqCred.Value;
                }

                // After the loop, icmsCredit and icmsAliquotaDif hold only the last run, which is
                // written with a leading " E" and a closing period.
                additionalInformationIcmsCredit += $" E NO VALOR DE R$ {icmsCredit.ToString("#,##0.00")} CORRESPONDENTE À ALÍQUOTA DE {icmsAliquotaDif.ToString("#,##0.00")}%.";
            }

            if (_invoice.CompanyCrt == (int)EnumCompanyOptantSN.SimplesNacional || _invoice.CompanyCrt == (int)EnumCompanyOptantSN.MEI)
            {
                // This test sees only the last rate group's credit, because earlier groups were
                // reset to zero when they were flushed.
                if (icmsCredit > 0)
                {
                    additionalInformationOptant = additionalInformationOptantSN + $"PERMITE O APROVEITAMENTO DO CRÉDITO DE ICMS " + additionalInformationIcmsCredit + $" NOS TERMOS DO ART. 23 DA LC 123/2006.";
                }
                else
                {
                    additionalInformationOptant = additionalInformationOptantSN + "NAO GERA DIREITO A CREDITO FISCAL DE ICMS, ISS E IPI.";
                }
            }

            // icmsTotvIPI is computed elsewhere; the note appears only when setDevolution marked
            // the invoice as a return and that total is positive.
            if (IsDevolution && icmsTotvIPI > 0)
                additionalInformationIpiDevol = $"Valores totais do IPI devolvido R$ {NumericTools.FormatMoney(icmsTotvIPI)}";

            if (_invoice.InvoiceModel == EnumInvoiceModel.NFe)
            {
                // Applies to contributor type 3, or to type 1 when at least one item's ICMS entry
                // has CST 60 or 500; items without ICMS are skipped by the null check.
                if ((_invoice.IcmsContributorTypeID.HasValue && _invoice.IcmsContributorTypeID.Value == 3) ||
                    (_invoice.IcmsContributorTypeID.HasValue && _invoice.IcmsContributorTypeID.Value == 1 && invoiceItemTax.Where(x => x != null && (x.Cst == 60 || x.Cst == 500)).ToList().Count() > 0))
                {
                    // The states are compared case-insensitively through ToLower, and the note
                    // requires a final consumer (IsConsumer 1) outside the exterior case.
                    if (_invoice.CompanyFatAddress.StateUF.ToLower() != _invoice.BillingAddress.State.ToLower() &&
                                    _invoice.IsConsumer == 1 && !_invoice.IsExterior)
                    {
                        additionalInformationOptant = $"{additionalInformationOptant} Valores totais do ICMS Interestadual: DIFAL da UF destino R${additionalInformationDIFALDest} + FCP R${TotalFCP}; DIFAL da UF Origem R${additionalInformationDIFALRemet}";
                    }
                }
            }

            // The exempted total is a preformatted string, so only an exact "0.00" is treated as
            // zero; other zero spellings would still print.
            if (!string.IsNullOrEmpty(IcmsTotvICMSDeson) && IcmsTotvICMSDeson != "0.00")
                additionalInformationTotalICMSDeson = $"Total de ICMS Desonerado: R$ {IcmsTotvICMSDeson}. ";

            // The deferral note appears only for Paraná invoices, using the deferred value, rate
            // and operation value prepared elsewhere.
            if (!string.IsNullOrEmpty(IcmsTotvICMSDeferral) && IcmsTotvICMSDeferral != "0.00" && _invoice.StateCode == EnumState.PR)
                additionalInformationTotalICMSDeferral = $"Operação com diferimento parcial do imposto no valor de R${IcmsTotvICMSDeferral} ({IcmsTotpICMSDeferral}% de R${IcmsTotvICMSOpDeferral}) os termos do inciso I do artigo 28 Anexo VIII do RICMS/PR.";

            String additionalInformationPurchase = String.Empty;

            // Parts are joined with single spaces even when empty, and only outer spaces are
            // removed by the Trim further down.
            additionalInformationText = additionalInformationText + " " + additionalInformationOptant + " " + additionalInformationIpiDevol + " " + additionalInformationTotalFCP + " " + additionalInformationTotalICMSDeson + " " + additionalInformationTotalICMSDeferral;
            String additionalMatoGrossoMsg = string.Empty;
            if (_invoice.StateCode == EnumState.MT)
            {
                // isPixPayment is true when any payment has IntegrationType 1; null Payments gives
                // false.
                var isPixPayment = _invoice.Payments != null && _invoice.Payments.Any(p => p.IntegrationType == 1);
                additionalMatoGrossoMsg = isPixPayment
                    ? " Nos termos da Portaria SEFAZ-MT no 262/2023, considera-se atendida a obrigacao quando a emissao do documento fiscal ocorre de forma automatica e integrada ao meio de pagamento, com preenchimento automatizado das informacoes obrigatorias, sem intervencao manual."
                    : string.Empty;

                // Only the joined text is capped at 4500 characters, and the Mato Grosso message
                // is appended after the cap, so the result can be longer. In this branch the whole
                // text also goes through RemoveSpecialCharacters with "%.$,;:".
                AdditionalInformationFormatted = StringTools.RemoveSpecialCharacters(
                    StringTools.RemovePageBreak(
                        StringTools.FormatMaxLength(additionalInformationText, 4500, true) +
                        additionalInformationPurchase +
                        additionalMatoGrossoMsg, " ").Trim(), false, true, false, false, "%.$,;:");
            }
            else
            {
                AdditionalInformationFormatted = StringTools.RemovePageBreak(StringTools.FormatMaxLength(additionalInformationText, 4500, true) + additionalInformationPurchase, " ").Trim();
            }
            IsOwnIssuer = _invoice.IsOwnIssuer;
            // Tax-authority text is cleaned the same way as the Mato Grosso branch; null or empty
            // gives an empty string.
            AdditionalInformationTaxFormatted = !string.IsNullOrEmpty(_invoice.AdditionalInformationTax) ? StringTools.RemoveSpecialCharacters(StringTools.RemovePageBreak(_invoice.AdditionalInformationTax, " ").Trim(), false, true, false, false, "%.$,;:") : string.Empty;
        }

        protected virtual void setProtocol()
        {
            // A null protocol becomes the "[SEMVALIDADE]" marker, but an empty string is kept as
            // is.
            Protocol = _invoice.Protocol != null ? _invoice.Protocol : "[SEMVALIDADE]";

            // A contingency flag is cleared once HasProtocol accepts the raw protocol, and it is
            // never set here.
            if (IsContingency && HasProtocol(_invoice.Protocol))
                IsContingency = false;

            // The date is the issue date, not a protocol timestamp, and is filled only when both
            // protocol and protocol XML URL are present; a null IssueDate prints the default
            // DateTime.
            ProtocolDate = !string.IsNullOrEmpty(_invoice.Protocol) && !string.IsNullOrEmpty(_invoice.ProtocolXmlUrl) ? _invoice.IssueDate.GetValueOrDefault().ToString("dd/MM/yyyy HH:mm:ss") : string.Empty;
        }

        protected virtual void setDevolution()
        {
            // The invoice counts as a return when any item carries an IPIDev value; null or empty
            // item lists give false.
            if (_invoice != null && _invoice.Items != null && _invoice.Items.Count > 0 && _invoice.Items.Any(x => x.IPIDev != null))
                IsDevolution = true;
            else
                IsDevolution = false;
        }

        protected virtual void setExport()
        {
            // Null export values become empty strings so later text building never meets null.
            ExportLeavingUF = _invoice.ExportLeavingUF != null ? _invoice.ExportLeavingUF : string.Empty;
            ExportLeavingLocal = _invoice.ExportLeavingLocal != null ? _invoice.ExportLeavingLocal : string.Empty;
            ExportShippingPlace = _invoice.ExportShippingPlace != null ? _invoice.ExportShippingPlace : string.Empty;
        }

        protected virtual void setTechnicalRepresentative()
        {
            try
            {
                // If any of the four reads throws, the catch overwrites all four with fixed
                // fallback contact values, including ones already read.
                TechnicalRepresentativeDocument = ConfigurationTools.GetString(configuration, "TECHNICAL_REPRESENTATIVE_DOCUMENT", null, true);
                TechnicalRepresentativeName = ConfigurationTools.GetString(configuration, "TECHNICAL_REPRESENTATIVE_NAME", null, true);
                TechnicalRepresentativeEmail = ConfigurationTools.GetString(configuration, "TECHNICAL_REPRESENTATIVE_EMAIL", null, true);
                TechnicalRepresentativePhone = ConfigurationTools.GetString(configuration, "TECHNICAL_REPRESENTATIVE_PHONE", null, true);
            }
            catch
            {
                TechnicalRepresentativeDocument = "00000000000000";
                TechnicalRepresentativeName = "Suporte";
                TechnicalRepresentativeEmail = "atendimento@support.example";
                TechnicalRepresentativePhone = "550000000000";
            }
            // The CSRT id and hash are computed after the contact data and outside the try, and
            // each method handles its own exceptions.
            TechnicalCSRTID = CSRTIDGet();
            TechnicalCSRT = CSRTGet();
        }

        private void setAgro()
        {
            // The invoice is agricultural when there is a prescription number or a guide type
            // above zero; both absent gives false.
            IsAgro = string.IsNullOrEmpty(_invoice.AgroPesticidePrescriptionNumber) && (_invoice.AgroGuideTypeID == null || _invoice.AgroGuideTypeID <= 0) ? false : true;
            AgroPesticidePrescriptionNumber = !string.IsNullOrEmpty(_invoice.AgroPesticidePrescriptionNumber) ? _invoice.AgroPesticidePrescriptionNumber : string.Empty;
            AgroTechnicalRepresentativeDocument = !string.IsNullOrEmpty(_invoice.AgroTechnicalRepresentativeDocument) ? _invoice.AgroTechnicalRepresentativeDocument : string.Empty;
            // A missing or non-positive guide type becomes an empty string, otherwise its number
            // as text.
            AgroGuideTypeID = _invoice.AgroGuideTypeID == null || _invoice.AgroGuideTypeID <= 0 ? string.Empty : _invoice.AgroGuideTypeID.ToString();
            AgroIssueUF = !string.IsNullOrEmpty(_invoice.AgroIssueUF) ? _invoice.AgroIssueUF : string.Empty;
            AgroGuideSerie = !string.IsNullOrEmpty(_invoice.AgroGuideSerie) ? _invoice.AgroGuideSerie : string.Empty;
            AgroGuideNumber = !string.IsNullOrEmpty(_invoice.AgroGuideNumber) ? _invoice.AgroGuideNumber : string.Empty;
        }

        protected void setPurchase()
        {
            // Each reference is cleaned and then cut to its limit: 22 characters for commitment,
            // 60 for order and contract.
            PurchaseCommitmentNumber = !string.IsNullOrEmpty(_invoice.PurchaseCommitmentInfo) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.PurchaseCommitmentInfo, false, true, false, false, ""), 22, true) : string.Empty;
            PurchaseOrderNumber = !string.IsNullOrEmpty(_invoice.PurchaseOrderInfo) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.PurchaseOrderInfo, false, true, false, false, ""), 60, true) : string.Empty;
            PurchaseContractNumber = !string.IsNullOrEmpty(_invoice.PurchaseContractInfo) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(_invoice.PurchaseContractInfo, false, true, false, false, ""), 60, true) : string.Empty;
            // The simplified type 2 DANFE always hides the purchase block, so
            // IsDanfeSimplifiedType2 must be set before this runs.
            IsPurchase = IsDanfeSimplifiedType2 ? false : !string.IsNullOrEmpty(PurchaseCommitmentNumber) || !string.IsNullOrEmpty(PurchaseOrderNumber) || !string.IsNullOrEmpty(PurchaseContractNumber);
        }

        private String CSRTGet()
        {
            try
            {
                // The CSRT is looked up under the billing company's state, as "<UF>:CSRT", with an
                // empty default.
                var CSRT = ConfigurationTools.GetString(configuration, _invoice.CompanyFatAddress.StateUF + ":CSRT", string.Empty, false);
                if (!string.IsNullOrEmpty(CSRT))
                {
                    // The hash input is the CSRT followed directly by the Danfe value; an empty
                    // CSRT is returned unhashed as an empty string.
                    var stringBase = CSRT + _invoice.Danfe;
                    return ComputeSha1Base64(stringBase);
                }
                return CSRT;
            }
            catch
            {
                // On any exception, a fixed prefix joined with the Danfe is hashed instead, so the
                // result is still a hash string.
                var stringBase = "CSRT_PLACEHOLDER" + _invoice.Danfe;
                return ComputeSha1Base64(stringBase);
            }
        }

        private string ComputeSha1Base64(string input)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                // The input is encoded as UTF-8, and the 20-byte SHA-1 digest always becomes a
                // 28-character Base64 string.
                byte[] hashBytes = sha1.ComputeHash(Encoding.UTF8.GetBytes(input));
                return Convert.ToBase64String(hashBytes);
            }
        }

        private String CSRTIDGet()
        {
            try
            {
                // The id is read as "<UF>:CSRTID" with an empty default, so a missing key gives an
                // empty id rather than "01".
                return ConfigurationTools.GetString(configuration, _invoice.CompanyFatAddress.StateUF + ":CSRTID", string.Empty, false);
            }
            catch
            {
                // "01" is returned only when the lookup throws, for example when the company
                // address is null.
                return "01";
            }
        }
    }
}
