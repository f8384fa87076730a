/*
 * Turns each line of the invoice's item list into an anonymous record of preformatted strings and
 * nested lists, then stores all records in ItemsFormatted along with two totals: how many items
 * were included and the sum of their Amount. Each item's values are read from the item, its
 * catalog Item, its ItemUnit and its InvoiceItemTaxList, and passed through StringTools and
 * NumericTools helpers before going into the record. Batch, weapon, import and fuel-origin data
 * are copied into lists held by the record. An item with no name anywhere stops the whole run with
 * a FiscalValidationException. When IsDevolution is set, the method also adds each record's
 * vIPIDevol into icmsTotvIPI. The method can change the input item's TaxCfopCode.
 */
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.InvoiceIssuer.Models.Constructor.Base;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal
{
    public partial class AutonomousNFe : BaseAutonomous
    {
        /// <summary>
        /// Reads _invoice, EnvironmentID, IsDanfeSimplifiedType2 and IsDevolution. Writes
        /// ItemsFormatted, TotalItemUnitQuantity, TotalItemQuantity and icmsTotvIPI.
        /// </summary>
        protected virtual void setItem()
        {
            List<object> ListItems = new List<object>();
            // When Items is null or empty, nothing is assigned, so ItemsFormatted, both totals and
            // icmsTotvIPI keep the values they had before the call.
            if (this._invoice.Items != null && this._invoice.Items.Count != 0)
            {
                int nItemUnitQuantity = 0;
                double nItemQuantity = 0d;
                // Reset here because the loop only adds to it, and only for devolutions.
                this.icmsTotvIPI = 0;
                foreach (InvoiceItem item in this._invoice.Items)
                {
                    // An item is skipped only when the invoice is NFCe and the item Value is below
                    // 0.01. Example: Value 0.005 is dropped on NFCe but kept on any other model.
                    // Skipped items add nothing to the counters or to ListItems.
                    if (!(item.Value < 0.01) || this._invoice.InvoiceModel != EnumInvoiceModel.NFCe)
                    {
                        nItemUnitQuantity++;
                        nItemQuantity += item.Amount;
                        // Both names are checked so that, further down, an empty item.Name implies
                        // a non-null catalog Item with a name.
                        if (string.IsNullOrEmpty(item.Name) && string.IsNullOrEmpty((item.Item?.Name)))
                        {
                            throw new FiscalValidationException(string.Format("Nome do item {0} não está preenchido corretamente.", item.ItemID));
                        }

                        // o que vai na impressão da DANFE
                        string prodStringDanfe = string.Empty;

                        // The line name wins and has "][" replaced by a space. The catalog name is
                        // used unchanged only when the line name is empty.
                        string itemDescription = string.IsNullOrEmpty(item.Name) ? item.Item.Name : item.Name.Replace("][", " ");
                       
                        // Trim runs after the character cleanup, so any leading or trailing spaces
                        // left by the cleanup are removed too.
                        itemDescription = StringTools.RemoveSpecialCharacters(itemDescription, false, true, true, true, "$,.:;\\-\\/\"'!@#$%&*()+_=?^").Trim();

                        // When the invoice is NFCe or IsDanfeSimplifiedType2 is set, and
                        // EnvironmentID is 2, the product text becomes a fixed Portuguese notice
                        // that the invoice was issued in homologation with no fiscal value. The
                        // description is then ignored for vProd.
                        if ((this._invoice.InvoiceModel == EnumInvoiceModel.NFCe || this.IsDanfeSimplifiedType2) && this.EnvironmentID == 2)
                        {
                            prodStringDanfe = "NOTA FISCAL EMITIDA EM AMBIENTE DE HOMOLOGACAO - SEM VALOR FISCAL";
                        }
                        else
                        {
                            // Only the first 120 characters of the description go into the product
                            // text. Anything past that is handled at the infAdProd step below.
                            prodStringDanfe = !string.IsNullOrEmpty(itemDescription) ? StringTools.FormatMaxLength(itemDescription, 120, false).Trim() : string.Empty;
                        }

                        // Collects every ICMS entry that carries a positive Fcp or FcpST. The sums
                        // below add across all of them, with null fields counted as 0.
                        List<InvoiceItemTax> ListItemFCP = new List<InvoiceItemTax>();
                        ListItemFCP.AddRange(from y in item.InvoiceItemTaxList
                                             where (y.TaxTributeID == (int)EnumTaxTribute.ICMS && (y.Fcp > 0 || y.FcpST > 0))
                                             select y);

                        double baseTaxFCP = ListItemFCP.Sum(tax => tax.Bc ?? 0d);
                        double baseTaxFCPST = ListItemFCP.Sum(tax => tax.BcST ?? 0d);
                        // A single summed percentage is printed in both the FCP part and the FCP
                        // ST part of the text.
                        double percentFCP = ListItemFCP.Sum(tax => tax.FcpAliquote ?? 0d);
                        double valueFCP = ListItemFCP.Sum(tax => tax.Fcp ?? 0d);
                        double valueFCPST = ListItemFCP.Sum(tax => tax.FcpST ?? 0d);

                        //Informações complementares
                        string infAdProd = string.Empty;

                        // This lookup finds the entry with TaxTributeID 1. Without one, no fuel
                        // note is written.
                        var itemIcms = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS);
                        // The fuel note is written only when the first ICMS entry has a positive
                        // single-phase base (own or retained) and its Cst is 2, 53 or 61. The
                        // three branches below cannot all run, because Cst holds one value.
                        if (itemIcms != null && (itemIcms.BcSinglePhase > 0 || itemIcms.BcSinglePhaseRetained > 0) && (itemIcms.Cst == 2 || itemIcms.Cst == 53 || itemIcms.Cst == 61))
                        {
                            if (itemIcms.Cst == 2 )
                            {
                                // A null BcSinglePhase, Aliq or TaxSinglePhase becomes null in the
                                // concatenation, which C# renders as an empty segment, so the
                                // label stays with no number after it.
                                infAdProd += "INFORMAÇÕES COMPLEMENTARES: ICMS monofásico próprio: BC " + (itemIcms.BcSinglePhase != null ? NumericTools.FormatDecimalEN((double)itemIcms.BcSinglePhase, 15, 2) : null) + " (em litros); Alíquota: R$ " + (itemIcms.Aliq != null ? NumericTools.FormatDecimalEN((double)itemIcms.Aliq, 15, 2) : null) + "; ICMS mono: R$ " + (itemIcms.TaxSinglePhase != null ? NumericTools.FormatDecimalEN((double)itemIcms.TaxSinglePhase, 15, 2) : null) + ";";
                            }
                            if (itemIcms.Cst == 53)
                            {
                                infAdProd += "ICMS monofásico sobre combustíveis diferido conforme Convênio ICMS 199/2022;";
                            }
                            if (itemIcms.Cst == 61)
                            {
                                infAdProd += "ICMS monofásico sobre combustíveis cobrado anteriormente conforme Convênio ICMS 199/2022;";
                            }
                        }

                        // Carries over the part of the description cut off by the 120-character
                        // limit, up to 500 characters. Example: a 150-character description puts
                        // 120 characters in vProd and the last 30 here, after any fuel note. This
                        // also runs in the homologation case, even though vProd then holds the
                        // notice.
                        if (!string.IsNullOrEmpty(itemDescription) && itemDescription.Length > 120)
                        {
                            infAdProd += StringTools.FormatMaxLength(itemDescription.Substring(120), 500, false).Trim();
                        }

                        // Built as its own string, then passed on as vInfAdProdFCP and never added
                        // to infAdProd.
                        string infAdProdFCP = string.Empty;
                        if (valueFCP > 0)
                        {
                            infAdProdFCP += $" - Base FCP = {NumericTools.FormatDecimalEN(baseTaxFCP, 15, 2)} / Percentual FCP = {NumericTools.FormatDecimalEN(percentFCP, 15, 2)} / Valor FCP = {NumericTools.FormatDecimalEN(valueFCP, 15, 2)}";
                        }
                        // Sets the separator. Example: FCP 1.50 and FCP ST 2.00 give " - Base FCP
                        // = … / Valor FCP = 1.50 / Base FCP ST = …". FCP ST alone gives " - Base
                        // FCP ST = …". Neither gives an empty string.
                        if (valueFCPST > 0 && valueFCP > 0)
                        {
                            infAdProdFCP += " / ";
                        }
                        else if (valueFCPST > 0)
                        {
                            infAdProdFCP += " - ";
                        }
                        if (valueFCPST > 0)
                        {
                            infAdProdFCP += $"Base FCP ST = {NumericTools.FormatDecimalEN(baseTaxFCPST, 15, 2)} / Percentual FCP ST = {NumericTools.FormatDecimalEN(percentFCP, 15, 2)} / Valor FCP ST = {NumericTools.FormatDecimalEN(valueFCPST, 15, 2)}";
                        }

                        string cestCode = string.Empty;
                        // The CEST code is sent only for items that have an ICMS entry. Otherwise
                        // it stays empty even when item.CestCode is filled.
                        if (item.InvoiceItemTaxList.Any(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS))
                        {
                            cestCode = !string.IsNullOrEmpty(item.CestCode) ? StringTools.RemoveSpecialCharacters(item.CestCode, false, true) : string.Empty;
                        }

                        // Rounds Total to two decimals with midpoints away from zero. Example:
                        // 7.126 × 100 = 712.6, which rounds to 713, giving 7.13.
                        double multiplicationFactor = Math.Pow(10, 2);
                        double calcTotal = Math.Round(item.Total * multiplicationFactor, MidpointRounding.AwayFromZero) / multiplicationFactor;
                        // Converts the rounded value to text and parses it back. If parsing fails,
                        // totalItem is left at 0 by TryParse.
                        double.TryParse(calcTotal.ToString(), out double totalItem);

                        double ipiAliq = 0d;
                        // Set only when IPIDev has a value and QtditemIpiDev is positive, which
                        // also avoids dividing by zero. Example: Amount 2 and QtditemIpiDev 4 give
                        // 50.
                        if (item.IPIDev.HasValue && item.QtditemIpiDev > 0)
                            ipiAliq = item.Amount / item.QtditemIpiDev * 100;

                        double? aliquotBasicICMSST = 0;
                        double? aliquotICMSST = 0;
                        // Uses the first entry with the literal TaxTributeID 4. Its Aliq and Tax
                        // stay 0 when there is no such entry, and may be null when the entry's
                        // fields are null.
                        if (item.InvoiceItemTaxList.Any(x => x.TaxTributeID == 4))
                        {
                            aliquotBasicICMSST = ((item.InvoiceItemTaxList.First(tax => tax.TaxTributeID == 4)).Aliq);
                            aliquotICMSST = ((item.InvoiceItemTaxList.First(tax => tax.TaxTributeID == 4)).Tax);
                        }
                        double? icmsAliq = 0;
                        double? icmsBc = 0;
                        double? icmsTax = 0;
                        // The three values hold Aliq, Bc and Tax of the first
                        // entry with TaxTributeID 1. The record fields below are filled from them
                        // under other names.
                        if (item.InvoiceItemTaxList.Any(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS))
                        {
                            icmsAliq = ((item.InvoiceItemTaxList.First(tax => tax.TaxTributeID == (int)EnumTaxTribute.ICMS)).Aliq);
                            icmsBc = ((item.InvoiceItemTaxList.First(tax => tax.TaxTributeID == (int)EnumTaxTribute.ICMS)).Bc);
                            icmsTax = ((item.InvoiceItemTaxList.First(tax => tax.TaxTributeID == (int)EnumTaxTribute.ICMS)).Tax);
                        }


                        var icmsItemTax = item.InvoiceItemTaxList.FirstOrDefault(tax => tax.TaxTributeID == (int)EnumTaxTribute.ICMS);
                        // Holds the first ICMS entry's Cst as text. It is an empty string when
                        // there is no ICMS entry. It is used both for the CFOP switch and for
                        // vIPIClassEnq.
                        string monophasicCST = string.IsNullOrEmpty(icmsItemTax == null ? null : Convert.ToString(icmsItemTax.Cst)) ? "" : icmsItemTax == null ? null : Convert.ToString(icmsItemTax.Cst);

                        // On NFCe, an item whose ICMS CST is 60 and whose CFOP starts with "51"
                        // has its CFOP replaced by "5405". This writes to the input item and must
                        // run before vCFOP reads TaxCfopCode.
                        if (this._invoice.InvoiceModel == EnumInvoiceModel.NFCe && monophasicCST == "60" && item.TaxCfopCode.Substring(0, 2) == "51")
                        {
                            item.TaxCfopCode = "5405";
                        }

                        double shippingValue = item.Shipping ?? 0d;
                        double insuranceValue = item.Insurance ?? 0d;
                        double taxesValue = item.GeneralTaxes ?? 0d;
                        double discountValue = item.Discount;
                        double totalValue = item.Value;
                        // The three values share one gate: TargetIssueCode "4", or CompanyCrt that
                        // is neither 1 nor 4. When the gate passes, each takes its positive ICMS
                        // source (Aliq, Bc or Tax respectively); otherwise it is 0. Example:
                        // CompanyCrt 1 with TargetIssueCode "1" gives 0 for all three.
                        double vFCPUFDest = ((_invoice.TargetIssueCode == "4" || (_invoice.CompanyCrt != 1 && _invoice.CompanyCrt != 4)) && (icmsAliq ?? 0d) > 0) ? (icmsAliq ?? 0d) : 0;
                        double difa = ((_invoice.TargetIssueCode == "4" || (_invoice.CompanyCrt != 1 && _invoice.CompanyCrt != 4)) && (icmsBc ?? 0d) > 0) ? (icmsBc ?? 0d) : 0;
                        double vIPIDevol = ((_invoice.TargetIssueCode == "4" || (_invoice.CompanyCrt != 1 && _invoice.CompanyCrt != 4)) && (icmsTax ?? 0d) > 0) ? (icmsTax ?? 0d) : 0;

                        // The internal code takes precedence over the catalog barcode. When the
                        // internal code is empty and no catalog item exists, the value is empty.
                        string vCodBarras = !string.IsNullOrEmpty(item.InternalCode)
                            ? StringTools.FormatMaxLength(item.InternalCode, 60, useReplaceCode: true)
                            : item.Item == null ? string.Empty
                            : StringTools.FormatMaxLength(item.Item.BarCode, 60, useReplaceCode: true);

                        // The item GTIN is used only when it is non-empty and passes
                        // ValidationTools.IsValidGtin. Otherwise the literal "SEM GTIN" is sent.
                        // vCodGTINTrib applies the same rule.
                        string vCodGTIN = !string.IsNullOrEmpty(item.GTIN) && ValidationTools.IsValidGtin(item.GTIN) ? item.GTIN : "SEM GTIN";

                        string vProd = prodStringDanfe;
                        string vInfAdProd = infAdProd;
                        string vInfAdProdFCP = infAdProdFCP;
                        // The NCM codes "99999999", "99" and "00000099" are all replaced by
                        // "00000000". Every other code is passed through as is.
                        string vNCM = item.NcmCode == "99999999" || item.NcmCode == "99" || item.NcmCode == "00000099" ? "00000000" : item.NcmCode;
                        string vCEST = cestCode;
                        // Filled only when NcmExCode is positive. Zero or negative gives an empty
                        // string.
                        string vEXTIPI = item.NcmExCode > 0 ? NumericTools.FormatLength(item.NcmExCode, 2).ToString() : string.Empty;
                        string vCFOP = item.TaxCfopCode;
                        // The unit code is cleaned and cut to 6 characters. vUnidadeComercial
                        // below is built the same way.
                        string vUnidadeCom = !string.IsNullOrEmpty(item.ItemUnit?.Code) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(item.ItemUnit.Code, false, true), 6, false) : string.Empty;
                        // A complementary NFCe sends "0.00" for the quantity and the line total,
                        // whatever the item values are. The taxable quantity at
                        // vUnidadeQuantidadeComercial does not follow this rule.
                        string vUnidadeQuantidadeCom = this._invoice.IsComplementary && this._invoice.InvoiceModel == EnumInvoiceModel.NFCe ? "0.00" : NumericTools.FormatDecimalEN(item.Amount, 15, 4);
                        // All three of these fields format values of the item: Amount here, and
                        // the unit Value at two precisions in the next two.
                        string vValorUnidadeComercial = NumericTools.FormatDecimalEN(item.Amount, 15, 2);
                        string vValorUnidadeComercial1 = NumericTools.FormatDecimalEN(totalValue, 21, 4);
                        string vValorUnidadeComercial2 = NumericTools.FormatDecimalEN(totalValue, 21, 2);
                        string vValorTotalItem = this._invoice.IsComplementary && this._invoice.InvoiceModel == EnumInvoiceModel.NFCe ? "0.00" : NumericTools.FormatDecimalEN(totalItem, 15, 2);
                        string vCodGTINTrib = !string.IsNullOrEmpty(item.GTIN) && ValidationTools.IsValidGtin(item.GTIN) ? item.GTIN : "SEM GTIN";
                        string vUnidadeComercial = !string.IsNullOrEmpty(item.ItemUnit?.Code) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(item.ItemUnit.Code, false, true), 6, false) : string.Empty;
                        string vUnidadeQuantidadeComercial = NumericTools.FormatDecimalEN(item.Amount, 15, 4);
                        string vUnidadeQuantidadeComercial1 = NumericTools.FormatDecimalEN(item.Amount, 8, 3);
                        string vValorUnidadeComercial_Trib1 = NumericTools.FormatDecimalEN(totalValue, 21, 4);
                        // Freight, insurance, discount and other charges become empty strings
                        // unless they are positive, so a zero is never printed.
                        string vFrete = shippingValue > 0 ? NumericTools.FormatDecimalEN(shippingValue, 15, 2) : string.Empty;
                        string vSeg = insuranceValue > 0 ? NumericTools.FormatDecimalEN(insuranceValue, 15, 2) : string.Empty;
                        string vDesc = discountValue > 0 ? NumericTools.FormatDecimalEN(discountValue, 15, 2) : string.Empty;
                        string vOutro = taxesValue > 0 ? NumericTools.FormatDecimalEN(taxesValue, 15, 2) : string.Empty;
                        string vPedido = !string.IsNullOrEmpty(item.PurchaseOrderNumber) ? StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(item.PurchaseOrderNumber, false, true), 15, false) : string.Empty;
                        // Keeps only the digits of the order item number, up to 6. It is empty
                        // when the number is null.
                        string vNItemPed = item.PurchaseOrderItemNumber != null ? StringTools.FormatMaxLength(StringTools.GetNumericCharacters(StringTools.RemoveSpecialCharacters(item.PurchaseOrderItemNumber.Value.ToString(), false, true)), 6, false) : string.Empty;
                        string vAdValor = ValidateTotalTax(item.TotalTax);
                        List<object> vIPI = getListTax(item);
                        string vIPIBaseCalc = NumericTools.FormatDecimalEN(ipiAliq, 15, 2);
                        // Multiplies IPIDev by ipiAliq as a percentage. Example: IPIDev 30 with
                        // ipiAliq 50 gives 15.00. It is 0.00 when ipiAliq stayed 0.
                        string vIPIValue = NumericTools.FormatDecimalEN((item.IPIDev ?? 0d) * ipiAliq / 100, 15, 2);
                        // The IPI code is the CST digit followed by the two-digit padded CST of
                        // the TaxTributeID 1 entry, left-padded to three characters. Example:
                        // digit 0 with CST 60 gives "060". Without such an entry the CST part is "00".
                        string vIPIClassEnq = (item.CstDigit.ToString() + monophasicCST.PadLeft(2, '0')).PadLeft(3, '0');
                        // Each of these is empty unless its source is positive. They are stored
                        // under the record names pST, vBCUFDest and vIPIDevol.
                        string vICMSUFDestBCUFDest = vFCPUFDest > 0 ? NumericTools.FormatDecimalEN(vFCPUFDest, 15, 2) : string.Empty;
                        string vFCPUFDest_vICMSUFDestAlqFCPDest = difa > 0 ? NumericTools.FormatDecimalEN(difa, 15, 2) : string.Empty;
                        string vICMSUFDestAlqFCPDest = vIPIDevol > 0 ? NumericTools.FormatDecimalEN(vIPIDevol, 15, 2) : string.Empty;
                        string vBCFCPST = aliquotBasicICMSST > 0 ? NumericTools.FormatDecimalEN(aliquotBasicICMSST ?? 0, 15, 2) : string.Empty;
                        string vICMSST = aliquotICMSST > 0 ? NumericTools.FormatDecimalEN(aliquotICMSST ?? 0, 15, 2) : string.Empty;
                        string vCBenef = item.BenefitCode;
                        string vCodigoANVISA = item.AnvisaCode;
                        string vMotivoIsencao = item.AnvisaExemptionMotive;
                        // Gives "0.00" when MaxSaleValue has no value. Otherwise the value is
                        // turned into text and parsed back before formatting.
                        string precoMaximoConsumidor = item.MaxSaleValue.HasValue ? NumericTools.FormatDecimalEN(double.Parse(item.MaxSaleValue.ToString()), 15, 2) : "0.00";
                        int? tipoArma = item.WeaponType;
                        string descricaoArma = item.WeaponDescription;
                        string vANPCode = string.IsNullOrEmpty(item.ANPProductCode) ? string.Empty : StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(item.ANPProductCode, false, true), 9, false);
                        string vANPDescription = string.IsNullOrEmpty(item.ANPProductDescription) ? string.Empty : StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(item.ANPProductDescription, false, true), 95, false);
                        string gLPPercentage = item.GLPPercentage > 0 ? NumericTools.FormatDecimalEN(item.GLPPercentage ?? 0, 15, 0) : string.Empty;
                        // The natural-gas percentages default to "0.0000", while the GLP
                        // percentage defaults to an empty string.
                        string national_nat_Gas_percent = item.NationalNaturalGasPercentage > 0 ? NumericTools.FormatDecimalEN(item.NationalNaturalGasPercentage ?? 0, 15, 0) : "0.0000";
                        string imported_nat_gas_percent = item.ImportedNaturalGasPercentage > 0 ? NumericTools.FormatDecimalEN(item.ImportedNaturalGasPercentage ?? 0, 15, 0) : "0.0000";
                        string initialValue = (item.StartingValue ?? 0) > 0 ? NumericTools.FormatDecimalEN(item.StartingValue ?? 0, 15, 2) : "0.00";
                        string vANPAuthorization = string.IsNullOrEmpty(item.AuthorizationCode) ? string.Empty : StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(item.AuthorizationCode, false, true), 21, false);
                        string quantityBilled = (item.QuantityFuelBilled ?? 0) > 0 ? NumericTools.FormatDecimalEN(item.QuantityFuelBilled ?? 0, 15, 0) : string.Empty;
                        string fuelLocation = string.IsNullOrEmpty(item.ConsumptionUF) ? string.Empty : StringTools.FormatMaxLength(StringTools.RemoveSpecialCharacters(item.ConsumptionUF, false, true), 2, false);
                        string biodieselBlend = (item.BiodieselBlend ?? 0d) > 0 ? NumericTools.FormatDecimalEN(item.BiodieselBlend ?? 0, 15, 2) : string.Empty;
                        // These start empty and are filled later through the record's FuelOrigin,
                        // BatchInfo and WeaponInfo properties. The record holds the same list
                        // objects, so anything added later is included.
                        List<ItemFuelOrigin> vFuelOrigin = new List<ItemFuelOrigin>();
                        List<InvoiceItemBatchInfo> bacthOriginal = new List<InvoiceItemBatchInfo>();
                        List<InvoiceItemWeaponInfo> weapOriginal = new List<InvoiceItemWeaponInfo>();

                        InvoiceItemVehicleInfo vInfoVehicle = item.VehicleInfo;

                        // Vehicle codes are written only when positive. The text fields below turn
                        // null into an empty string and are otherwise passed through unchanged.
                        string vCtypeVehicle = item.VehicleTypeCode > 0 ? item.VehicleTypeCode.ToString() : string.Empty;
                        string vSpecie = item.VehicleSpecieCode > 0 ? item.VehicleSpecieCode.ToString() : string.Empty;
                        string vCC = !string.IsNullOrEmpty(item.EnginePower) ? item.EnginePower : string.Empty;
                        string vCCc = !string.IsNullOrEmpty(item.CylinderCapacity) ? item.CylinderCapacity : string.Empty;
                        string vPesoL = !string.IsNullOrEmpty(item.WeightLiquid) ? item.WeightLiquid : string.Empty;
                        string vPesoB = !string.IsNullOrEmpty(item.WeightGross) ? item.WeightGross : string.Empty;
                        string vTara = !string.IsNullOrEmpty(item.MaximumTractionCapacity) ? item.MaximumTractionCapacity : string.Empty;
                        string vDist = !string.IsNullOrEmpty(item.LengthBetweenAxis) ? item.LengthBetweenAxis : string.Empty;
                        string vCapM3 = item.VehicleMaximumCapacity > 0 ? item.VehicleMaximumCapacity.ToString() : string.Empty;
                        string vCPFComb = item.VehicleFuellCode > 0 ? item.VehicleFuellCode.ToString() : string.Empty;

                        // Because ItemsFormatted holds plain objects, these property names are
                        // what the formatted item carries, and several differ from their locals:
                        // vPProd, VIPIList, pST, vBCUFDest and vIPIDevol. The properties cannot be
                        // reassigned, but the list-typed ones can still have items added.
                        var ItemFormat = new
                        {
                            vCodBarras = vCodBarras,
                            vCodGTIN = vCodGTIN,
                            vPProd = vProd,
                            vInfAdProd = vInfAdProd,
                            vInfAdProdFCP = vInfAdProdFCP,
                            vNCM = vNCM,
                            vCEST = vCEST,
                            vEXTIPI = vEXTIPI,
                            vCFOP = vCFOP,
                            vUnidadeCom = vUnidadeCom,
                            vUnidadeQuantidadeCom = vUnidadeQuantidadeCom,
                            vValorUnidadeComercial = vValorUnidadeComercial,
                            vValorUnidadeComercial1 = vValorUnidadeComercial1,
                            vValorUnidadeComercial2 = vValorUnidadeComercial2,
                            vValorTotalItem = vValorTotalItem,
                            vCodGTINTrib = vCodGTINTrib,
                            vUnidadeComercial = vUnidadeComercial,
                            vUnidadeQuantidadeComercial = vUnidadeQuantidadeComercial,
                            vUnidadeQuantidadeComercial1 = vUnidadeQuantidadeComercial1,
                            vValorUnidadeComercial_Trib1 = vValorUnidadeComercial_Trib1,
                            vFrete = vFrete,
                            vSeg = vSeg,
                            vDesc = vDesc,
                            vOutro = vOutro,
                            vPedido = vPedido,
                            vNItemPed = vNItemPed,
                            vAdValor = vAdValor,
                            VIPIList = vIPI,
                            VIPIBaseCalc = vIPIBaseCalc,
                            VIPIValue = vIPIValue,
                            VIPIClassEnq = vIPIClassEnq,
                            pST = vICMSUFDestBCUFDest,
                            vBCUFDest = vFCPUFDest_vICMSUFDestAlqFCPDest,
                            vIPIDevol = vICMSUFDestAlqFCPDest,
                            vBCFCPST = vBCFCPST,
                            vICMSST = vICMSST,
                            cBenef = vCBenef,
                            vCodigoANVISA = vCodigoANVISA,
                            motivoIsencao = vMotivoIsencao,
                            precoMaximoConsumidor = precoMaximoConsumidor,
                            tipoArma = tipoArma,
                            descricaoArma = descricaoArma,
                            vANPCode = vANPCode,
                            vANPDescription = vANPDescription,
                            gLPPercentage = gLPPercentage,
                            national_nat_Gas_percent = national_nat_Gas_percent,
                            imported_nat_gas_percent = imported_nat_gas_percent,
                            initialValue = initialValue,
                            vANPAuthorization = vANPAuthorization,
                            quantityBilled = quantityBilled,
                            fuelLocation = fuelLocation,
                            biodieselBlend = biodieselBlend,
                            FuelOrigin = vFuelOrigin,
                            BatchInfo = bacthOriginal,
                            WeaponInfo = weapOriginal,
                            vehicle = vInfoVehicle,
                            vCtype = vCtypeVehicle,
                            vSpecie = vSpecie,
                            vCC = vCC,
                            vCCc = vCCc,
                            vPesoL = vPesoL,
                            vPesoB = vPesoB,
                            vTara = vTara,
                            vDist = vDist,
                            vCapM3 = vCapM3,
                            vCPFComb = vCPFComb,
                            Import = new List<InvoiceItemImport>(),
                        };

                        // Numbers the batches from 1. The number is used as the aggregation code
                        // only when AnvisaCode is empty.
                        int counter = 0;

                        #region Lote de medicamento/lote de combustível
                        if (item.BacthInfo != null)
                        {
                            foreach (var itemBatch in item.BacthInfo)
                            {
                                counter++;
                                var batchIndividual = new InvoiceItemBatchInfo();
                                batchIndividual.Bacth = itemBatch.Bacth;
                                // Batch amounts arrive as text and are parsed before formatting.
                                // Dates are parsed and rewritten as yyyy-MM-dd.
                                batchIndividual.Amount = !string.IsNullOrEmpty(itemBatch.Amount) ? NumericTools.FormatDecimalEN(double.Parse(itemBatch.Amount), 8, 3) : string.Empty;
                                batchIndividual.ManufactureDate = !string.IsNullOrEmpty(itemBatch.ManufactureDate) ? DateTime.Parse(itemBatch.ManufactureDate).ToString("yyyy-MM-dd").Substring(0, 10) : string.Empty;
                                batchIndividual.ExpirationDate = !string.IsNullOrEmpty(itemBatch.ExpirationDate) ? DateTime.Parse(itemBatch.ExpirationDate).ToString("yyyy-MM-dd").Substring(0, 10) : string.Empty;
                                // Every batch of an item with an AnvisaCode gets that same code.
                                // Example: without a code, three batches get "1", "2" and "3".
                                batchIndividual.AgregationCode = !string.IsNullOrEmpty(item.AnvisaCode) ? item.AnvisaCode : counter.ToString();
                                ItemFormat.BatchInfo.Add(batchIndividual);
                            }
                        }
                        #endregion

                        #region infos de armas de fogo
                        if (item.WeaponInfo != null)
                        {
                            foreach (var itemWeapon in item.WeaponInfo)
                            {
                                // Weapon entries are added as the same objects, not as formatted
                                // copies.
                                ItemFormat.WeaponInfo.Add(itemWeapon);
                            }
                        }
                        #endregion

                        #region importação 
                        if (item.ItemImport != null)
                        {
                            foreach (var import in item.ItemImport)
                            {
                                var itemImport = new InvoiceItemImport();
                                itemImport.ImportDeclarationNumber = import.ImportDeclarationNumber;
                                // Both import dates are parsed and rewritten as yyyy-MM-dd. An
                                // empty date stays empty.
                                itemImport.ImportDeclarationDate = !string.IsNullOrEmpty(import.ImportDeclarationDate) ? DateTime.Parse(import.ImportDeclarationDate).ToString("yyyy-MM-dd").Substring(0, 10) : string.Empty;
                                itemImport.ImportClearanceSite = import.ImportClearanceSite;
                                itemImport.ImportClearanceUF = import.ImportClearanceUF;
                                itemImport.ImportClearanceDate = !string.IsNullOrEmpty(import.ImportClearanceDate) ? DateTime.Parse(import.ImportClearanceDate).ToString("yyyy-MM-dd").Substring(0, 10) : string.Empty;
                                itemImport.ImportTransportRouteType = import.ImportTransportRouteType;
                                // AFRMM text is parsed and formatted when it is present, and left
                                // empty otherwise.
                                itemImport.ImportAFRMM = !string.IsNullOrEmpty(import.ImportAFRMM) ? NumericTools.FormatDecimalEN(double.Parse(import.ImportAFRMM), 13, 2) : string.Empty;
                                itemImport.ImportType = import.ImportType;
                                itemImport.ImportPurchaseDocument = import.ImportPurchaseDocument;
                                itemImport.ImportPurchaseUF = import.ImportPurchaseUF;
                                itemImport.ImportExportCode = import.ImportExportCode;
                                itemImport.Additions = new List<InvoiceItemImportAddition>();

                                foreach (var imp in import.Additions)
                                {
                                    var impAdditions = new InvoiceItemImportAddition();
                                    impAdditions.AdditionNumber = imp.AdditionNumber;
                                    impAdditions.AdditionSequence = imp.AdditionSequence;
                                    impAdditions.ManufacturerNumber = imp.ManufacturerNumber;
                                    // The discount text is divided by 100 before formatting.
                                    // Example: "2500" becomes 25.00.
                                    impAdditions.AdditionDiscountValue = !string.IsNullOrEmpty(imp.AdditionDiscountValue) ? NumericTools.FormatDecimalEN((double.Parse(imp.AdditionDiscountValue) / 100), 13, 2) : string.Empty;
                                    impAdditions.AdditionDrawback = imp.AdditionDrawback;
                                    itemImport.Additions.Add(impAdditions);
                                }
                                ItemFormat.Import.Add(itemImport);
                            }
                        }
                        #endregion

                        #region origem do combustível
                        // Fuel origins are converted one by one. The import indicator is cut to 1
                        // character and the origin UF to 2. The percentage is empty unless
                        // positive.
                        if (item.ItemFuelOrigins != null && item.ItemFuelOrigins.Count > 0)
                        {
                            foreach (var itemAux in item.ItemFuelOrigins)
                            {
                                var itemIndividual = new ItemFuelOrigin();
                                itemIndividual.indImport = itemAux.ImportIndicator != null ? StringTools.FormatMaxLength(itemAux.ImportIndicator.ToString(), 1, false) : string.Empty;
                                itemIndividual.cUFOrig = !string.IsNullOrEmpty(itemAux.UFOrigin) ? StringTools.FormatMaxLength(itemAux.UFOrigin.ToString(), 2, false) : string.Empty;
                                itemIndividual.pOrig = itemAux.UFPercentageOriginating > 0 ? NumericTools.FormatDecimalEN(itemAux.UFPercentageOriginating ?? 0, 15, 2) : string.Empty;
                                ItemFormat.FuelOrigin.Add(itemIndividual);
                            }
                        }
                        #endregion
                        // Added only once all nested lists are filled. The list order follows the
                        // order of the included items.
                        ListItems.Add(ItemFormat);
                        //Devolução IPI
                        if (this.IsDevolution)
                        {
                            // Parses back the formatted vIPIDevol text with invariant culture, so
                            // the sum adds rounded values. An empty string, meaning a zero or
                            // gated-out value, adds 0.
                            icmsTotvIPI += !string.IsNullOrEmpty(ItemFormat.vIPIDevol) ? double.Parse(ItemFormat.vIPIDevol, CultureInfo.InvariantCulture) : 0.0;
                        }
                    }
                }

                this.ItemsFormatted = ListItems;
                // Counts only included items. Example: two kept items with Amount 2 and 1.5 give a
                // count of 2 and a quantity total of 3.5, formatted.
                this.TotalItemUnitQuantity = nItemUnitQuantity.ToString();
                this.TotalItemQuantity = NumericTools.FormatDecimalEN(nItemQuantity, 15, 2);
            }
        }
    }
}
