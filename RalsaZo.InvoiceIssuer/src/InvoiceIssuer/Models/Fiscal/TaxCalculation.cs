/*
 * Fills every invoice item's list of tax lines from the invoice's tax matrix and returns the same
 * Invoice it was given. For each item it narrows invoice.taxMatrix to the rows that fit the
 * invoice model: service (NFSe), transport (CTe) or goods. Then, tribute by tribute, it takes the
 * highest GetScore row and turns it into an InvoiceItemTax with base, rate and value. The steps
 * run in a fixed order that later ones rely on: ISSQN, then IPI, then ICMS (which reads the IPI
 * line), then PIS and COFINS (which read the ICMS line), then service-only IRPJ, CSLL and INSS,
 * then import duty (which rewrites the ICMS lines), and last an IBS line whose CST comes from
 * ParseCstFromClassTrib. A bad matrix setup throws FiscalValidationException, and the calculation
 * stops there.
 */
using RalsaZo.InvoiceIssuer.Exceptions;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using RalsaZo.InvoiceIssuer.Utility.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Models.Fiscal
{
    public static class TaxCalculation
    {
        /// <summary>
        /// Extrai os 3 primeiros dígitos numéricos de um cClassTrib string
        /// e converte em int. Lança FiscalValidationException se a string for
        /// inválida.
        /// </summary>
        private static int ParseCstFromClassTrib(string classTrib, string context)
        {
            // The check passes only when the first three characters parse as an int, and the rest
            // of the string is never checked. For example, "410999" yields 410, while "12" throws
            // because it is too short. Under the default int.TryParse rules a leading sign or
            // surrounding spaces inside those three characters are accepted, so "-12345" yields
            // -12.
            if (string.IsNullOrEmpty(classTrib) || classTrib.Length < 3 || !int.TryParse(classTrib.Substring(0, 3), out int cst))
            {
                // The context text only names, in the message, which code failed. It does not
                // change the check.
                throw new FiscalValidationException(
                    $"cClassTrib inválido para {context}: '{classTrib}'. " +
                    $"Esperado ao menos 3 dígitos numéricos.");
            }

            return cst;
        }

        /// <summary>
        /// Works item by item over invoice.Items and replaces each item's InvoiceItemTaxList, so a
        /// second call recomputes the lines from scratch. Outside the item lists it may also change
        /// TargetIssueCode, item BenefitCode, item OriginalTaxClassificationCode and, on one ICMS
        /// 60/500 path, the NfTaxIcmsModeID of a shared matrix row. It returns the same instance it
        /// received, so calls can be chained.
        /// </summary>
        public static Invoice CalculateTax(this Invoice invoice)
        {
            // Holds the current item's shipping as used by the ICMS, DIFAL, import and IBS bases.
            // It is reassigned from item.Shipping for each item before any read, and the ICMS
            // 60/500 case may set it to 0 for the rest of that item.
            double? ItemShippingValue = double.MinValue;
            // Stays 0 for every model except NFSe. The goods filter below still compares TaxCalcID
            // against it.
            int emissioncode = 0;

            if (invoice.InvoiceModel == EnumInvoiceModel.NFSe)
                emissioncode = invoice.CompanyActivityCodeID;

            // Set once before the item loop and independent of the items, so a complementary
            // invoice gets this code even when it has no items.
            if (invoice.IsComplementary)
                invoice.TargetIssueCode = "2";

            foreach (var item in invoice.Items)
            {
                // A new list for each item: any earlier lines are discarded. Every tribute below
                // appends to this list, and later steps find earlier lines in it by TaxTributeID.
                item.InvoiceItemTaxList = new List<InvoiceItemTax>();

                 // The rows that can apply to this item. Each tribute later picks its single best
                 // row from this list.
                 List < TaxMatrix > taxMatrixList;

                // Consumption-matrix candidates for the IBS line. The list stays null unless the
                // company CRT is 3, the item has no classification code or ID, and IBS/CBS
                // applies.
                List<TaxMatrixConsumption> TaxMatrixConsumptionList = null;

                if (invoice.InvoiceModel == EnumInvoiceModel.NFSe)
                {
                    // Finds the first row whose TaxCalcID equals the company activity code and
                    // uses that row's ActivityCode and TaxationCode as the key.
                    var issqnTax = invoice.taxMatrix.FirstOrDefault(x => x.TaxCalcID == emissioncode);
                    if (issqnTax == null)
                    {
                        throw new FiscalValidationException(
                            $"Não existe registro ISSQN na matriz fiscal para o código de atividade da empresa ({emissioncode}). Verifique o cadastro fiscal.");
                    }
                    // Takes all rows that share both keys, whatever the item is, so every item on
                    // an NFSe sees the same candidate rows.
                    taxMatrixList = invoice.taxMatrix.Where(x => x.ActivityCode == issqnTax.ActivityCode && x.TaxationCode == issqnTax.TaxationCode).ToList();
                }
                else if (invoice.InvoiceModel == EnumInvoiceModel.CTe)
                {
                    // Transport documents match on state, on the invoice-level DefaultCfopID
                    // rather than an item CFOP, and on model. A null StateName or TaxCfopID on a
                    // row acts as a wildcard.
                    taxMatrixList = invoice.taxMatrix.Where(x =>
                        (x.StateName == null ||
                        x.StateName == invoice.BillingAddress.State) &&
                        (x.TaxCfopID == null || invoice.DefaultCfopID == x.TaxCfopID) &&
                        x.InvoiceModelID == (int)invoice.InvoiceModel
                    ).ToList();
                }
                else
                {
                    // For other models, each nullable key on the row (item, NCM, item type, CFOP,
                    // state) is a wildcard when null and must equal the item's value otherwise. A
                    // row's state may also match the delivery state, for an NFe to a consumer when
                    // the issuer is in SP. CFe rows are looked up as NFCe rows. A service item
                    // only sees rows with TaxClassID 2, and a non-service item only sees the
                    // others. When CompanyActivityCodeID is 1 or more, only rows whose TaxCalcID
                    // equals emissioncode, which is 0 here, pass.
                    taxMatrixList = invoice.taxMatrix.Where(x =>
                        (x.ItemID == null || x.ItemID == item.ItemID) &&
                        (x.TaxNcmCodeID == null || x.TaxNcmCodeID == item.NcmID) &&
                        (x.ItemTypeID == null || x.ItemTypeID == item.TaxItemTypeID) &&
                        (x.TaxCfopID == null || x.TaxCfopID == item.TaxCfopID) &&
                        (
                            x.StateName == null ||
                            x.StateName == invoice.BillingAddress.State ||
                            (invoice.InvoiceModel == EnumInvoiceModel.NFe && invoice.IsConsumer == 1 && invoice.CompanyFatAddress.StateUF == "SP" && x.StateName == invoice.DeliveryAddress.State)
                        ) &&
                        x.InvoiceModelID == (int)(invoice.InvoiceModel == EnumInvoiceModel.CFe ? EnumInvoiceModel.NFCe : invoice.InvoiceModel) &&
                        ((item.IsService ?? 0) == (x.TaxClassID == 2 ? 1 : 0)) &&
                        (invoice.CompanyActivityCodeID < 1 || x.TaxCalcID == emissioncode)
                    ).ToList();
                }

                // The consumption matrix is consulted only for CRT 3 items that lack their own
                // classification. All other items go straight to their own classification, or to
                // the fallback code, in the IBS step at the end.
                if (invoice.CompanyCrt == 3)
                { 
                    if (String.IsNullOrEmpty(item.TaxClassificationCode) || item.TaxClassificationID <= 0)
                    {
                        if (invoice.InApplyIBSCBS == true )
                        {
                            // A null or empty invoice list leaves the candidate list null, which
                            // later sends the IBS step to the fallback code.
                            if (invoice.TaxMatrixConsumptionList != null && invoice.TaxMatrixConsumptionList.Count > 0)
                            {
                                // Keeps active rows whose homologation flag matches the invoice; a
                                // null flag on the invoice counts as false. For each rule type a
                                // row defines, at least one of its rules of that type must equal
                                // the item's product, NCM, item type or CFOP, or the buyer's
                                // TaxExceptionTypeID. A type with no rules on the row does not
                                // restrict it. Example: a row holding NCM rules for two NCM IDs
                                // and no other rules matches any item with either NCM.
                                TaxMatrixConsumptionList = invoice.TaxMatrixConsumptionList.Where(x =>
                                    x.IsActive &&
                                    x.IsHomologation == (invoice.InHomologation ?? false) &&
                                    (x.TaxRuleList.Any(r => r.TaxRuleTypeID == TaxMatrixRuleTypeEnum.Product)   ? x.TaxRuleList.Any(r => r.TaxRuleTypeID == TaxMatrixRuleTypeEnum.Product    && r.TaxRuleValueID == item.ItemID)     : true) &&
                                    (x.TaxRuleList.Any(r => r.TaxRuleTypeID == TaxMatrixRuleTypeEnum.NCM)       ? x.TaxRuleList.Any(r => r.TaxRuleTypeID == TaxMatrixRuleTypeEnum.NCM        && r.TaxRuleValueID == item.NcmID)      : true) &&
                                    (x.TaxRuleList.Any(r => r.TaxRuleTypeID == TaxMatrixRuleTypeEnum.ProductType)? x.TaxRuleList.Any(r => r.TaxRuleTypeID == TaxMatrixRuleTypeEnum.ProductType && r.TaxRuleValueID == item.TaxItemTypeID) : true) &&
                                    (x.TaxRuleList.Any(r => r.TaxRuleTypeID == TaxMatrixRuleTypeEnum.ExceptionType)  ? x.TaxRuleList.Any(r => r.TaxRuleTypeID == TaxMatrixRuleTypeEnum.ExceptionType && r.TaxRuleValueID == invoice.PersonInvoice?.TaxExceptionTypeID)       : true) &&
                                    (x.TaxRuleList.Any(r => r.TaxRuleTypeID == TaxMatrixRuleTypeEnum.Cfop)      ? x.TaxRuleList.Any(r => r.TaxRuleTypeID == TaxMatrixRuleTypeEnum.Cfop         && r.TaxRuleValueID == item.TaxCfopID)  : true)
                                ).ToList();
                            }
                        }
                    }
                }

                if (item.IsService == 1)
                {
                        // Service items always use the best tribute 6 rule. If none matched,
                        // no tribute 6 line is added. The base is the total less discount, without
                        // shipping.
                        var taxSimplesService = taxMatrixList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.ISSQN).OrderByDescending(x => x.GetScore()).FirstOrDefault();

                        // When no ISSQN row matched, the service item simply gets no ISSQN line,
                        // and the later tributes still run.
                        if (taxSimplesService != null)
                        {
                        // Example: Total 200, Discount 20 and Aliquote 5 give Bc 180 and Tax 9.00.
                        // A null Aliquote keeps Aliq null but gives Tax 0. The Cnae, activity, NBS
                        // and operation codes are copied straight from the row.
                        InvoiceItemTax itemTaxSimplesService = new InvoiceItemTax(taxSimplesService)
                        {
                            Aliq = taxSimplesService.Aliquote,
                            Bc = item.Total - item.Discount,
                            Tax = Math.Round((item.Total - item.Discount) * ((taxSimplesService.Aliquote ?? 0.00) / 100.00), 2),
                            Cnae = taxSimplesService.Cnae,
                            NationalActivityCode = taxSimplesService.NationalActivityCode,
                            NbsCode = taxSimplesService.NbsCode,
                            IndOpCode = taxSimplesService.IndOpCode
                        };

                        item.InvoiceItemTaxList.Add(itemTaxSimplesService);
                        }
                }

                // Declared outside the IPI branch so that the ICMS 900 substitution step can add
                // this IPI value to its own-ICMS base. It stays null for NFCe, for items with
                // IPIDev set, and when no IPI row matched.
                InvoiceItemTax itemTaxIPI = null;

                if (invoice.InvoiceModel != EnumInvoiceModel.NFCe)
                {
                    // Any value in IPIDev, including 0, skips the IPI line entirely.
                    if (!item.IPIDev.HasValue)
                    {
                        // Like every tribute below, this keeps the row with the highest GetScore.
                        // On a tie the earlier row wins, because OrderByDescending is a stable
                        // sort.
                        var taxIPI = taxMatrixList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.IPI).OrderByDescending(x => x.GetScore()).FirstOrDefault();
                        if (taxIPI != null)
                        {
                            itemTaxIPI = new InvoiceItemTax(taxIPI);
                            // Only these CSTs get a computed base and value. Any other CST keeps
                            // only what the InvoiceItemTax constructor took from the row. Example:
                            // Total 100, Discount 10 and Aliquote 10 give Bc 90 and Tax 9.00.
                            if (itemTaxIPI.Cst == 0 ||
                                itemTaxIPI.Cst == 49 ||
                                itemTaxIPI.Cst == 50 ||
                                itemTaxIPI.Cst == 99)
                            {
                                itemTaxIPI.Bc = item.Total - item.Discount;
                                itemTaxIPI.Aliq = taxIPI.Aliquote;
                                itemTaxIPI.Tax = Math.Round((itemTaxIPI.Bc ?? 0) * ((taxIPI.Aliquote ?? 0.00) / 100.00), 2);
                            }
                            // The line is added whether or not its CST had values computed.
                            item.InvoiceItemTaxList.Add(itemTaxIPI);
                        }
                    }
                    
                }


                var taxIcms = taxMatrixList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS).OrderByDescending(x => x.GetScore()).FirstOrDefault();
                // Set before the ICMS check, so the import and IBS steps see this item's shipping
                // even when no ICMS row matched. A null Shipping counts as 0.
                ItemShippingValue = item.Shipping ?? 0.0;
                if (taxIcms != null)
                {
                    InvoiceItemTax invoiceItemTaxIcms = new InvoiceItemTax(taxIcms);
                    if (invoice.InvoiceModel != EnumInvoiceModel.CTe)
                    {
                        // Every CST case that reports a rate sets Aliq again. Cases that never
                        // assign it, such as 40, 101 and those falling to the empty default,
                        // report 0 outside CTe.
                        invoiceItemTaxIcms.Aliq = 0;
                    }

                    // The default destination base is quantity times unit value less discount, for
                    // example 3 × 50 − 10 = 140. Several CST cases overwrite it, and the DIFAL
                    // block after the switch reads it. A line whose Cst is 500 starts with none.
                    if (invoiceItemTaxIcms.Cst != 500)
                    {
                        invoiceItemTaxIcms.BasisDestinationCalculation = (item.Amount * item.Value) - item.Discount;
                    }


                    // The item keeps its existing BenefitCode when the row has none.
                    if (!string.IsNullOrEmpty(taxIcms.BenefitCode))
                    {
                        item.BenefitCode = taxIcms.BenefitCode;
                    }

                    double item_shipping_value = 0;
                    // int.Parse throws FormatException when TaxCstCode is null, empty or not
                    // numeric, before any case runs. The parsed value also drives the DIFAL
                    // exclusion list after the switch.
                    int taxIcmsCst = int.Parse(taxIcms.TaxCstCode);

                    // Each case fills a different set of fields. Codes not handled, including 41,
                    // 50, 52, 102, 103, 300 and 400, keep only the values set before the switch.
                    switch (taxIcmsCst)
                    {
                        case 0:
                            // CST 0 needs a rate on the row. A rate of 0 is allowed and leaves the
                            // base unset in the non-CTe branch.
                            if (taxIcms.Aliquote == null)
                                throw new FiscalValidationException("Matriz Fiscal '"+taxIcms.Name+"' - Não possui valor de Aliquota");

                            // Transport documents are taxed on the freight alone. Example:
                            // shipping 250, Aliquote 12 and FcpAliquote 2 give Bc 250, Tax 30.00
                            // and Fcp 5.00.
                            if (invoice.InvoiceModel == EnumInvoiceModel.CTe)
                            {
                                invoiceItemTaxIcms.Bc = Math.Round(ItemShippingValue ?? 0, 2);
                                invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                                invoiceItemTaxIcms.Tax = Math.Round((invoiceItemTaxIcms.Bc ?? 0) * ((taxIcms.Aliquote ?? 0.00) / 100.00), 2);
                                invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.Bc ?? 0) * ((invoiceItemTaxIcms.FcpAliquote ?? 0.00) / 100.00), 2);
                            }
                            else
                            {
                                if (taxIcms.Aliquote > 0)
                                {

                                    // A null NfTaxIcmsModeID is cast from the value 1. Any value
                                    // with no case here throws, so the row must carry a handled
                                    // mode.
                                    switch ((IcmsTaxBasisModeEnum)(taxIcms.NfTaxIcmsModeID ?? 1))
                                    {
                                        // List-price modes use the row's FixedPrice per unit
                                        // instead of the item total. Example: FixedPrice 12,
                                        // Amount 10, shipping 5, GeneralTaxes 3 and Discount 8
                                        // give Bc 120, and a destination base of 115 without the
                                        // shipping.
                                        case IcmsTaxBasisModeEnum.ListPrice:
                                        case IcmsTaxBasisModeEnum.MaxListPrice:
                                            invoiceItemTaxIcms.Bc = Math.Round(((taxIcms.FixedPrice ?? 0) * item.Amount) + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                                            invoiceItemTaxIcms.BasisDestinationCalculation = Math.Round(((taxIcms.FixedPrice ?? 0) * item.Amount) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                                            break;
                                        // Example: Total 100, shipping 10 and Discount 10 give Bc
                                        // 100 and a destination base of 90. GeneralTaxes are not
                                        // added in these modes.
                                        case IcmsTaxBasisModeEnum.Margin:
                                        case IcmsTaxBasisModeEnum.OperationValue:
                                            invoiceItemTaxIcms.Bc = Math.Round(invoice.InvoiceModel == EnumInvoiceModel.CTe ? (ItemShippingValue ?? 0.00) : item.Total + (ItemShippingValue ?? 0.00) - item.Discount, 2);
                                            invoiceItemTaxIcms.BasisDestinationCalculation = Math.Round((item.Total - item.Discount), 2);
                                            break;
                                        default:
                                            throw new FiscalValidationException("A Matriz Fiscal '" + taxIcms.Name + "' não possui Modalidade de Determinação da BC do ICMS configurada corretamente. Verifique.");
                                    }

                                    invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                                    // With Bc 100, Aliquote 18 and FcpAliquote 2, Tax is 18.00 and
                                    // Fcp is 2.00. Both are computed from the already rounded Bc.
                                    invoiceItemTaxIcms.Tax = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((taxIcms.Aliquote ?? 0.00) / 100.00), 2);
                                    invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((invoiceItemTaxIcms.FcpAliquote ?? 0.00) / 100.00), 2);
                                }

                                invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                            }
                            break;
                        case 2:
                            // Single-phase ICMS is charged per unit. The base is the quantity, and
                            // the rate is multiplied without dividing by 100, so Aliquote acts as
                            // an amount per unit. Example: Amount 40 and Aliquote 1.5 give
                            // BcSinglePhase 40 and TaxSinglePhase 60.00. Tax itself is not set.
                            invoiceItemTaxIcms.BcSinglePhase = Math.Round(item.Amount, 2);
                            invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                            invoiceItemTaxIcms.TaxSinglePhase = Math.Round((invoiceItemTaxIcms.BcSinglePhase ?? 0.00) * (taxIcms.Aliquote ?? 0.00), 2);

                            break;
                        case 10:
                            // CST 10 needs both the own rate and the substitution rate. A null or
                            // 0 in either one throws.
                            if (taxIcms.Aliquote == null || taxIcms.Aliquote == 0)
                                throw new FiscalValidationException("Matriz Fiscal '" + taxIcms.Name + "' - Não possui valor de Aliquota");

                            if (taxIcms.AliquoteSubstitution == null || taxIcms.AliquoteSubstitution == 0)
                                throw new FiscalValidationException("Matriz Fiscal '" + taxIcms.Name + "' - Não possui valor de Aliquota de Substituição");

                            invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                            // The ST base mode is stored on the line. As with the own mode, a null
                            // is cast from the value 1.
                            invoiceItemTaxIcms.IcmsSTTaxModeID = taxIcms.NfTaxIcmsSTModeID;
                            switch ((IcmsSTTaxBasisModeEnum)(taxIcms.NfTaxIcmsSTModeID ?? 1))
                            {
                                case IcmsSTTaxBasisModeEnum.Margin:
                                    invoiceItemTaxIcms.AliquotModality = taxIcms.AliquoteMode ?? 0;
                                    // Margin mode reduces the operation value first and then adds
                                    // the AliquoteMode markup. Example: Total 100, no shipping,
                                    // taxes or discount, ReductionPercentual null and AliquoteMode
                                    // 40 give BcST 140.00. ST bases read item.Shipping directly,
                                    // not ItemShippingValue.
                                    invoiceItemTaxIcms.BcST = Math.Round(((item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00))) * (1 + ((taxIcms.AliquoteMode ?? 0) / 100.00)), 2);
                                    break;
                                case IcmsSTTaxBasisModeEnum.OperationValue:
                                    invoiceItemTaxIcms.AliquotModality = taxIcms.AliquoteMode ?? 0;
                                    invoiceItemTaxIcms.BcST = Math.Round((item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                    break;
                                case IcmsSTTaxBasisModeEnum.PositiveList:
                                case IcmsSTTaxBasisModeEnum.NegativeList:
                                case IcmsSTTaxBasisModeEnum.ListPrice:
                                case IcmsSTTaxBasisModeEnum.NeutralList:
                                case IcmsSTTaxBasisModeEnum.Tariff:
                                    // List-based ST modes price the item at FixedPrice per unit. A
                                    // null FixedPrice counts as 0, leaving only shipping and taxes
                                    // less discount.
                                    invoiceItemTaxIcms.BcST = Math.Round((((taxIcms.FixedPrice ?? 0) * item.Amount) + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                    break;
                                default:
                                    throw new FiscalValidationException("A Matriz Fiscal '" + taxIcms.Name + "' não possui Modalidade de Determinação da BC do ICMS-ST configurada corretamente. Verifique.");
                            }

                            // FcpST is FcpAliquote percent of BcST. With BcST 140 and 2 percent,
                            // that is 2.80.
                            invoiceItemTaxIcms.FcpST = Math.Round((invoiceItemTaxIcms.FcpAliquote ?? 0.00) * (invoiceItemTaxIcms.BcST ?? 0) / 100.00, 2);
                            // This is the gross ST at this point. The own ICMS is subtracted once
                            // Tax is known.
                            invoiceItemTaxIcms.SubstituteTax = Math.Round((invoiceItemTaxIcms.BcST ?? 0) * ((taxIcms.AliquoteSubstitution ?? 0.00) / 100.00), 2);

                            invoiceItemTaxIcms.IcmsTaxModeID = taxIcms.NfTaxIcmsModeID;
                            // The own ICMS base is computed separately, with the own mode and
                            // without any reduction.
                            switch ((IcmsTaxBasisModeEnum)(taxIcms.NfTaxIcmsModeID ?? 1))
                            {
                                case IcmsTaxBasisModeEnum.ListPrice:
                                case IcmsTaxBasisModeEnum.MaxListPrice:
                                    invoiceItemTaxIcms.Bc = Math.Round(((taxIcms.FixedPrice ?? 0) * item.Amount) + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                                    break;
                                case IcmsTaxBasisModeEnum.Margin:
                                case IcmsTaxBasisModeEnum.OperationValue:
                                    invoiceItemTaxIcms.Bc = Math.Round(item.Total + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                                    break;
                                default:
                                    throw new FiscalValidationException("A Matriz Fiscal '" + taxIcms.Name + "' não possui Modalidade de Determinação da BC do ICMS configurada corretamente. Verifique.");
                            }

                            // Normal FCP is filled only when the issuer and billing states are
                            // equal. Otherwise Fcp is not assigned here.
                            if (invoice.CompanyFatAddress.StateUF == invoice.BillingAddress.State)
                                invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.FcpAliquote ?? 0.00) * (invoiceItemTaxIcms.Bc ?? 0.00) / 100.00, 2);

                            invoiceItemTaxIcms.Tax = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((taxIcms.Aliquote ?? 0.00) / 100.00), 2);
                            // This gives the net ST owed, and it depends on Tax being set on the
                            // line just before. Example: BcST 140 at AliquoteSubstitution 18 gives
                            // 25.20, and Bc 100 at 12 percent gives 12.00, so SubstituteTax is
                            // 13.20.
                            invoiceItemTaxIcms.SubstituteTax = invoiceItemTaxIcms.SubstituteTax - invoiceItemTaxIcms.Tax;
                            break;
                        case 20:
                            // CST 20 requires a nonzero rate, and its base is reduced by
                            // ReductionPercentual.
                            if (taxIcms.Aliquote == null || taxIcms.Aliquote == 0)
                                throw new FiscalValidationException("Matriz Fiscal '" + taxIcms.Name + "' - Não possui valor de Aliquota");

                            if (taxIcms.Aliquote > 0)
                            {
                                switch ((IcmsTaxBasisModeEnum)(taxIcms.NfTaxIcmsModeID ?? 1))
                                {
                                    case IcmsTaxBasisModeEnum.ListPrice:
                                    case IcmsTaxBasisModeEnum.MaxListPrice:
                                        // In list-price modes the reduction factor is always
                                        // applied; a null reduction gives a factor of 1.
                                        invoiceItemTaxIcms.Bc = Math.Round((((taxIcms.FixedPrice ?? 0) * item.Amount) + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                        break;
                                    case IcmsTaxBasisModeEnum.Margin:
                                    case IcmsTaxBasisModeEnum.OperationValue:
                                        // Example: Total 100, no shipping, taxes or discount, and
                                        // ReductionPercentual 20 give Bc 80. With no reduction, Bc
                                        // is 100. For CTe with a reduction, only the shipping
                                        // forms the base.
                                        if (taxIcms.ReductionPercentual > 0)
                                            invoiceItemTaxIcms.Bc = Math.Round((invoice.InvoiceModel != EnumInvoiceModel.CTe ? item.Total + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount : (ItemShippingValue ?? 0.00)) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                        else
                                            invoiceItemTaxIcms.Bc = Math.Round(item.Total + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                                        break;
                                    default:
                                        throw new FiscalValidationException("A Matriz Fiscal '" + taxIcms.Name + "' não possui Modalidade de Determinação da BC do ICMS configurada corretamente. Verifique.");
                                }

                                invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                                invoiceItemTaxIcms.Tax = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((taxIcms.Aliquote ?? 0.00) / 100.00), 2);
                                invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((invoiceItemTaxIcms.FcpAliquote ?? 0.00) / 100.00), 2);
                                // ReceiverIcms is the gap between the substitution and own rates
                                // applied to the reduced base: (18 − 12)% of 80 is 4.80.
                                // TaxExemptionValue is ExemptionAliquote percent of the same base.
                                invoiceItemTaxIcms.ReceiverIcms = Math.Round(((taxIcms.AliquoteSubstitution ?? 0.00) - (taxIcms.Aliquote ?? 0.00)) / 100.00 * (invoiceItemTaxIcms.Bc ?? 0.00), 2);
                                invoiceItemTaxIcms.TaxExemptionValue = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((taxIcms.ExemptionAliquote ?? 0.00) / 100.00), 2);
                                invoiceItemTaxIcms.ExemptionCode = (taxIcms.ExemptionCode ?? 0);
                            }
                            else
                            {
                                invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                            }
                            break;
                        case 30:
                            // CST 30 sets no own ICMS base on the line. It still requires both
                            // rates, so the own share can be deducted from ST.
                            if (taxIcms.Aliquote == null || taxIcms.Aliquote == 0)
                                throw new FiscalValidationException("Matriz Fiscal '" + taxIcms.Name + "' - Não possui valor de Aliquota");

                            if (taxIcms.AliquoteSubstitution == null || taxIcms.AliquoteSubstitution == 0)
                                throw new FiscalValidationException("Matriz Fiscal '" + taxIcms.Name + "' - Não possui valor de Aliquota de Substituição");

                            invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                            invoiceItemTaxIcms.IcmsSTTaxModeID = taxIcms.NfTaxIcmsSTModeID;
                            switch ((IcmsSTTaxBasisModeEnum)(taxIcms.NfTaxIcmsSTModeID ?? 1))
                            {
                                case IcmsSTTaxBasisModeEnum.Margin:
                                    invoiceItemTaxIcms.AliquotModality = taxIcms.AliquoteMode ?? 0;
                                    // The reduction applies only when ReductionPercentual is above
                                    // 0. For a null or 0 reduction the result equals multiplying
                                    // by a factor of 1.
                                    if (taxIcms.ReductionPercentual > 0)
                                        invoiceItemTaxIcms.BcST = Math.Round(((item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00))) * (1 + ((taxIcms.AliquoteMode ?? 0) / 100.00)), 2);
                                    else
                                        invoiceItemTaxIcms.BcST = Math.Round((item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 + ((taxIcms.AliquoteMode ?? 0) / 100.00)), 2);
                                    break;
                                case IcmsSTTaxBasisModeEnum.OperationValue:
                                    if (taxIcms.ReductionPercentual > 0)
                                        invoiceItemTaxIcms.BcST = Math.Round((item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                    else
                                        invoiceItemTaxIcms.BcST = Math.Round(item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                                    break;
                                case IcmsSTTaxBasisModeEnum.PositiveList:
                                case IcmsSTTaxBasisModeEnum.NegativeList:
                                case IcmsSTTaxBasisModeEnum.ListPrice:
                                case IcmsSTTaxBasisModeEnum.NeutralList:
                                case IcmsSTTaxBasisModeEnum.Tariff:
                                    invoiceItemTaxIcms.BcST = Math.Round((((taxIcms.FixedPrice ?? 0) * item.Amount) + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                    break;
                                default:
                                    throw new FiscalValidationException("A Matriz Fiscal '" + taxIcms.Name + "' não possui Modalidade de Determinação da BC do ICMS-ST configurada corretamente. Verifique.");
                            }

                            // The own ICMS to deduct is taken on the unreduced operation value,
                            // including shipping and general taxes, not on BcST.
                            double valorTotalIcmsSubst = Math.Round(item.Total + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                            // If item.Shipping is null, shipping counts as 0 in this sum.
                            invoiceItemTaxIcms.BasisDestinationCalculation = item.Value * item.Amount - item.Discount + (item.Shipping ?? 0.00);
                            // Example: BcST 140 at 18 percent gives 25.20, and valorTotalIcmsSubst
                            // 100 at 12 percent gives 12.00, so SubstituteTax ends at 13.20. The
                            // exemption value uses the same unreduced operation value.
                            invoiceItemTaxIcms.FcpST = Math.Round((invoiceItemTaxIcms.FcpAliquote ?? 0.00) * (invoiceItemTaxIcms.BcST ?? 0) / 100.00, 2);
                            invoiceItemTaxIcms.SubstituteTax = Math.Round((invoiceItemTaxIcms.BcST ?? 0) * ((taxIcms.AliquoteSubstitution ?? 0.00) / 100.00), 2);

                            double icmsProprio = Math.Round(valorTotalIcmsSubst * ((taxIcms.Aliquote ?? 0.00) / 100.00), 2);
                            invoiceItemTaxIcms.SubstituteTax = invoiceItemTaxIcms.SubstituteTax - icmsProprio;
                            invoiceItemTaxIcms.TaxExemptionValue = Math.Round(valorTotalIcmsSubst * ((taxIcms.ExemptionAliquote ?? 0.00) / 100.00), 2);
                            invoiceItemTaxIcms.ExemptionCode = (taxIcms.ExemptionCode ?? 0);
                            break;
                        case 40:
                            // Only a positive ExemptionAliquote produces an exemption value, for
                            // example an operation value of 200 at 7 percent gives 14.00. Bc and
                            // Tax stay unset.
                            if (taxIcms.ExemptionAliquote > 0)
                            {
                                double valorIsencao = Math.Round(item.Total + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                                invoiceItemTaxIcms.TaxExemptionValue = Math.Round(valorIsencao * ((taxIcms.ExemptionAliquote ?? 0.00) / 100.00), 2);
                                invoiceItemTaxIcms.ExemptionCode = (taxIcms.ExemptionCode ?? 0);
                            }
                            break;
                        case 51:
                            // All four own modes use the item total here, so even list-price modes
                            // ignore FixedPrice. GeneralTaxes are not added.
                            switch ((IcmsTaxBasisModeEnum)(taxIcms.NfTaxIcmsModeID ?? 1))
                            {
                                case IcmsTaxBasisModeEnum.ListPrice:
                                case IcmsTaxBasisModeEnum.MaxListPrice:
                                case IcmsTaxBasisModeEnum.Margin:
                                case IcmsTaxBasisModeEnum.OperationValue:
                                    if (taxIcms.ReductionPercentual > 0)
                                        invoiceItemTaxIcms.Bc = Math.Round((item.Total + (ItemShippingValue ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                    else
                                        invoiceItemTaxIcms.Bc = Math.Round(item.Total + (ItemShippingValue ?? 0.00) - item.Discount, 2);
                                    break;
                                default:
                                    throw new FiscalValidationException("A Matriz Fiscal '" + taxIcms.Name + "' não possui Modalidade de Determinação da BC do ICMS configurada corretamente. Verifique.");
                            }

                            invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                            // Deferral splits the ICMS into a charged part and a deferred part.
                            // Example: Bc 100, Aliquote 18 and DeferralAliquote 40 give Tax 10.80
                            // and DeferralValue 7.20, which sum to 18.00.
                            invoiceItemTaxIcms.Tax = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((taxIcms.Aliquote ?? 0.00) / 100.00) * (1 - ((taxIcms.DeferralAliquote ?? 0.00) / 100.00)), 2);
                            invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((invoiceItemTaxIcms.FcpAliquote ?? 0.00) / 100.00), 2);
                            invoiceItemTaxIcms.DeferralValue = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((taxIcms.Aliquote ?? 0.00) / 100.00) * ((taxIcms.DeferralAliquote ?? 0.00) / 100.00), 2);
                            invoiceItemTaxIcms.DeferralAliquote = taxIcms.DeferralAliquote ?? 0;
                            break;
                        case 53:
                            // Uses the same per-unit base as CST 2, but Tax holds the full
                            // single-phase amount and TaxSinglePhase the part not deferred.
                            // Example: Amount 50, Aliquote 1.2 and DeferralAliquote 25 give Tax
                            // 60.00, DeferralValue 15.00 and TaxSinglePhase 45.00.
                            invoiceItemTaxIcms.BcSinglePhase = Math.Round(item.Amount, 2);
                            invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                            invoiceItemTaxIcms.Tax = Math.Round((invoiceItemTaxIcms.BcSinglePhase ?? 0.00) * (taxIcms.Aliquote ?? 0.00), 2);
                            invoiceItemTaxIcms.DeferralAliquote = taxIcms.DeferralAliquote ?? 0;
                            invoiceItemTaxIcms.DeferralValue = Math.Round((invoiceItemTaxIcms.BcSinglePhase ?? 0.00) * (taxIcms.Aliquote ?? 0.00) * ((taxIcms.DeferralAliquote ?? 0.00) / 100.00), 2);
                            invoiceItemTaxIcms.TaxSinglePhase = Math.Round((invoiceItemTaxIcms.Tax ?? 0.00) - (invoiceItemTaxIcms.DeferralValue ?? 0.00), 2);
                            break;
                        // Handles ICMS already collected earlier in the chain. Two interstate
                        // consumer paths compute DIFAL and leave the switch early through break,
                        // which skips the retained-ST fields set after them.
                        case 60:
                        case 500:
                            // Two groups of destination StateIbgeCode values. Each group uses its
                            // own DIFAL formula below, and no code appears in both groups.
                            int[] difalStatesA = new int[] { 11, 22, 28, 33, 17 };
                            int[] difalStatesB = new int[] { 12, 27, 29, 52, 31, 15, 26, 41, 43 };
                            // Uses item.Shipping directly, so zeroing ItemShippingValue just below
                            // does not change this operation value.
                            double valorOperacao = item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount;

                            // && binds tighter than ||, so shipping is dropped when the billing
                            // address exists and is in another state, or for any NFCe or CFe. The
                            // zero holds for the rest of this item, including the DIFAL base,
                            // effective base, import and IBS steps.
                            if (invoice.BillingAddress != null && invoice.CompanyFatAddress.StateUF != invoice.BillingAddress.State || (invoice.InvoiceModel == EnumInvoiceModel.NFCe || invoice.InvoiceModel == EnumInvoiceModel.CFe))
                                ItemShippingValue = 0;

                            // The phase-in percentage depends on this date: today, or January 1 of
                            // the year encoded in a return access key. The key's characters at
                            // index 20–21 must parse to 55, and the characters at index 2–3 give
                            // the two-digit year. A shorter key or non-digits there throws.
                            DateTime referenceDate = DateTime.Today;
                            if (!string.IsNullOrEmpty(invoice.ReturnAccessKey) && int.Parse(invoice.ReturnAccessKey.Substring(20, 2)) == 55)
                                referenceDate = new DateTime(int.Parse(invoice.ReturnAccessKey.Substring(2, 2)) + 2000, 1, 1);

                            // This path is for contributor type 1, interstate NFe consumer sales,
                            // with the destination in either state group.
                            if (invoice.InvoiceModel == EnumInvoiceModel.NFe && invoice.IcmsContributorTypeID == 1 && invoice.CompanyFatAddress.StateUF != invoice.BillingAddress.State && invoice.IsConsumer == 1
                                && (Array.Exists(difalStatesA, x => x == invoice.BillingAddress.StateIbgeCode) || Array.Exists(difalStatesB, x => x == invoice.BillingAddress.StateIbgeCode)))
                            {
                                // InterStatePercentage steps through 40, 60, 80 and 100 as the
                                // reference date moves through successive years. The sender share
                                // used below is 100 minus this value.
                                invoiceItemTaxIcms.InterStatePercentage = 40;
                                if (referenceDate <= new DateTime(2016, 12, 31))
                                    invoiceItemTaxIcms.InterStatePercentage = 40;
                                else if (referenceDate <= new DateTime(2017, 12, 31))
                                    invoiceItemTaxIcms.InterStatePercentage = 60;
                                else if (referenceDate <= new DateTime(2018, 12, 31))
                                    invoiceItemTaxIcms.InterStatePercentage = 80;
                                else if (referenceDate >= new DateTime(2019, 1, 1))
                                    invoiceItemTaxIcms.InterStatePercentage = 100;

                                if (Array.Exists(difalStatesA, x => x == invoice.BillingAddress.StateIbgeCode))
                                {
                                    // Group A grosses the operation value up by the rate gap,
                                    // including FCP. Example: operation 100, AliquoteSubstitution
                                    // 18, FcpAliquote 2 and Aliquote 12 give a gap of 8, a base of
                                    // 100 / 0.92 = 108.70, ReceiverIcms 108.70 × 6% = 6.52 and Fcp
                                    // 2.17.
                                    double? difalAliquote = (((taxIcms.AliquoteSubstitution ?? 0.00) + invoiceItemTaxIcms.FcpAliquote) ?? 0.00) - taxIcms.Aliquote;
                                    invoiceItemTaxIcms.BasisDestinationCalculation = Math.Round(valorOperacao / (1 - (difalAliquote ?? 0.00) / 100.00), 2);
                                    invoiceItemTaxIcms.ReceiverIcms = Math.Round((invoiceItemTaxIcms.BasisDestinationCalculation ?? 0.00) * (((taxIcms.AliquoteSubstitution ?? 0.00) - (taxIcms.Aliquote ?? 0.00)) / 100.00), 2);
                                    invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.BasisDestinationCalculation ?? 0.00) * ((invoiceItemTaxIcms.FcpAliquote ?? 0.00) / 100.00), 2);
                                    invoiceItemTaxIcms.StateAliquote = Math.Round(taxIcms.AliquoteSubstitution ?? 0.00, 2);
                                    invoiceItemTaxIcms.InterStateAliquote = Math.Round(taxIcms.Aliquote ?? 0.00, 2);
                                    // With InterStatePercentage 100, SenderIcms is 0. At 80 it
                                    // would be a fifth of ReceiverIcms.
                                    invoiceItemTaxIcms.SenderIcms = Math.Round((invoiceItemTaxIcms.ReceiverIcms ?? 0.00) * ((100 - (invoiceItemTaxIcms.InterStatePercentage ?? 0.00)) / 100.00), 2);
                                }

                                if (Array.Exists(difalStatesB, x => x == invoice.BillingAddress.StateIbgeCode))
                                {
                                    // Group B removes the own ICMS from the operation value and
                                    // grosses the result up by the full destination rate. Example:
                                    // operation 100, Aliquote 12 and AliquoteSubstitution 18 give
                                    // a base of 88 / 0.82 = 107.32 and ReceiverIcms 107.32 × 18% −
                                    // 12 = 7.32.
                                    invoiceItemTaxIcms.BasisDestinationCalculation = Math.Round((valorOperacao - valorOperacao * ((taxIcms.Aliquote ?? 0.00) / 100.00)) / (1 - (taxIcms.AliquoteSubstitution ?? 0.00) / 100.00), 2);
                                    invoiceItemTaxIcms.ReceiverIcms = Math.Round((invoiceItemTaxIcms.BasisDestinationCalculation ?? 0.00) * ((taxIcms.AliquoteSubstitution ?? 0.00) / 100.00) - valorOperacao * ((taxIcms.Aliquote ?? 0.00) / 100.00), 2);
                                    invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.BasisDestinationCalculation ?? 0.00) * ((invoiceItemTaxIcms.FcpAliquote ?? 0.00) / 100.00), 2);
                                    invoiceItemTaxIcms.StateAliquote = Math.Round(taxIcms.AliquoteSubstitution ?? 0.00, 2);
                                    invoiceItemTaxIcms.InterStateAliquote = Math.Round(taxIcms.Aliquote ?? 0.00, 2);
                                    invoiceItemTaxIcms.SenderIcms = Math.Round((invoiceItemTaxIcms.ReceiverIcms ?? 0.00) * ((100 - (invoiceItemTaxIcms.InterStatePercentage ?? 0.00)) / 100.00), 2);
                                }
                                // Leaves the switch, so the retained and effective fields below
                                // are not set on this path.
                                break;
                            }

                            // This path is for contributor type 3, or for any contributor whose
                            // destination is outside both groups, on interstate NFe consumer
                            // sales.
                            if (invoice.InvoiceModel == EnumInvoiceModel.NFe
                                && (invoice.IcmsContributorTypeID == 3 || !(Array.Exists(difalStatesA, x => x == invoice.BillingAddress.StateIbgeCode) || Array.Exists(difalStatesB, x => x == invoice.BillingAddress.StateIbgeCode)))
                                && invoice.CompanyFatAddress.StateUF != invoice.BillingAddress.State && invoice.IsConsumer == 1)
                            {
                                // Writes to the matrix row itself, not to the line. The changed
                                // mode stays on that row in invoice.taxMatrix for later items and
                                // for callers after this method returns.
                                taxIcms.NfTaxIcmsModeID = 4;
                                invoiceItemTaxIcms.InterStatePercentage = 40;
                                if (referenceDate <= new DateTime(2016, 12, 31))
                                    invoiceItemTaxIcms.InterStatePercentage = 40;
                                else if (referenceDate <= new DateTime(2017, 12, 31))
                                    invoiceItemTaxIcms.InterStatePercentage = 60;
                                else if (referenceDate <= new DateTime(2018, 12, 31))
                                    invoiceItemTaxIcms.InterStatePercentage = 80;
                                else if (referenceDate >= new DateTime(2019, 1, 1))
                                    invoiceItemTaxIcms.InterStatePercentage = 100;

                                // A positive rate gives DIFAL on the plain operation value.
                                // Example: 100 at Aliquote 12 and AliquoteSubstitution 18 gives
                                // ReceiverIcms 6.00, and SenderIcms 0 at percentage 100.
                                if (taxIcms.Aliquote > 0)
                                {
                                    invoiceItemTaxIcms.BasisDestinationCalculation = Math.Round(valorOperacao, 2);
                                    invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                                    invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.BasisDestinationCalculation ?? 0.00) * ((invoiceItemTaxIcms.FcpAliquote ?? 0.00) / 100.00), 2);
                                    invoiceItemTaxIcms.ReceiverIcms = Math.Round(((taxIcms.AliquoteSubstitution ?? 0.00) - (taxIcms.Aliquote ?? 0.00)) / 100.00 * (invoiceItemTaxIcms.BasisDestinationCalculation ?? 0.00), 2);
                                    invoiceItemTaxIcms.StateAliquote = Math.Round(taxIcms.AliquoteSubstitution ?? 0.00, 2);
                                    invoiceItemTaxIcms.InterStateAliquote = Math.Round(taxIcms.Aliquote ?? 0.00, 2);
                                    invoiceItemTaxIcms.SenderIcms = Math.Round((invoiceItemTaxIcms.ReceiverIcms ?? 0.00) * ((100 - (invoiceItemTaxIcms.InterStatePercentage ?? 0.00)) / 100.00), 2);
                                }
                                else
                                {
                                    invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                                }
                                // Leaves the switch here as well. For contributor type 3 the DIFAL
                                // block after the switch still runs and may replace these values.
                                break;
                            }

                            // The non-DIFAL path copies retained values from the row. pST adds the
                            // FCP and own rates, for example 2 + 18 = 20. vFCPSTRet is FcpAliquote
                            // percent of BcRetained and is left unrounded.
                            invoiceItemTaxIcms.BcRetained = taxIcms.PricePreviouslyRetained ?? 0;
                            invoiceItemTaxIcms.pST = (invoiceItemTaxIcms.FcpAliquote ?? 0) + (taxIcms.Aliquote ?? 0);
                            // vICMSSTRet takes the row's FixedPrice, and SubstituteTax the row's
                            // stored SubstituteTax. Neither is computed from the item.
                            invoiceItemTaxIcms.vICMSSTRet = taxIcms.FixedPrice;
                            invoiceItemTaxIcms.SubstituteTax = taxIcms.SubstituteTax;
                            invoiceItemTaxIcms.vFCPSTRet = invoiceItemTaxIcms.BcRetained * ((invoiceItemTaxIcms.FcpAliquote ?? 0) / 100.00);

                            // Effective base and tax are filled only for NFe and cleared for other
                            // models. Example: Total 100, ItemShippingValue 0, Discount 0,
                            // EffectiveReductionPercentual 20 and EffectiveTaxAliquote 18 give
                            // EffectiveBc 80 and EffectiveTax 14.4, both unrounded.
                            if (invoice.InvoiceModel == EnumInvoiceModel.NFe)
                            {
                                invoiceItemTaxIcms.EffectiveBcReduction = taxIcms.EffectiveReductionPercentual ?? 0.00;
                                invoiceItemTaxIcms.EffectiveBc = (item.Total + ItemShippingValue - item.Discount) * (1 - invoiceItemTaxIcms.EffectiveBcReduction / 100);
                                invoiceItemTaxIcms.EffectiveTaxAliquote = taxIcms.EffectiveTaxAliquote ?? 0.00;
                                invoiceItemTaxIcms.EffectiveTax = invoiceItemTaxIcms.EffectiveBc * (invoiceItemTaxIcms.EffectiveTaxAliquote / 100);
                            }
                            else
                            {
                                invoiceItemTaxIcms.EffectiveBcReduction = null;
                                invoiceItemTaxIcms.EffectiveBc = null;
                                invoiceItemTaxIcms.EffectiveTaxAliquote = null;
                                invoiceItemTaxIcms.EffectiveTax = null;
                            }
                            break;
                        case 61:
                            // Retained single-phase ICMS uses the quantity as the base and
                            // Aliquote as a per-unit amount. For example, Amount 40 at 1.5 gives
                            // TaxRetained 60.00.
                            invoiceItemTaxIcms.BcSinglePhaseRetained = Math.Round(item.Amount, 2);
                            invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                            invoiceItemTaxIcms.TaxRetained = Math.Round((invoiceItemTaxIcms.BcSinglePhaseRetained ?? 0.00) * (taxIcms.Aliquote ?? 0.00), 2);
                            break;
                        case 70:
                            // CST 70 combines a reduced own base with ST. The ST base uses
                            // SubstReductionPercentual, while the own base uses
                            // ReductionPercentual.
                            if (taxIcms.Aliquote == null || taxIcms.Aliquote == 0)
                                throw new FiscalValidationException("Matriz Fiscal '" + taxIcms.Name + "' - Não possui valor de Aliquota");

                            if (taxIcms.AliquoteSubstitution == null || taxIcms.AliquoteSubstitution == 0)
                                throw new FiscalValidationException("Matriz Fiscal '" + taxIcms.Name + "' - Não possui valor de Aliquota de Substituição");

                            invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                            invoiceItemTaxIcms.IcmsSTTaxModeID = taxIcms.NfTaxIcmsSTModeID;
                            switch ((IcmsSTTaxBasisModeEnum)(taxIcms.NfTaxIcmsSTModeID ?? 1))
                            {
                                case IcmsSTTaxBasisModeEnum.Margin:
                                    invoiceItemTaxIcms.AliquotModality = taxIcms.AliquoteMode ?? 0;
                                    // Example: operation 100, SubstReductionPercentual 10 and
                                    // AliquoteMode 40 give 100 × 0.9 × 1.4 = 126.00.
                                    if ((taxIcms.SubstReductionPercentual ?? 0) > 0)
                                        invoiceItemTaxIcms.BcST = Math.Round(((item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.SubstReductionPercentual ?? 0) / 100.00))) * (1 + ((taxIcms.AliquoteMode ?? 0) / 100.00)), 2);
                                    else
                                        invoiceItemTaxIcms.BcST = Math.Round((item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 + ((taxIcms.AliquoteMode ?? 0) / 100.00)), 2);
                                    break;
                                case IcmsSTTaxBasisModeEnum.OperationValue:
                                    if ((taxIcms.SubstReductionPercentual ?? 0) > 0)
                                        invoiceItemTaxIcms.BcST = Math.Round((item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.SubstReductionPercentual ?? 0) / 100.00)), 2);
                                    else
                                        invoiceItemTaxIcms.BcST = Math.Round((item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 + ((taxIcms.AliquoteMode ?? 0) / 100.00)), 2);

                                    break;
                                case IcmsSTTaxBasisModeEnum.PositiveList:
                                case IcmsSTTaxBasisModeEnum.NegativeList:
                                case IcmsSTTaxBasisModeEnum.ListPrice:
                                case IcmsSTTaxBasisModeEnum.NeutralList:
                                case IcmsSTTaxBasisModeEnum.Tariff:
                                    // List-based ST modes price the item at FixedPrice per unit,
                                    // with the substitution reduction applied only when it is
                                    // positive.
                                    if ((taxIcms.SubstReductionPercentual ?? 0) > 0)
                                        invoiceItemTaxIcms.BcST = Math.Round((((taxIcms.FixedPrice ?? 0) * item.Amount) + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.SubstReductionPercentual ?? 0) / 100.00)), 2);
                                    else
                                        invoiceItemTaxIcms.BcST = Math.Round(((taxIcms.FixedPrice ?? 0) * item.Amount) + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                                    break;
                                default:
                                    throw new FiscalValidationException("A Matriz Fiscal '" + taxIcms.Name + "' não possui Modalidade de Determinação da BC do ICMS-ST configurada corretamente. Verifique.");
                            }

                            invoiceItemTaxIcms.FcpST = Math.Round((invoiceItemTaxIcms.FcpAliquote ?? 0.00) * (invoiceItemTaxIcms.BcST ?? 0) / 100.00, 2);
                            invoiceItemTaxIcms.SubstituteTax = Math.Round((invoiceItemTaxIcms.BcST ?? 0) * ((taxIcms.AliquoteSubstitution ?? 0.00) / 100.00), 2);

                            //icms itens
                            invoiceItemTaxIcms.IcmsTaxModeID = taxIcms.NfTaxIcmsModeID;
                            switch ((IcmsTaxBasisModeEnum)(taxIcms.NfTaxIcmsModeID ?? 1))
                            {
                                case IcmsTaxBasisModeEnum.ListPrice:
                                case IcmsTaxBasisModeEnum.MaxListPrice:
                                    // The list-price own base always applies the reduction factor;
                                    // a null reduction gives a factor of 1.
                                    invoiceItemTaxIcms.Bc = Math.Round((((taxIcms.FixedPrice ?? 0) * item.Amount) + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                    break;
                                case IcmsTaxBasisModeEnum.Margin:
                                case IcmsTaxBasisModeEnum.OperationValue:
                                    // Margin and operation modes leave GeneralTaxes out of the own
                                    // base, unlike BcST. Example: Total 100, no shipping or
                                    // discount, and ReductionPercentual 30 give Bc 70.
                                    if (taxIcms.ReductionPercentual > 0)
                                        invoiceItemTaxIcms.Bc = Math.Round(((item.Total + (ItemShippingValue ?? 0.00) - item.Discount) * (1 - (taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                    else
                                        invoiceItemTaxIcms.Bc = Math.Round((item.Total + (ItemShippingValue ?? 0.00) - item.Discount), 2);

                                    break;
                                default:
                                    throw new FiscalValidationException("A Matriz Fiscal '" + taxIcms.Name + "' não possui Modalidade de Determinação da BC do ICMS configurada corretamente. Verifique.");
                            }

                            if (invoice.CompanyFatAddress.StateUF == invoice.BillingAddress.State)
                                invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.FcpAliquote ?? 0.00) * (invoiceItemTaxIcms.Bc ?? 0.00) / 100.00, 2);

                            invoiceItemTaxIcms.Tax = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((taxIcms.Aliquote ?? 0.00) / 100.00), 2);
                            // Gives the net ST. Example: BcST 126 at 18% is 22.68 and the own Tax
                            // of 70 at 12% is 8.40, so SubstituteTax is 14.28. The exemption value
                            // uses the reduced own base.
                            invoiceItemTaxIcms.SubstituteTax = invoiceItemTaxIcms.SubstituteTax - invoiceItemTaxIcms.Tax;
                            invoiceItemTaxIcms.TaxExemptionValue = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((taxIcms.ExemptionAliquote ?? 0.00) / 100.00), 2);
                            invoiceItemTaxIcms.ExemptionCode = (taxIcms.ExemptionCode ?? 0);
                            break;
                        case 90:
                            // Everything except Aliq is skipped when Aliquote is null or not above
                            // 0. For CTe the base is the shipping alone.
                            if (taxIcms.Aliquote > 0)
                            {
                                // Example: Total 100, Shipping 10, Discount 10 and no reduction
                                // give Bc 100, and at 12 percent Tax 12.00 and, with
                                // AliquoteSubstitution 18, ReceiverIcms 6.00.
                                invoiceItemTaxIcms.Bc = Math.Round((invoice.InvoiceModel != EnumInvoiceModel.CTe ? item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount : (item.Shipping ?? 0.00)) * (1 - (taxIcms.ReductionPercentual ?? 0) / 100.00), 2);
                                invoiceItemTaxIcms.Tax = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((taxIcms.Aliquote ?? 0.00) / 100.00), 2);
                                invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((invoiceItemTaxIcms.FcpAliquote ?? 0.00) / 100.00), 2);
                                invoiceItemTaxIcms.ReceiverIcms = Math.Round(((taxIcms.AliquoteSubstitution ?? 0.00) - (taxIcms.Aliquote ?? 0.00)) / 100.00 * (invoiceItemTaxIcms.Bc ?? 0.00), 2);
                                invoiceItemTaxIcms.TaxExemptionValue = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * ((taxIcms.ExemptionAliquote ?? 0.00) / 100.00), 2);
                                invoiceItemTaxIcms.ExemptionCode = (taxIcms.ExemptionCode ?? 0);
                                invoiceItemTaxIcms.IcmsCred = (Math.Round((item_shipping_value * ((taxIcms.AliquoteCredIcms ?? 0.0) / 100)), 4));
                            }

                            invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                            break;
                        case 101: //Simples aliquota zero
                            // Only a credit is computed, rounded to four places. For example, an
                            // operation value of 200 at AliquoteCredIcms 1.25 gives IcmsCred 2.5.
                            // Aliq stays at the 0 set earlier outside CTe.
                            var operationValue = Math.Round(item.Total + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                            invoiceItemTaxIcms.AliqCred = taxIcms.AliquoteCredIcms;
                            invoiceItemTaxIcms.IcmsCred = (Math.Round((operationValue * ((taxIcms.AliquoteCredIcms ?? 0.0) / 100)), 4));
                            break;
                        case 201:
                        case 202:
                        case 203:
                            // CSTs 201 to 203 share the ST base rules and both rate checks. Only
                            // 201 adds a credit below.
                            if (taxIcms.Aliquote == null || taxIcms.Aliquote == 0)
                                throw new FiscalValidationException("Matriz Fiscal '" + taxIcms.Name + "' - Não possui valor de Aliquota");

                            if (taxIcms.AliquoteSubstitution == null || taxIcms.AliquoteSubstitution == 0)
                                throw new FiscalValidationException("Matriz Fiscal '" + taxIcms.Name + "' - Não possui valor de Aliquota de Substituição");

                            switch ((IcmsSTTaxBasisModeEnum)(taxIcms.NfTaxIcmsSTModeID ?? 1))
                            {
                                case IcmsSTTaxBasisModeEnum.Margin:
                                    invoiceItemTaxIcms.AliquotModality = taxIcms.AliquoteMode ?? 0;
                                    // Margin and list modes reduce by ReductionPercentual here,
                                    // while OperationValue uses SubstReductionPercentual.
                                    if (taxIcms.ReductionPercentual > 0)
                                        invoiceItemTaxIcms.BcST = Math.Round(((item.Total + (item.Shipping ?? 0.0) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00))) * (1 + ((taxIcms.AliquoteMode ?? 0) / 100.00)), 2);
                                    else
                                        invoiceItemTaxIcms.BcST = Math.Round((item.Total + (item.Shipping ?? 0.0) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 + ((taxIcms.AliquoteMode ?? 0) / 100.00)), 2);
                                    break;
                                case IcmsSTTaxBasisModeEnum.OperationValue:
                                    if (taxIcms.SubstReductionPercentual > 0)
                                        invoiceItemTaxIcms.BcST = Math.Round((item.Total + (item.Shipping ?? 0.0) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.SubstReductionPercentual ?? 0) / 100.00)), 2);
                                    else
                                        invoiceItemTaxIcms.BcST = Math.Round((item.Total + (item.Shipping ?? 0.0) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 + ((taxIcms.AliquoteMode ?? 0) / 100.00)), 2);
                                    break;
                                case IcmsSTTaxBasisModeEnum.PositiveList:
                                case IcmsSTTaxBasisModeEnum.NegativeList:
                                case IcmsSTTaxBasisModeEnum.ListPrice:
                                case IcmsSTTaxBasisModeEnum.NeutralList:
                                case IcmsSTTaxBasisModeEnum.Tariff:
                                    if (taxIcms.ReductionPercentual > 0)
                                        invoiceItemTaxIcms.BcST = Math.Round((((taxIcms.FixedPrice ?? 0) * item.Amount) + (item.Shipping ?? 0.0) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                    else
                                        invoiceItemTaxIcms.BcST = Math.Round(((taxIcms.FixedPrice ?? 0) * item.Amount) + (item.Shipping ?? 0.0) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                                    break;
                                default:
                                    throw new FiscalValidationException("A Matriz Fiscal '" + taxIcms.Name + "' não possui Modalidade de Determinação da BC do ICMS ST configurada corretamente. Verifique.");
                            }

                            // The own value used for the credit and the ST deduction. It uses
                            // ItemShippingValue, while BcST used item.Shipping.
                            var valorTotalICMSST = Math.Round(item.Total + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);

                            invoiceItemTaxIcms.FcpST = Math.Round(((invoiceItemTaxIcms.BcST ?? 0) * ((invoiceItemTaxIcms.FcpAliquote ?? 0.00) / 100.00)) ,2);
                            invoiceItemTaxIcms.SubstituteTax = Math.Round(((invoiceItemTaxIcms.BcST ?? 0) * ((taxIcms.AliquoteSubstitution ?? 0.00) / 100.00)), 2);

                            int cstCode = 0;
                            // Reparses the CST so that only 201 gets a credit. TryParse succeeds
                            // here because int.Parse already read the same text before the switch.
                            int.TryParse(taxIcms.TaxCstCode, out cstCode);
                            if (cstCode == 201)
                            {
                                invoiceItemTaxIcms.AliqCred = taxIcms.AliquoteCredIcms;
                                // Example: a value of 300 at AliquoteCredIcms 2 gives IcmsCred 6.
                                invoiceItemTaxIcms.IcmsCred = (Math.Round((valorTotalICMSST * ((taxIcms.AliquoteCredIcms ?? 0.0) / 100)), 4));
                            }

                            invoiceItemTaxIcms.Aliq = (taxIcms.Aliquote ?? 0);
                            // Net ST is the gross ST less the own rate on valorTotalICMSST, for
                            // example 25.20 − 12.00 = 13.20.
                            invoiceItemTaxIcms.SubstituteTax = (invoiceItemTaxIcms.SubstituteTax - Math.Round((valorTotalICMSST) * (taxIcms.Aliquote ?? 0.00) / 100, 2));
                            // The destination base is rewritten to value × amount − discount +
                            // shipping unless the ST mode is 6; in that case it keeps the value
                            // set before the switch.
                            if ((taxIcms.NfTaxIcmsSTModeID ?? 1) != 6)
                                invoiceItemTaxIcms.BasisDestinationCalculation = item.Value * item.Amount - item.Discount + (item.Shipping ?? 0.00);
                            break;
                        case 900:
                            invoiceItemTaxIcms.Aliq = taxIcms.Aliquote;
                            // Clears SubstituteTax so the path without ST reports none. The ST
                            // path sets it again.
                            invoiceItemTaxIcms.SubstituteTax = null;

                            // CST 900 requires the own mode to be set, unlike the other cases,
                            // which cast a null mode from 1.
                            if (taxIcms.NfTaxIcmsModeID == null)
                                throw new FiscalValidationException("A Matriz Fiscal '" + taxIcms.Name + "' não possui Modalidade de Determinação da BC do ICMS configurada corretamente. Verifique.");

                            // No ST mode, null or 0, means the line carries own ICMS only.
                            if (taxIcms.NfTaxIcmsSTModeID == null || taxIcms.NfTaxIcmsSTModeID == 0)
                            {
                                switch ((IcmsTaxBasisModeEnum)(taxIcms.NfTaxIcmsModeID ?? 1))
                                {
                                    case IcmsTaxBasisModeEnum.ListPrice:
                                    case IcmsTaxBasisModeEnum.MaxListPrice:
                                        if (taxIcms.ReductionPercentual > 0)
                                            invoiceItemTaxIcms.Bc = Math.Round((((taxIcms.FixedPrice ?? 0) * item.Amount) + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                        else
                                            invoiceItemTaxIcms.Bc = Math.Round((((taxIcms.FixedPrice ?? 0) * item.Amount) + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount), 2);
                                        break;
                                    case IcmsTaxBasisModeEnum.Margin:
                                    case IcmsTaxBasisModeEnum.OperationValue:
                                        if (taxIcms.ReductionPercentual > 0)
                                            invoiceItemTaxIcms.Bc = Math.Round((item.Total + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                        else
                                            invoiceItemTaxIcms.Bc = Math.Round((item.Total + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount), 2);
                                        break;
                                    default:
                                        throw new FiscalValidationException("A Matriz Fiscal '" + taxIcms.Name + "' não possui Modalidade de Determinação da BC do ICMS configurada corretamente. Verifique.");
                                }

                                // Tax includes FCP in the rate. Bc 100 with Aliquote 18 and
                                // FcpAliquote 2 gives 20.00, and Fcp itself is not set on this
                                // path.
                                invoiceItemTaxIcms.Tax = Math.Round((invoiceItemTaxIcms.Bc ?? 0.00) * (((taxIcms.Aliquote ?? 0.00) + (invoiceItemTaxIcms.FcpAliquote ?? 0.00)) / 100.00), 2);
                            }
                            else
                            {
                                //Cálculo de item tributado com substituição tributária
                                if (taxIcms.AliquoteSubstitution == null || taxIcms.AliquoteSubstitution == 0)
                                    throw new FiscalValidationException("Matriz Fiscal '" + taxIcms.Name + "' - Não possui valor de Aliquota de Substituição");

                                switch ((IcmsSTTaxBasisModeEnum)(taxIcms.NfTaxIcmsSTModeID ?? 1))
                                {
                                    case IcmsSTTaxBasisModeEnum.Margin:
                                        invoiceItemTaxIcms.AliquotModality = taxIcms.AliquoteMode ?? 0;
                                        if (taxIcms.ReductionPercentual > 0)
                                            invoiceItemTaxIcms.BcST = Math.Round(((item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00))) * (1 + ((taxIcms.AliquoteMode ?? 0) / 100.00)), 2);
                                        else
                                            invoiceItemTaxIcms.BcST = Math.Round((item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 + ((taxIcms.AliquoteMode ?? 0) / 100.00)), 2);
                                        break;
                                    case IcmsSTTaxBasisModeEnum.OperationValue:
                                        if (taxIcms.ReductionPercentual > 0)
                                            invoiceItemTaxIcms.BcST = Math.Round((item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                        else
                                            invoiceItemTaxIcms.BcST = Math.Round(item.Total + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                                        break;
                                    case IcmsSTTaxBasisModeEnum.PositiveList:
                                    case IcmsSTTaxBasisModeEnum.NegativeList:
                                    case IcmsSTTaxBasisModeEnum.ListPrice:
                                    case IcmsSTTaxBasisModeEnum.NeutralList:
                                    case IcmsSTTaxBasisModeEnum.Tariff:
                                        // List-based ST modes need a nonzero FixedPrice here; the
                                        // other CSTs accept a null price and use 0.
                                        if (taxIcms.FixedPrice == null || taxIcms.FixedPrice == 0)
                                            throw new FiscalValidationException("Matriz Fiscal '" + taxIcms.Name + "' - Modalidade selecionada precisa de preço fixo");

                                        if (taxIcms.ReductionPercentual > 0)
                                            invoiceItemTaxIcms.BcST = Math.Round((((taxIcms.FixedPrice ?? 0) * item.Amount) + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount) * (1 - ((taxIcms.ReductionPercentual ?? 0) / 100.00)), 2);
                                        else
                                            invoiceItemTaxIcms.BcST = Math.Round(((taxIcms.FixedPrice ?? 0) * item.Amount) + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);
                                        break;
                                    default:
                                        throw new FiscalValidationException("A Matriz Fiscal '" + taxIcms.Name + "' não possui Modalidade de Determinação da BC do ICMS-ST configurada corretamente. Verifique.");
                                }

                                // The own ICMS to deduct includes the IPI computed earlier for
                                // this item, so the IPI step must run before ICMS. Example:
                                // operation 100 plus IPI 10 at 12 percent gives 13.20.
                                var valorTotalICMSSTComIpi = Math.Round(item.Total + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) + (itemTaxIPI?.Tax ?? 0.00) - item.Discount, 2);

                                // Gross ST adds the FCP rate. BcST 140 at 18 + 2 percent gives
                                // 28.00; less 13.20 that leaves SubstituteTax at 14.80. Fcp is
                                // then 2.80 on BcST.
                                invoiceItemTaxIcms.SubstituteTax = Math.Round((invoiceItemTaxIcms.BcST ?? 0) * (((taxIcms.AliquoteSubstitution ?? 0.00) + (invoiceItemTaxIcms.FcpAliquote ?? 0.00)) / 100.00), 2);

                                var calculoIcms = Math.Round(valorTotalICMSSTComIpi * ((taxIcms.Aliquote ?? 0.00) / 100.00), 2);
                                invoiceItemTaxIcms.SubstituteTax = (invoiceItemTaxIcms.SubstituteTax - calculoIcms);
                                invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.FcpAliquote ?? 0.00) * (invoiceItemTaxIcms.BcST ?? 0) / 100.00, 2);
                            }

                            // Every CST 900 line gets a credit on the operation value, with or
                            // without ST.
                            var valorTotalIcmsST = Math.Round(item.Total + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) - item.Discount, 2);

                            invoiceItemTaxIcms.AliqCred = taxIcms.AliquoteCredIcms;
                            invoiceItemTaxIcms.IcmsCred = (Math.Round((valorTotalIcmsST * ((taxIcms.AliquoteCredIcms ?? 0.0) / 100)), 4));
                            break;
                        case 41:
                        case 50:
                        case 52:
                        case 102:
                        case 103:
                        case 300:
                        case 400:
                        default:
                            break;
                    }

                    // DIFAL for contributor type 3 on interstate NFe consumer sales, skipped for
                    // the CSTs listed. It runs after the switch, so it can overwrite rates and
                    // shares set by a case, including the 60/500 path that left the switch early.
                    int[] cstWithoutDifal = new int[] { 40, 41, 53, 101, 102, 103, 300, 400 };
                    if (invoice.InvoiceModel == EnumInvoiceModel.NFe && invoice.IcmsContributorTypeID == 3 && invoice.CompanyFatAddress.StateUF != invoice.BillingAddress.State && invoice.IsConsumer == 1 && !cstWithoutDifal.Contains(taxIcmsCst))
                    {
                        string[] statesSouthSoutheast = new string[] { "RS", "SC", "PR", "SP", "MG", "RJ" };
                        invoiceItemTaxIcms.InterStateAliquote = 0;
                        // The interstate rate is 4 when the item's CstDigit is set and is not 0,
                        // 4, 5, 6 or 7. Otherwise it is 7 when the issuer is in one of these six
                        // states and the buyer is not, and 12 in all remaining cases.
                        if (item.CstDigit.HasValue && item.CstDigit != 0 && item.CstDigit != 4 && item.CstDigit != 5 && item.CstDigit != 6 && item.CstDigit != 7)
                            invoiceItemTaxIcms.InterStateAliquote = 4;
                        else if (statesSouthSoutheast.Contains(invoice.CompanyFatAddress.StateUF) && !statesSouthSoutheast.Contains(invoice.BillingAddress.State))
                            invoiceItemTaxIcms.InterStateAliquote = 7;
                        else
                            invoiceItemTaxIcms.InterStateAliquote = 12;

                        string[] cstReturnDate = new string[] { "102", "103", "400", "900" };
                        DateTime difalReferenceDate = DateTime.Today;
                        // The return key sets the reference date only for these CSTs. The line's
                        // Cst is compared as text, so a Cst of 102 matches "102". The same
                        // key-format rules apply as in the 60/500 case.
                        if (!string.IsNullOrEmpty(invoice.ReturnAccessKey) && cstReturnDate.Contains(invoiceItemTaxIcms.Cst.ToString()) && int.Parse(invoice.ReturnAccessKey.Substring(20, 2)) == 55)
                            difalReferenceDate = new DateTime(int.Parse(invoice.ReturnAccessKey.Substring(2, 2)) + 2000, 1, 1);

                        // The same 40, 60, 80, 100 percentage steps as in the 60/500 case, driven
                        // by this block's own reference date.
                        invoiceItemTaxIcms.InterStatePercentage = 40;
                        if (difalReferenceDate <= new DateTime(2016, 12, 31))
                            invoiceItemTaxIcms.InterStatePercentage = 40;
                        else if (difalReferenceDate <= new DateTime(2017, 12, 31))
                            invoiceItemTaxIcms.InterStatePercentage = 60;
                        else if (difalReferenceDate <= new DateTime(2018, 12, 31))
                            invoiceItemTaxIcms.InterStatePercentage = 80;
                        else if (difalReferenceDate >= new DateTime(2019, 1, 1))
                            invoiceItemTaxIcms.InterStatePercentage = 100;

                        // Adds this item's ItemShippingValue to the destination base; for 60/500
                        // it may have been set to 0 earlier. Example: 140 + 10 = 150.
                        double baseDifal = ((invoiceItemTaxIcms.BasisDestinationCalculation ?? 0.00) + ItemShippingValue) ?? 0.00;

                        // For CRT 1 or 4, the computed interstate rate stays and the state rate is
                        // the row's Aliquote. For 60/500, the state rate and shares from the
                        // switch are kept and only Fcp is replaced. Example: base 100, Aliquote
                        // 18, interstate 12 and percentage 100 give difal 6.00, ReceiverIcms 6.00
                        // and SenderIcms 0.
                        if (invoice.CompanyCrt == 1 || invoice.CompanyCrt == 4)
                        {
                            if (taxIcmsCst != 60 && taxIcmsCst != 500)
                                invoiceItemTaxIcms.StateAliquote = taxIcms.Aliquote ?? 0.00;

                            double difal = Math.Round(baseDifal * ((taxIcms.Aliquote ?? 0.00) / 100.00 - (invoiceItemTaxIcms.InterStateAliquote ?? 0.00) / 100.00), 2);

                            if (taxIcmsCst != 60 && taxIcmsCst != 500)
                            {
                                invoiceItemTaxIcms.ReceiverIcms = Math.Round(difal * ((invoiceItemTaxIcms.InterStatePercentage ?? 0.00) / 100.00), 2);
                                invoiceItemTaxIcms.SenderIcms = Math.Round(difal * ((100 - (invoiceItemTaxIcms.InterStatePercentage ?? 0.00)) / 100.00), 2);
                            }

                            // CST 10 keeps the intra-state Fcp from the switch.
                            if (taxIcmsCst != 10)
                                invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.FcpAliquote ?? 0.00) * baseDifal / 100.00, 2);
                        }
                        else
                        {
                            // Other CRTs replace the interstate rate just computed with the row's
                            // Aliquote and use AliquoteSubstitution as the state rate. Example:
                            // base 100, rates 18 and 12 and percentage 80 give difal 6.00,
                            // ReceiverIcms 4.80 and SenderIcms 1.20.
                            invoiceItemTaxIcms.StateAliquote = taxIcms.AliquoteSubstitution ?? 0.00;
                            invoiceItemTaxIcms.InterStateAliquote = taxIcms.Aliquote ?? 0.00;

                            double difal = Math.Round(baseDifal * ((taxIcms.AliquoteSubstitution ?? 0.00) / 100.00 - (invoiceItemTaxIcms.InterStateAliquote ?? 0.00) / 100.00), 2);

                            invoiceItemTaxIcms.ReceiverIcms = Math.Round(difal * ((invoiceItemTaxIcms.InterStatePercentage ?? 0.00) / 100.00), 2);
                            invoiceItemTaxIcms.SenderIcms = Math.Round(difal * ((100 - (invoiceItemTaxIcms.InterStatePercentage ?? 0.00)) / 100.00), 2);

                            if (taxIcmsCst != 10)
                                invoiceItemTaxIcms.Fcp = Math.Round((invoiceItemTaxIcms.FcpAliquote ?? 0.00) * baseDifal / 100.00, 2);
                        }
                    }

                    // The ICMS line is added only when a row matched. PIS, COFINS and the import
                    // step look it up by TaxTributeID.
                    item.InvoiceItemTaxList.Add(invoiceItemTaxIcms);
                }

                var taxPis = taxMatrixList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.PIS).OrderByDescending(x => x.GetScore()).FirstOrDefault();
                if (taxPis != null)
                {
                    InvoiceItemTax itemTaxPis = new InvoiceItemTax(taxPis);
                    // Only the PIS line gets InvoiceItemID set here.
                    itemTaxPis.InvoiceItemID = item.InvoiceItemID;

                    // Falls back to the gross operation value when there is no ICMS line or its Bc
                    // is null or 0, as on CST 40 or 101 lines.
                    var icmsTax = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS);            
                    double bcIcms = icmsTax?.Bc ?? 0.00;
                    if (bcIcms == 0.00)
                    {
                        bcIcms = item.Total - item.Discount + (item.Shipping ?? 0) + (item.GeneralTaxes ?? 0); 
                    }
                    // This first estimate is replaced whenever a tribute 1 line exists. It only
                    // survives when no tribute 1 rule matched, and then taxIcms is null and the
                    // estimate is 0.
                    double icmsValue = Math.Round((bcIcms ) * ((taxIcms?.Aliquote ?? 0.00) / 100.00), 2);
                   
                    // A positive SubstituteTax takes precedence over Tax as the amount to remove.
                    // Otherwise Tax is used, with null read as 0.
                    var icms = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS);

                    if (icms != null)
                    {
                        if (icms.SubstituteTax != null && icms.SubstituteTax>0)
                        {
                            icmsValue = icms.SubstituteTax ?? 0.0;
                        }
                        else
                        {
                            icmsValue = icms.Tax ?? 0.0;
                        }
                    }


                    // int.Parse throws on a non-numeric CST. Only CSTs 1, 2, 3, 98 and 99 get
                    // values; other CSTs are still added with what the constructor set. Example:
                    // ICMS Bc 100 and Tax 18 give a PIS Bc of 82, and at 1.65 percent, Tax 1.35.
                    // Bc is not rounded.
                    switch (int.Parse(taxPis.TaxCstCode))
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 98:
                        case 99:
                            itemTaxPis.Bc = bcIcms - icmsValue;
                            itemTaxPis.Aliq = taxPis.Aliquote;
                            itemTaxPis.Tax = Math.Round((itemTaxPis.Bc ?? 0) * ((taxPis.Aliquote ?? 0.00) / 100.00), 2);
                            break;
                        default:
                            break;
                    }

                    item.InvoiceItemTaxList.Add(itemTaxPis);
                }

                // Uses the same base rule as PIS. For example, Bc 82 at 7.6 percent gives 6.23.
                var taxCofins = taxMatrixList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.COFINS).OrderByDescending(x => x.GetScore()).FirstOrDefault();
                if (taxCofins != null)
                {
                    InvoiceItemTax itemTaxCofins = new InvoiceItemTax(taxCofins);

                    var icmsTax = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS);
                    double bcIcms = icmsTax?.Bc ?? 0.00;
                    if (bcIcms == 0.00)
                    {
                        bcIcms = item.Total - item.Discount + (item.Shipping ?? 0) + (item.GeneralTaxes ?? 0);
                    }
                    double icmsValue = Math.Round((bcIcms) * ((taxIcms?.Aliquote ?? 0.00) / 100.00), 2);

                    var icms = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS);

                    if (icms != null)
                    {
                        if (icms.SubstituteTax != null && icms.SubstituteTax > 0)
                        {
                            icmsValue = icms.SubstituteTax ?? 0.0;
                        }
                        else
                        {
                            icmsValue = icms.Tax ?? 0.0;
                        }
                    }

                    switch (int.Parse(taxCofins.TaxCstCode))
                    {
                        case 1:
                        case 2:
                        case 3:
                        case 98:
                        case 99:
                            itemTaxCofins.Bc = bcIcms - icmsValue;
                            itemTaxCofins.Aliq = taxCofins.Aliquote;
                            itemTaxCofins.Tax = Math.Round((itemTaxCofins.Bc ?? 0) * ((taxCofins.Aliquote ?? 0.00) / 100.00), 2);
                            break;
                        default:
                            break;
                    }

                    item.InvoiceItemTaxList.Add(itemTaxCofins);
                }


                // These lines are for service items only, each taxed on Total − Discount.
                if (item.IsService == 1)
                {
                    // IRPJ is added only when RegimeGate.Applies returns true for the company's
                    // CRT with this key.
                    if (RegimeGate.Applies(invoice.CompanyCrt, "TaxCalculation.CalculateIrpj"))
                    {
                        var taxIrpj = taxMatrixList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.IRPJ).OrderByDescending(x => x.GetScore()).FirstOrDefault();

                        if (taxIrpj != null)
                        {
                            InvoiceItemTax itemTaxIrpj = new InvoiceItemTax(taxIrpj)
                            {
                                Aliq = taxIrpj.Aliquote,
                                Bc = item.Total - item.Discount,
                                Tax = Math.Round((item.Total - item.Discount) * ((taxIrpj.Aliquote ?? 0.00) / 100.00), 2)
                            };

                            item.InvoiceItemTaxList.Add(itemTaxIrpj);
                        }
                    }
                    
                    // CSLL is gated directly on CRT 1 or 4 rather than through RegimeGate.
                    // Example: a base of 1000 at 1 percent gives 10.00.
                    if (invoice.CompanyCrt == 1 || invoice.CompanyCrt == 4)
                    {
                        var taxCsll = taxMatrixList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.CSLL).OrderByDescending(x => x.GetScore()).FirstOrDefault();
                        if (taxCsll != null)
                        {
                            InvoiceItemTax itemTaxCsll = new InvoiceItemTax(taxCsll)
                            {
                                Aliq = taxCsll.Aliquote,
                                Bc = item.Total - item.Discount,
                                Tax = Math.Round((item.Total - item.Discount) * ((taxCsll.Aliquote ?? 0.00) / 100.00), 2)
                            };

                            item.InvoiceItemTaxList.Add(itemTaxCsll);
                        }
                    }

                    // INSS uses the same gate check as IRPJ, with its own key.
                    if (RegimeGate.Applies(invoice.CompanyCrt, "TaxCalculation.CalculateInss"))
                    {
                        var taxIns = taxMatrixList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.INSS).OrderByDescending(x => x.GetScore()).FirstOrDefault();
                        if (taxIns != null)
                        {
                            InvoiceItemTax itemTaxIns = new InvoiceItemTax(taxIns)
                            {
                                Aliq = taxIns.Aliquote,
                                Bc = item.Total - item.Discount,
                                Tax = Math.Round((item.Total - item.Discount) * ((taxIns.Aliquote ?? 0.00) / 100.00), 2)
                            };

                            item.InvoiceItemTaxList.Add(itemTaxIns);
                        }
                    }
                }

                // The IsExterior test sits inside the filter, so a domestic invoice never gets an
                // II line and its ICMS lines are not rewritten.
                var taxIi = taxMatrixList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.II && invoice.IsExterior).OrderByDescending(x => x.GetScore()).FirstOrDefault();

                if (taxIi != null)
                {
                    InvoiceItemTax itemTaxII = new InvoiceItemTax(taxIi);
                    itemTaxII.Aliq = taxIi.Aliquote;
                    // The II base adds insurance to the gross value. Example: Total 1000, Shipping
                    // 100, Insurance 20 and no taxes or discount give 1120, and at 10 percent, Tax
                    // 112.00.
                    itemTaxII.Bc = item.Total - item.Discount + (item.Shipping ?? 0.00) + (item.GeneralTaxes ?? 0.00) + (item.Insurance ?? 0.00);
                    itemTaxII.Tax = Math.Round(((itemTaxII.Bc ?? 0.00) * ((itemTaxII.Aliq ?? 0.00) / 100.00)), 2);
                    itemTaxII.vDespAdu = item.ImportCustomsExpenses ?? 0.0;
                    // When import data exists, a non-empty ImportAFRMM on the first entry replaces
                    // the customs expenses. double.Parse uses the current culture and throws on
                    // text it cannot read.
                    if (item.ItemImport != null && item.ItemImport.Count > 0)
                        itemTaxII.vDespAdu = !String.IsNullOrEmpty(item.ItemImport[0].ImportAFRMM) ? double.Parse(item.ItemImport[0].ImportAFRMM) : item.ImportCustomsExpenses ?? 0.0; 
                    itemTaxII.vIOF = item.ImportIOF;
                    item.InvoiceItemTaxList.Add(itemTaxII);

                    // These totals include the II line just added. Sum skips null Tax values.
                    var taxIITotal = item.InvoiceItemTaxList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.II).ToList().Sum(x => x.Tax);
                    var taxIPITotal = item.InvoiceItemTaxList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.IPI).ToList().Sum(x => x.Tax);
                    var taxPISTotal = item.InvoiceItemTaxList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.PIS).ToList().Sum(x => x.Tax);
                    var taxCONFINSTotal = item.InvoiceItemTaxList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.COFINS).ToList().Sum(x => x.Tax);

                    // Each ICMS line is rebuilt from the customs value plus these taxes, grossed
                    // up so that ICMS is part of its own base. Example: 1000 with no added taxes
                    // at Aliq 18 gives Bc 1219.51 and Tax 219.51. With Aliq 0, Bc is the plain
                    // total and Tax is 0.
                    item.InvoiceItemTaxList.Where(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS).ToList().ForEach(x =>
                    {
                        var valueAduana = Math.Round(item.Total + (ItemShippingValue ?? 0.00) + (item.GeneralTaxes ?? 0.00) + (item.Insurance ?? 0.00) + (itemTaxII.vDespAdu ?? 0.00) - item.Discount, 2);
                        var valueToac = valueAduana + ((taxIITotal + taxIPITotal + taxPISTotal + taxCONFINSTotal) ?? 0.00);

                        x.Bc = Math.Round((valueToac) / (1 - ((x.Aliq ?? 0.00) / 100.00)), 2);
                        x.Tax = Math.Round(((valueToac) / (1 - ((x.Aliq ?? 0.00) / 100.00))) * ((x.Aliq ?? 0.00) / 100.00), 2);
                    });
                }

                // Adds one IBS line per item, with tribute ID 10, zero rates and only a base. Its
                // code comes from the best consumption row, else from the item's own
                // classification, else from the fallback constant.
                if (invoice.InApplyIBSCBS == true)
                {
                    const string FALLBACK_CLASS_TRIB = "000001";

                    if (TaxMatrixConsumptionList != null && TaxMatrixConsumptionList.Any())
                    {
                        // The highest GetScore wins; on a tie, the earlier row in the filtered
                        // list wins.
                        var taxMatrixConsumption = TaxMatrixConsumptionList
                            .OrderByDescending(x => x.GetScore())
                            .FirstOrDefault();

                        if (taxMatrixConsumption != null)
                        {
                            // Throws FiscalValidationException if the row's code does not start
                            // with three digits, which aborts the whole calculation.
                            int cstFromClassTrib = ParseCstFromClassTrib(
                                taxMatrixConsumption.TaxClassificationCode,
                                "IBS (matriz de consumo)");

                            string classTribFromMatrix = taxMatrixConsumption.TaxClassificationCode;

                            // The base is the operation value with ItemShippingValue, or the
                            // shipping alone for CTe. For example, Total 100, shipping 10 and
                            // Discount 10 give 100. An empty original code gives CstOriginal 0 and
                            // keeps the empty text; a null one gives CstOriginal 0 and the
                            // fallback text.
                            InvoiceItemTax itemTaxII = new InvoiceItemTax()
                            {
                                TaxTributeID = 10,
                                Aliq = 0.00,
                                DeferralAliquote = 0.00,
                                AliquoteSubstitution = 0.00,
                                Bc = Math.Round(
                                    invoice.InvoiceModel != EnumInvoiceModel.CTe
                                        ? item.Total + (ItemShippingValue ?? 0.00)
                                        + (item.GeneralTaxes ?? 0.00) - item.Discount
                                        : (ItemShippingValue ?? 0.00), 2),
                                Cst = cstFromClassTrib,
                                TaxClassificationCode = classTribFromMatrix,
                                Name = EnumTaxTribute.IBS.ToString(),
                                CstOriginal = !string.IsNullOrEmpty(taxMatrixConsumption.OriginalTaxClassificationCode)
                                    ? ParseCstFromClassTrib(taxMatrixConsumption.OriginalTaxClassificationCode, "IBS (cClassTrib original)")
                                    : 0,
                                TaxClassificationOriginalCode = taxMatrixConsumption.OriginalTaxClassificationCode ?? FALLBACK_CLASS_TRIB
                            };

                            item.InvoiceItemTaxList.Add(itemTaxII);
                        }
                    }
                    else if (!string.IsNullOrEmpty(item.TaxClassificationCode) && item.TaxClassificationID > 0)
                    {
                        // Writes the fallback back to the item when it has no original code, so
                        // the item keeps it after this call.
                        item.OriginalTaxClassificationCode = item.OriginalTaxClassificationCode ?? FALLBACK_CLASS_TRIB;

                        // The item's own code and original code must each start with three digits,
                        // or the parse throws.
                        InvoiceItemTax itemTaxII = new InvoiceItemTax()
                        {
                            TaxTributeID = 10,
                            Aliq = 0.00,
                            DeferralAliquote = 0.00,
                            AliquoteSubstitution = 0.00,
                            Bc = Math.Round(
                                invoice.InvoiceModel != EnumInvoiceModel.CTe
                                    ? item.Total + (ItemShippingValue ?? 0.00)
                                    + (item.GeneralTaxes ?? 0.00) - item.Discount
                                    : (ItemShippingValue ?? 0.00), 2),
                            Cst = ParseCstFromClassTrib(item.TaxClassificationCode, "IBS (item.TaxClassificationCode)"),
                            TaxClassificationCode = item.TaxClassificationCode,
                            Name = EnumTaxTribute.IBS.ToString(),
                            CstOriginal = ParseCstFromClassTrib(item.OriginalTaxClassificationCode, "IBS (item.OriginalTaxClassificationCode)"),
                            TaxClassificationOriginalCode = item.OriginalTaxClassificationCode
                        };

                        item.InvoiceItemTaxList.Add(itemTaxII);
                    }
                    else
                    {
                        // With neither a consumption row nor an item classification, both the code
                        // and the original code are the fallback constant.
                        InvoiceItemTax itemTaxII = new InvoiceItemTax()
                        {
                            TaxTributeID = 10,
                            Aliq = 0.00,
                            DeferralAliquote = 0.00,
                            AliquoteSubstitution = 0.00,
                            Bc = Math.Round(
                                invoice.InvoiceModel != EnumInvoiceModel.CTe
                                    ? item.Total + (ItemShippingValue ?? 0.00)
                                    + (item.GeneralTaxes ?? 0.00) - item.Discount
                                    : (ItemShippingValue ?? 0.00), 2),
                            Cst = ParseCstFromClassTrib(FALLBACK_CLASS_TRIB, "IBS (fallback)"),
                            TaxClassificationCode = FALLBACK_CLASS_TRIB,
                            Name = EnumTaxTribute.IBS.ToString(),
                            CstOriginal = ParseCstFromClassTrib(FALLBACK_CLASS_TRIB, "IBS (fallback original)"),
                            TaxClassificationOriginalCode = FALLBACK_CLASS_TRIB
                        };

                        item.InvoiceItemTaxList.Add(itemTaxII);
                    }
                }
            }
            // Returns the same invoice instance, now with every item's tax list rebuilt.
            return invoice;
        }
    }
}
