/*
 * Turns one invoice item's tax records into a list of anonymous objects, one per tax group. Each
 * object is tagged with a Type name and usually a CST variant name that picks the group's layout.
 * getListTax looks up at most one record per tribute (ICMS, IPI, II, PIS, COFINS) in the item's
 * tax list and formats its numbers as strings through NumericTools. It appends the groups in a
 * fixed order: ICMS, IPI, II, PIS, COFINS, then at most one ICMSUFDest group. Invoice-level state
 * comes from the _invoice field of this partial class: the model removes IPI and II for NFCe, and
 * the addresses, contributor type, consumer flag, presence code and company CRT decide the
 * ICMSUFDest group.
 */
using RalsaZo.InvoiceIssuer.Models.Constructor.Base;
using RalsaZo.InvoiceIssuer.Models.Enumeration;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal
{
    public partial class AutonomousNFe : BaseAutonomous
    {
        /// <summary>
        /// Builds the tax groups for a single item. The result can be empty: an item with no
        /// matching tax records, or with only codes that no switch handles, yields no entries. The
        /// entries are anonymous types whose property names differ from group to group (for example
        /// CST00, CST10, CSOSN, cstG2), so anything reading them has to go by those names.
        /// </summary>
        private List<object> getListTax(InvoiceItem item)
        {
            // Groups are appended to this one list in order, and the early return in the
            // ICMSUFDest section hands back this same list.
            var list = new List<object>();

            // FirstOrDefault keeps only the first ICMS record when the item lists several with the
            // same TaxTributeID; later duplicates are ignored. Tribute IDs are compared as ints
            // against the enum values.
            var icms = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS);

            // The model test sits inside the predicate, so for an NFCe invoice ipi and ii are
            // always null. In that case neither an IPI nor an II group is produced, whatever the
            // item's records hold.
            var ipi =  item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.IPI && _invoice.InvoiceModel != EnumInvoiceModel.NFCe);
            var ii =  item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.II && _invoice.InvoiceModel != EnumInvoiceModel.NFCe);

            // PIS and COFINS are looked up for every invoice model, unlike IPI and II.
            var pis = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.PIS);
            var cofins = item.InvoiceItemTaxList.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.COFINS);

            // A missing ICMS record, or one without a Cst, skips the whole ICMS switch. A Cst that
            // matches no case below also adds nothing, so the item then has no ICMS group at all.
            if (icms?.Cst != null)
            {
                switch (icms?.Cst)
                {
                    // Cst 0 maps to variant ICMS00. Here and in the other cases, modBC is
                    // IcmsTaxModeID minus one, so an ID of 4 gives "3". When the ID is null, the
                    // null int? is turned into a string with ToString, which gives an empty string
                    // rather than "0".
                    case 0:
                        // True when there is no positive ReceiverIcms, and the FCP fields of this
                        // group depend on it. With ReceiverIcms 50, all three FCP fields come out
                        // null even if FcpAliquote and Fcp are positive. With ReceiverIcms null or
                        // 0, they are filled as long as their other conditions hold.
                        var hasBasisCalculation = icms.ReceiverIcms == null || icms.ReceiverIcms <= 0;

                        // orig uses item.CstDigit.ToString() with no fallback, so a null CstDigit
                        // becomes an empty string here; the cases that write (item.CstDigit ?? 0)
                        // emit "0" instead. The code is written twice, through FormatLength with
                        // widths 2 and 3. vBC00 needs both FcpAliquote and Fcp to be positive,
                        // while pFCP00 and vFCP each test only their own value.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS00",
                            orig = item.CstDigit.ToString(),
                            CST00 = NumericTools.FormatLength(icms.Cst ?? 0, 2),

                            modBC = (icms.IcmsTaxModeID is null ? default(int?) : icms.IcmsTaxModeID - 1).ToString(),
                            vBC = NumericTools.FormatDecimalEN(icms.Bc ?? 0, 15, 2),
                            pICMS = NumericTools.FormatDecimalEN(icms.Aliq ?? 0, 7, 4),
                            vICMS = NumericTools.FormatDecimalEN(icms.Tax ?? 0, 15, 2),
                            CST00_2 = NumericTools.FormatLength(icms.Cst ?? 0, 3),
                            vBC00 = (icms.FcpAliquote ?? 0) > 0 && (icms.Fcp ?? 0) > 0 && hasBasisCalculation ? NumericTools.FormatDecimalEN(icms.Bc.Value, 15, 2) : null,
                            pFCP00 = (icms.FcpAliquote ?? 0) > 0 && hasBasisCalculation ? NumericTools.FormatDecimalEN(icms.FcpAliquote.Value, 17, 4) : null,
                            vFCP = (icms.Fcp ?? 0) > 0 && hasBasisCalculation ? NumericTools.FormatDecimalEN(icms.Fcp.Value, 15, 2) : null
                        });

                        break;
                    case 2: // Type: ICMS02

                        // vBCMono is filled only for a positive BcSinglePhase and is otherwise an
                        // empty string. pICMS and vICMSMono are always written, from zero when
                        // their source is null.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS02",
                            orig = item.CstDigit.ToString(),
                            CST02 = NumericTools.FormatLength(icms.Cst ?? 0, 2),
                            vBCMono = (icms.BcSinglePhase ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.BcSinglePhase ?? 0, 15, 2) : string.Empty,
                            pICMS = NumericTools.FormatDecimalEN(icms.Aliq ?? 0, 15, 4),
                            vICMSMono = NumericTools.FormatDecimalEN(icms.TaxSinglePhase ?? 0, 15, 2)
                        });

                        break;
                    // Cst 10 combines the own-operation ICMS fields with the substitution fields.
                    // Two mode fields are written: modBC from IcmsTaxModeID and modBC10 from
                    // IcmsSTTaxModeID, each minus one.
                    case 10:
                        // The FCP trio (vBC10, pFCP10, vFCP10) needs both FcpAliquote and Fcp to
                        // be positive and is null otherwise. The FCP-ST trio needs only a positive
                        // FcpAliquote and is string.Empty otherwise. A null FcpAliquote makes the
                        // lifted comparison false, so the ST trio is empty then too. pMVA and
                        // pRedBCST appear only when their values are positive.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS10",
                            orig = item.CstDigit.ToString(),
                            CST10 = NumericTools.FormatLength(icms.Cst ?? 0, 2),
                            modBC = (icms.IcmsTaxModeID is null ? default(int?) : icms.IcmsTaxModeID - 1).ToString(),
                            vBC = NumericTools.FormatDecimalEN(icms.Bc ?? 0, 15, 2),
                            pICMS = NumericTools.FormatDecimalEN(icms.Aliq ?? 0, 7, 4),
                            vICMS = NumericTools.FormatDecimalEN(icms.Tax ?? 0, 15, 2),
                            vBC10 = (icms.FcpAliquote ?? 0) > 0 && (icms.Fcp ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.Bc.Value, 15, 2) : null,
                            pFCP10 = (icms.FcpAliquote ?? 0) > 0 && (icms.Fcp ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.FcpAliquote.Value, 17, 4) : null,
                            vFCP10 = (icms.FcpAliquote ?? 0) > 0 && (icms.Fcp ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.Fcp.Value, 15, 2) : null,
                            modBC10 = (icms.IcmsSTTaxModeID is null ? default(int?) : icms.IcmsSTTaxModeID - 1).ToString(),
                            pMVA = (icms.AliquotModality ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.AliquotModality ?? 0, 17, 4) : string.Empty,
                            pRedBCST = (icms.ReductionPercentual ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.ReductionPercentual ?? 0, 17, 4) : string.Empty,
                            vBCST = NumericTools.FormatDecimalEN(icms.BcST ?? 0, 15, 2),
                            pICMSST = NumericTools.FormatDecimalEN(icms.AliquoteSubstitution ?? 0, 7, 4),
                            vICMSST = NumericTools.FormatDecimalEN(icms.SubstituteTax ?? 0, 15, 2),
                            vBCFCPST = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.BcST ?? 0, 15, 2) : string.Empty,
                            pFCPST = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.FcpAliquote ?? 0, 17, 4) : string.Empty,
                            vFCPST = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.FcpST ?? 0, 15, 2) : string.Empty,
                        });

                        break;
                    // Cst 20 maps to ICMS20 and carries a base reduction. vICMSDeson and
                    // motDesICMS are both gated on a positive TaxExemptionValue, so an
                    // ExemptionCode without a value is dropped and both fields come out as empty
                    // strings.
                    case 20:
                        // orig falls back to 0 here, so a null CstDigit is written as "0". pRedBC
                        // appears only for a positive ReductionPercentual. The FCP trio is null
                        // unless both FcpAliquote and Fcp are positive.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS20",
                            orig = (item.CstDigit ?? 0).ToString(),
                            CST20 = NumericTools.FormatLength(icms.Cst ?? 0, 2),
                            modBC = (icms.IcmsTaxModeID is null ? default(int?) : icms.IcmsTaxModeID - 1).ToString(),
                            pRedBC = (icms.ReductionPercentual ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.ReductionPercentual ?? 0, 17, 4) : string.Empty,
                            vBC = NumericTools.FormatDecimalEN(icms.Bc ?? 0, 15, 2),
                            pICMS = NumericTools.FormatDecimalEN(icms.Aliq ?? 0, 7, 4),
                            vICMS = NumericTools.FormatDecimalEN(icms.Tax ?? 0, 15, 2),
                            vICMSDeson = (icms.TaxExemptionValue ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.TaxExemptionValue.Value, 15, 2) : string.Empty,
                            motDesICMS = (icms.TaxExemptionValue ?? 0) > 0 ? (icms.ExemptionCode ?? 0).ToString() : string.Empty,
                            vBC20 = (icms.FcpAliquote ?? 0) > 0 && (icms.Fcp ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.Bc.Value, 15, 2) : null,
                            pFCP20 = (icms.FcpAliquote ?? 0) > 0 && (icms.Fcp ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.FcpAliquote.Value, 17, 4) : null,
                            vFCP20 = (icms.FcpAliquote ?? 0) > 0 && (icms.Fcp ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.Fcp.Value, 15, 2) : null,
                        });

                        break;
                    // Cst 30 carries only substitution fields. Its ST mode goes into the property
                    // named modBC10, built from IcmsSTTaxModeID minus one.
                    case 30:
                        // Unlike Cst 20, vICMSDeson and motDesICMS are always written here, from
                        // zero when null. motDesICMS30 is "1" only when TaxExemptionValue is
                        // positive and ExemptionCode equals MonofasicoRecolhidoAnteriormente; any
                        // other code, or a zero value, leaves it empty.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS30",
                            orig = (item.CstDigit ?? 0).ToString(),
                            CST30 = NumericTools.FormatLength(icms.Cst ?? 0, 2),
                            modBC10 = (icms.IcmsSTTaxModeID is null ? default(int?) : icms.IcmsSTTaxModeID - 1).ToString(),
                            pMVAST = (icms.AliquotModality ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.AliquotModality ?? 0, 17, 4) : string.Empty,
                            pRedBCST = (icms.ReductionPercentual ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.ReductionPercentual ?? 0, 17, 4) : string.Empty,
                            vBCST = NumericTools.FormatDecimalEN(icms.BcST ?? 0, 15, 2),
                            pICMSST = NumericTools.FormatDecimalEN(icms.AliquoteSubstitution ?? 0, 7, 4),
                            vICMSST = NumericTools.FormatDecimalEN(icms.SubstituteTax ?? 0, 15, 2),
                            vBCFCPST = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.BcST ?? 0, 15, 2) : string.Empty,
                            pFCPST = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.FcpAliquote ?? 0, 17, 4) : string.Empty,
                            vFCPST = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.FcpST ?? 0, 15, 2) : string.Empty,
                            vICMSDeson = NumericTools.FormatDecimalEN(icms.TaxExemptionValue ?? 0, 15, 2),
                            motDesICMS = (icms.ExemptionCode ?? 0).ToString(),
                            motDesICMS30 = (icms.TaxExemptionValue ?? 0) > 0 && icms.ExemptionCode == (int)EnumTaxtExemptionReason.MonofasicoRecolhidoAnteriormente ? "1" : string.Empty,
                        });

                        break;
                    // Cst 40 has no base or rate. It carries only the exemption pair and the
                    // motDesICMS40 flag, which follows the same rule as motDesICMS30.
                    case 40:
						list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS40",
                            orig = (item.CstDigit ?? 0).ToString(),
                            CST40 = NumericTools.FormatLength(icms.Cst ?? 0, 2),
                            vICMSDeson = NumericTools.FormatDecimalEN(icms.TaxExemptionValue ?? 0, 15, 2),
                            motDesICMS = (icms.ExemptionCode ?? 0).ToString(),
                            motDesICMS40 = (icms.TaxExemptionValue ?? 0) > 0 && icms.ExemptionCode == (int)EnumTaxtExemptionReason.MonofasicoRecolhidoAnteriormente ? "1" : string.Empty
                        });

                        break;
                    // Cst 41 is emitted with variant name ICMS40 and its code under the CST41
                    // property. It carries no motDesICMS flag.
                    case 41:
						list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS40",
                            orig = (item.CstDigit ?? 0).ToString(),
                            CST41 = NumericTools.FormatLength(icms.Cst ?? 0, 2),
                            vICMSDeson = NumericTools.FormatDecimalEN(icms.TaxExemptionValue ?? 0, 15, 2),
                            motDesICMS = (icms.ExemptionCode ?? 0).ToString()
                        });

                        break;
                    // Cst 50 builds the same shape as Cst 41: variant ICMS40, the code under
                    // CST41, and the exemption pair. In the output it differs from 41 only by the
                    // code value.
                    case 50:
						list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS40",
                            orig = (item.CstDigit ?? 0).ToString(),
                            CST41 = NumericTools.FormatLength(icms.Cst ?? 0, 2),
                            vICMSDeson = NumericTools.FormatDecimalEN(icms.TaxExemptionValue ?? 0, 15, 2),
                            motDesICMS = (icms.ExemptionCode ?? 0).ToString()
                        });

                        break;
                    case 51: // Type: Regime Normal
                        // Cst 51 computes the operation ICMS here instead of reading icms.Tax.
                        // vICMSOp is round(Bc × Aliq / 100, 2), and vICMS is vICMSOp minus
                        // DeferralValue. With Bc 1000, Aliq 18 and DeferralValue 60, vICMSOp is
                        // 180.00 and vICMS is 120.00. Math.Round with no mode argument rounds
                        // halves to even, so 0.125 becomes 0.12. pDif and vICMSDif are always
                        // written, from zero when null, and the FCP trio stays null unless both
                        // FcpAliquote and Fcp are positive.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS51",
                            orig = (item.CstDigit ?? 0).ToString(),
                            CST51 = NumericTools.FormatLength(icms.Cst ?? 0, 2),
                            modBC = (icms.IcmsTaxModeID is null ? default(int?) : icms.IcmsTaxModeID - 1).ToString(),
                            pRedBC = (icms.ReductionPercentual ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.ReductionPercentual ?? 0, 17, 4) : string.Empty,
                            vBC = NumericTools.FormatDecimalEN(icms.Bc.GetValueOrDefault(0), 15, 2),
                            pICMS = NumericTools.FormatDecimalEN(icms.Aliq.GetValueOrDefault(0), 7, 4),
                            vICMSOp = NumericTools.FormatDecimalEN(Math.Round(icms.Bc.GetValueOrDefault(0) * (icms.Aliq.GetValueOrDefault(0) / 100), 2), 15, 2),
                            pDif = NumericTools.FormatDecimalEN(icms.DeferralAliquote.GetValueOrDefault(0), 17, 4),
                            vICMSDif = NumericTools.FormatDecimalEN(icms.DeferralValue.GetValueOrDefault(0), 15, 2),
                            vICMS = NumericTools.FormatDecimalEN(Math.Round(icms.Bc.GetValueOrDefault(0) * (icms.Aliq.GetValueOrDefault(0) / 100), 2) - icms.DeferralValue.GetValueOrDefault(0), 15, 2),
                            vBC51 = icms.FcpAliquote > 0 && icms.Fcp > 0 ? NumericTools.FormatDecimalEN(icms.Bc.Value, 15, 2) : null,
                            pFCP51 = icms.FcpAliquote > 0 && icms.Fcp > 0 ? NumericTools.FormatDecimalEN(icms.FcpAliquote.Value, 17, 4) : null,
                            vFCP51 = icms.FcpAliquote > 0 && icms.Fcp > 0 ? NumericTools.FormatDecimalEN(icms.Fcp.Value, 15, 2) : null
                        });

                        break;
                    case 53: // Type: Regime Normal
                        // Cst 53 writes Aliq as adRemICMS and Tax as vICMSMono. qBCMono appears
                        // only for a positive BcSinglePhase. vICMSMonoOp comes from
                        // TaxSinglePhase, and the deferral pair comes from DeferralAliquote and
                        // DeferralValue, each zero when null.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS53",
                            orig = (item.CstDigit ?? 0).ToString(),
                            CST53 = NumericTools.FormatLength(icms.Cst ?? 0, 2),
                            qBCMono = (icms.BcSinglePhase ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.BcSinglePhase ?? 0, 15, 2) : string.Empty,
                            adRemICMS = NumericTools.FormatDecimalEN(icms.Aliq.GetValueOrDefault(0), 15, 4),
                            vICMSMono = NumericTools.FormatDecimalEN(icms.Tax.GetValueOrDefault(0), 15, 2),
                            pDif53 = NumericTools.FormatDecimalEN(icms.DeferralAliquote.GetValueOrDefault(0), 7, 4),
                            vICMSMonoDif = NumericTools.FormatDecimalEN(icms.DeferralValue.GetValueOrDefault(0), 5, 2),
                            vICMSMonoOp = NumericTools.FormatDecimalEN(icms.TaxSinglePhase ?? 0, 15, 2)
                        });

                        break;
                    // Cst 60 reports values retained earlier. The base comes from BcRetained, the
                    // rate from pST and the amount from vICMSSTRet, while vICMSSTDest reuses
                    // SubstituteTax.
                    case 60:
                        // The FCP-ST fields need a positive FcpAliquote. The four effective fields
                        // test only for null, not for a positive value, so an EffectiveBc of 0 is
                        // still written while a null one gives an empty string.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS60",
                            orig = (item.CstDigit ?? 0).ToString(),
                            CST60 = NumericTools.FormatLength(icms.Cst ?? 0, 2),
                            vBCSTRet = NumericTools.FormatDecimalEN(icms.BcRetained ?? 0, 15, 2),
                            pST = NumericTools.FormatDecimalEN(icms.pST ?? 0, 17, 4),
                            vICMSSTRet = NumericTools.FormatDecimalEN(icms.vICMSSTRet ?? 0, 15, 2),
                            vICMSSTDest = NumericTools.FormatDecimalEN(icms.SubstituteTax ?? 0, 15, 2),
                            vBCFCPST60 = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.BcRetained ?? 0, 15, 2) : string.Empty,
                            pFCPST60 = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.FcpAliquote ?? 0, 17, 4) : string.Empty,
                            vFCPST60 = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.vFCPSTRet ?? 0, 15, 2) : string.Empty,
                            pRedBCEfet = icms.EffectiveBcReduction != null ? NumericTools.FormatDecimalEN(icms.EffectiveBcReduction.Value, 17, 4) : string.Empty,
                            vBCEfet = icms.EffectiveBc != null ? NumericTools.FormatDecimalEN(icms.EffectiveBc.Value, 15, 2) : string.Empty,
                            pICMSEfet = icms.EffectiveTaxAliquote != null ? NumericTools.FormatDecimalEN(icms.EffectiveTaxAliquote.Value, 17, 4) : string.Empty,
                            vICMSEfet = icms.EffectiveTax != null ? NumericTools.FormatDecimalEN(icms.EffectiveTax.Value, 15, 2) : string.Empty,
                        });

                        break;
                    case 61: // Type: Regime Normal - ICMS-ST Monofásico recolhido anteriormente
                        // qBCMonoRet is emitted only for a positive BcSinglePhaseRetained.
                        // adRemICMSRet reuses Aliq, and vICMSMonoRet comes from TaxRetained, zero
                        // when null.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS61",
                            orig = (item.CstDigit ?? 0).ToString(),
                            CST61 = NumericTools.FormatLength(icms.Cst ?? 0, 2),
                            qBCMonoRet = (icms.BcSinglePhaseRetained ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.BcSinglePhaseRetained ?? 0, 15, 2) : string.Empty,
                            adRemICMSRet = NumericTools.FormatDecimalEN(icms.Aliq.GetValueOrDefault(0), 15, 4),
                            vICMSMonoRet = NumericTools.FormatDecimalEN(icms.TaxRetained ?? 0, 15, 2)
                        });

                        break;
                    case 70: // Type: Regime Normal
                        // Cst 70 combines a reduced own base with substitution. Its FCP trio is
                        // null unless both FcpAliquote and Fcp are positive, and its FCP-ST trio
                        // is empty unless FcpAliquote is positive. pRedBCST reads
                        // ReductionPercentual, while pRedBCSTCons reads SubstReductionPercentual.
                        // orig has no fallback here, so a null CstDigit gives an empty string.
                        // motDesICMS70 follows the same rule as motDesICMS30.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS70",
                            orig = item.CstDigit.ToString(),
                            CST70 = NumericTools.FormatLength(icms.Cst ?? 0, 2),

                            modBC = (icms.IcmsTaxModeID is null ? default(int?) : icms.IcmsTaxModeID - 1).ToString(),
                            vBC = NumericTools.FormatDecimalEN(icms.Bc.GetValueOrDefault(0), 15, 2),
                            pICMS = NumericTools.FormatDecimalEN(icms.Aliq.GetValueOrDefault(0), 7, 4),
                            vICMS = NumericTools.FormatDecimalEN(icms.Tax.GetValueOrDefault(0), 15, 2),
                            vBCFCP = icms.FcpAliquote > 0 && icms.Fcp > 0 ? NumericTools.FormatDecimalEN(icms.Bc.Value, 15, 2) : null,
                            pFCP = icms.FcpAliquote > 0 && icms.Fcp > 0 ? NumericTools.FormatDecimalEN(icms.FcpAliquote.Value, 17, 4) : null,
                            vFCP = icms.FcpAliquote > 0 && icms.Fcp > 0 ? NumericTools.FormatDecimalEN(icms.Fcp.Value, 15, 2) : null,
                            modBC70 = (icms.IcmsSTTaxModeID is null ? default(int?) : icms.IcmsSTTaxModeID - 1).ToString(),
                            pMVA = (icms.AliquotModality ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.AliquotModality ?? 0, 17, 4) : string.Empty,
                            pRedBCST = (icms.ReductionPercentual ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.ReductionPercentual ?? 0, 17, 4) : string.Empty,
                            pRedBCSTCons = (icms.SubstReductionPercentual ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.SubstReductionPercentual ?? 0, 17, 4) : string.Empty,
                            vBCST = NumericTools.FormatDecimalEN(icms.BcST ?? 0, 15, 2),
                            pICMSST = NumericTools.FormatDecimalEN(icms.AliquoteSubstitution ?? 0, 7, 4),
                            vICMSST = NumericTools.FormatDecimalEN(icms.SubstituteTax ?? 0, 15, 2),
                            vBCFCPST70 = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.BcST ?? 0, 15, 2) : string.Empty,
                            pFCPST70 = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.FcpAliquote ?? 0, 17, 4) : string.Empty,
                            vFCPST70 = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.FcpST ?? 0, 15, 2) : string.Empty,
                            vICMSDeson = NumericTools.FormatDecimalEN(icms.TaxExemptionValue ?? 0, 15, 2),
                            motDesICMS = (icms.ExemptionCode ?? 0).ToString(),
                            motDesICMS70 = (icms.TaxExemptionValue ?? 0) > 0 && icms.ExemptionCode == (int)EnumTaxtExemptionReason.MonofasicoRecolhidoAnteriormente ? "1" : string.Empty
                        });

                        break;
                    case 90: // Type: Regime Normal
                        // Cst 90 writes modBC as the fixed string "3" instead of deriving it from
                        // IcmsTaxModeID. pFCP and vBCFCP depend only on FcpAliquote, and vFCP only
                        // on Fcp. So with FcpAliquote 2 and Fcp null, the rate and base appear
                        // while vFCP is empty.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMS90",
                            orig = item.CstDigit.ToString(),
                            CST90 = NumericTools.FormatLength(icms.Cst ?? 0, 2),
                            modBC = "3",
                            vBC = NumericTools.FormatDecimalEN(icms.Bc ?? 0, 15, 2),
                            pICMS = NumericTools.FormatDecimalEN(icms.Aliq ?? 0, 7, 4),
                            vICMS = NumericTools.FormatDecimalEN(icms.Tax ?? 0, 15, 2),
                            pFCP = (icms.FcpAliquote ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.FcpAliquote.Value, 17, 4) : string.Empty,
                            vBCFCP = (icms.FcpAliquote ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.Bc ?? 0, 15, 2) : string.Empty,
                            vFCP = (icms.Fcp ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.Fcp.Value, 15, 2) : string.Empty,
                            vICMSDeson = NumericTools.FormatDecimalEN(icms.TaxExemptionValue ?? 0, 15, 2),
                            motDesICMS = (icms.ExemptionCode ?? 0).ToString(),
                            motDesICMS90 = (icms.TaxExemptionValue ?? 0) > 0 && icms.ExemptionCode == (int)EnumTaxtExemptionReason.MonofasicoRecolhidoAnteriormente ? "1" : string.Empty
                        });

                        break;
                    case 101: // Type: ICMSSN101
                        // From here on, the codes are three digits and go into CSOSN, formatted
                        // with width 3. This group carries the credit rate from AliqCred and the
                        // credit amount from IcmsCred, zero when null.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMSSN101",
                            orig = item.CstDigit.ToString(),
                            CSOSN = NumericTools.FormatLength(icms.Cst ?? 0, 3),
                            pCredSN = NumericTools.FormatDecimalEN(icms.AliqCred ?? 0, 7, 4),
                            vCredICMSSN = NumericTools.FormatDecimalEN(icms.IcmsCred ?? 0, 13, 2)
                        });

                        break;
                    // Codes 102, 103, 300 and 400 share the ICMSSN102 variant and differ only in
                    // the CSOSN value. No amounts are written for them.
                    case 102: // Type: ICMSSN102
                    case 103:
                    case 300:
                    case 400:
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMSSN102",
                            orig = item.CstDigit.ToString(),
                            CSOSN = NumericTools.FormatLength(icms.Cst ?? 0, 3)
                        });

                        break;
                    // Codes 201, 202 and 203 share one shape. The variant name is ICMSSN201 only
                    // for 201; 202 and 203 both get ICMSSN202.
                    case 201: // Type: ICMSSN201
                    case 202:
                    case 203:
                        // pCredSN and vCredICMSSN are filled only for 201 and are empty strings
                        // for 202 and 203. The ST mode goes to modBCST from IcmsSTTaxModeID minus
                        // one, and the FCP-ST trio needs a positive FcpAliquote.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = icms.Cst == 201 ? "ICMSSN201" : "ICMSSN202",
                            orig = item.CstDigit.ToString(),
                            CSOSN = NumericTools.FormatLength(icms.Cst ?? 0, 3),
                            modBCST = (icms.IcmsSTTaxModeID is null ? default(int?) : icms.IcmsSTTaxModeID - 1).ToString(),
                            pMVAST = (icms.AliquotModality ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.AliquotModality ?? 0, 17, 4) : string.Empty,
                            pRedBCST = (icms.ReductionPercentual ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.ReductionPercentual ?? 0, 17, 4) : string.Empty,
                            vBCST = NumericTools.FormatDecimalEN(icms.BcST ?? 0, 15, 2),
                            pICMSST = NumericTools.FormatDecimalEN(icms.AliquoteSubstitution ?? 0, 17, 4),
                            vICMSST = NumericTools.FormatDecimalEN(icms.SubstituteTax ?? 0, 15, 2),
                            vBCFCPST201 = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.BcST ?? 0, 15, 2) : string.Empty,
                            pFCPST201 = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.FcpAliquote ?? 0, 17, 4) : string.Empty,
                            vFCPST201 = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.FcpST ?? 0, 15, 2) : string.Empty,
                            pCredSN = icms.Cst == 201 ? NumericTools.FormatDecimalEN(icms.AliqCred ?? 0, 17, 4) : string.Empty,
                            vCredICMSSN = icms.Cst == 201 ? NumericTools.FormatDecimalEN(icms.IcmsCred ?? 0, 13, 2) : string.Empty
                        });

                        break;
                    case 500: // Type: ICMSSN500
                        // This uses the same retained-value layout as Cst 60, with the code under
                        // CSOSN and the FCP fields named vBCFCPSTRet, pFCPSTRet and vFCPSTRet. The
                        // effective fields again test only for null.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMSSN500",
                            orig = item.CstDigit.ToString(),
                            CSOSN = NumericTools.FormatLength(icms.Cst ?? 0, 3),
                            vBCSTRet = NumericTools.FormatDecimalEN(icms.BcRetained ?? 0, 15, 2),
                            pST = NumericTools.FormatDecimalEN(icms.pST ?? 0, 17, 4),
                            vICMSSTRet = NumericTools.FormatDecimalEN(icms.vICMSSTRet ?? 0, 15, 2),
                            vICMSSTDest = NumericTools.FormatDecimalEN(icms.SubstituteTax ?? 0, 15, 2),
                            vBCFCPSTRet = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.BcRetained ?? 0, 15, 2) : string.Empty,
                            pFCPSTRet = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.FcpAliquote ?? 0, 17, 4) : string.Empty,
                            vFCPSTRet = icms.FcpAliquote > 0 ? NumericTools.FormatDecimalEN(icms.vFCPSTRet ?? 0, 15, 2) : string.Empty,
                            pRedBCEfet = icms.EffectiveBcReduction != null ? NumericTools.FormatDecimalEN(icms.EffectiveBcReduction.Value, 17, 4) : string.Empty,
                            vBCEfet = icms.EffectiveBc != null ? NumericTools.FormatDecimalEN(icms.EffectiveBc.Value, 15, 2) : string.Empty,
                            pICMSEfet = icms.EffectiveTaxAliquote != null ? NumericTools.FormatDecimalEN(icms.EffectiveTaxAliquote.Value, 17, 4) : string.Empty,
                            vICMSEfet = icms.EffectiveTax != null ? NumericTools.FormatDecimalEN(icms.EffectiveTax.Value, 15, 2) : string.Empty,
                        });

                        break;
                    case 900: // Type: ICMSSN900
                        // Whether SubstituteTax is null decides which half of this group is
                        // filled. With SubstituteTax null, modBC, vBC, pRedBC, pICMS and vICMS
                        // carry values and the ST fields are empty. With any SubstituteTax, even
                        // 0, the own fields are empty and modBCST, vBCST, pRedBCST, pICMSST and
                        // vICMSST are filled. pRedBC and pRedBCST both come from
                        // ReductionPercentual. pMVAST depends only on AliquotModality.
                        list.Add(new
                        {
                            Type = "ICMS",
                            CST = "ICMSSN900",
                            orig = item.CstDigit.ToString(),
                            CSOSN = NumericTools.FormatLength(icms.Cst ?? 0, 3),
                            modBC = icms.SubstituteTax != null ? string.Empty : (icms.IcmsTaxModeID is null ? default(int?) : icms.IcmsTaxModeID - 1).ToString(),
                            vBC = icms.SubstituteTax != null ? string.Empty : NumericTools.FormatDecimalEN(icms.Bc ?? 0, 15, 2),
                            pRedBC = icms.SubstituteTax != null ? string.Empty : NumericTools.FormatDecimalEN(icms.ReductionPercentual ?? 0, 17, 4),
                            pICMS = icms.SubstituteTax != null ? string.Empty : NumericTools.FormatDecimalEN(icms.Aliq ?? 0, 7, 4),
                            vICMS = icms.SubstituteTax != null ? string.Empty : NumericTools.FormatDecimalEN(icms.Tax ?? 0, 15, 2),
                            modBCST = icms.SubstituteTax == null ? string.Empty : (icms.IcmsSTTaxModeID is null ? default(int?) : icms.IcmsSTTaxModeID - 1).ToString(),
                            pMVAST = (icms.AliquotModality ?? 0) > 0 ? NumericTools.FormatDecimalEN(icms.AliquotModality ?? 0, 17, 4) : string.Empty,
                            vBCST = icms.SubstituteTax == null ? string.Empty : NumericTools.FormatDecimalEN(icms.BcST ?? 0, 15, 2),
                            pRedBCST = icms.SubstituteTax == null ? string.Empty : NumericTools.FormatDecimalEN(icms.ReductionPercentual ?? 0, 17, 4),
                            pICMSST = icms.SubstituteTax == null ? string.Empty : NumericTools.FormatDecimalEN(icms.AliquoteSubstitution ?? 0, 7, 4),
                            vICMSST = icms.SubstituteTax == null ? string.Empty : NumericTools.FormatDecimalEN(icms.SubstituteTax ?? 0, 15, 2),
                            vBCFCPST900 = (icms.FcpAliquote ?? 0) > 0 && icms.SubstituteTax != null ? NumericTools.FormatDecimalEN(icms.BcST ?? 0, 15, 2) : string.Empty,
                            pFCPST900 = (icms.FcpAliquote ?? 0) > 0 && icms.SubstituteTax != null ? NumericTools.FormatDecimalEN(icms.FcpAliquote ?? 0, 17, 4) : string.Empty,
                            vFCPST900 = (icms.FcpAliquote ?? 0) > 0 && icms.SubstituteTax != null ? NumericTools.FormatDecimalEN(icms.FcpST ?? 0, 15, 2) : string.Empty,
                            pCredSN = NumericTools.FormatDecimalEN(icms.AliqCred ?? 0, 17, 4),
                            vCredICMSSN = NumericTools.FormatDecimalEN(icms.IcmsCred ?? 0, 13, 2)
                        });

                        break;
                }
            }

            // IPI is reached only when the item has an IPI record and the invoice is not NFCe,
            // because of the lookup above.
            if (ipi != null)
            {
                // These arrays split the IPI codes between the IPITrib and IPINT shapes. They do
                // not overlap, so at most one IPI group is added, and a code in neither array,
                // such as 60, adds none.
                int[] cst01Grupo = { 0, 49, 50, 99 };
                int[] cst02Grupo = { 1, 2, 3, 4, 5, 51, 52, 53, 54, 55 };
                // Always overwritten by the switch below, which has a default branch.
                string cEnq = string.Empty;

                // A null Cst is treated as 99 both here and in the group tests below. So an IPI
                // record without a code gets cEnq "999" and falls into the IPITrib group. Codes
                // 2/52, 4/54 and 5/55 each map to a fixed string, and cEnq goes into whichever
                // group is added.
                switch (ipi.Cst ?? 99)
                {
                    case 2:
                    case 52:
                        cEnq = "301";

                        break;
                    case 4:
                    case 54:
                        cEnq = "001";

                        break;
                    case 5:
                    case 55:
                        cEnq = "101";

                        break;
                    default:
                        cEnq = "999";
                        break;
                }

                // IPITrib carries the code under CST50 along with base, rate and amount, each zero
                // when null.
                if (cst01Grupo.Contains(ipi.Cst ?? 99))
                {
                    list.Add(new
                    {
                        cEnq,
                        Type = "IPI",
                        CST = "IPITrib",
                        CST50 = NumericTools.FormatLength(ipi.Cst ?? 0, 2),
                        vBC = NumericTools.FormatDecimalEN(ipi.Bc ?? 0, 15, 2),
                        pIPI = NumericTools.FormatDecimalEN(ipi.Aliq ?? 0, 7, 4),
                        vIPI = NumericTools.FormatDecimalEN(ipi.Tax ?? 0, 15, 2)
                    });
                }

                // IPINT carries only cEnq and the code, under cstG2.
                if (cst02Grupo.Contains(ipi.Cst ?? 99))
                {
                    list.Add(new
                    {
                        cEnq,
                        Type = "IPI",
                        CST = "IPINT",
                        cstG2 = NumericTools.FormatLength(ipi.Cst ?? 0, 2)
                    });
                }
            }

            // The II group has no CST variant. It writes the base, the vDespAdu value, the tax and
            // vIOF, each zero when null. Like IPI, it is never produced for NFCe.
            if (ii != null)
            {
                list.Add(new
                {
                    vBC = NumericTools.FormatDecimalEN(ii.Bc ?? 0, 15, 2),
                    vDespAdu = NumericTools.FormatDecimalEN(ii.vDespAdu ?? 0, 15, 2),
                    vII = NumericTools.FormatDecimalEN(ii.Tax ?? 0, 15, 2),
                    vIOF = NumericTools.FormatDecimalEN(ii.vIOF ?? 0, 15, 2),
                    Type = "II"
                });
            }

            if (pis != null)
            {
                // A null Cst matches no case and goes to the default PISOutr branch, where the
                // written code falls back to 0.
                switch (pis?.Cst)
                {
                    // Codes 1 and 2 both give the PISAliq shape, with the code under CST01.
                    case 1:
                    case 2: // Type: PISAliq
                        list.Add(new
                        {
                            Type = "PIS",
                            CST = "PISAliq",
                            CST01 = NumericTools.FormatLength(pis.Cst ?? 0, 2),
                            vBC = NumericTools.FormatDecimalEN(pis.Bc ?? 0, 15, 2),
                            pPIS = NumericTools.FormatDecimalEN(pis.Aliq ?? 0, 5, 2),
                            vPIS = NumericTools.FormatDecimalEN(pis.Tax ?? 0, 15, 2)
                        });

                        break;
                    case 3: // Type: PISQtde
                        // PISQtde passes different size arguments to FormatDecimalEN for its base
                        // and rate than PISAliq does, and writes its code under CST03.
                        list.Add(new
                        {
                            Type = "PIS",
                            CST = "PISQtde",
                            CST03 = NumericTools.FormatLength(pis.Cst ?? 0, 2),
                            vBC = NumericTools.FormatDecimalEN(pis.Bc ?? 0, 16, 4),
                            pPIS = NumericTools.FormatDecimalEN(pis.Aliq ?? 0, 15, 4),
                            vPIS = NumericTools.FormatDecimalEN(pis.Tax ?? 0, 15, 2)
                        });

                        break;
                    // Codes 4 to 9 give PISNT, which carries only the code under CST07.
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9: // Type: PISNT
                        list.Add(new
                        {
                            Type = "PIS",
                            CST = "PISNT",
                            CST07 = NumericTools.FormatLength(pis.Cst ?? 0, 2)
                        });

                        break;
                    default: // Type: PISOutr
                        // Every code not listed above ends up here with base, rate and amount;
                        // that includes 49, 99 and a null code. So each PIS record yields exactly
                        // one PIS group.
                        list.Add(new
                        {
                            Type = "PIS",
                            CST = "PISOutr",
                            CST01 = NumericTools.FormatLength(pis.Cst ?? 0, 2),
                            vBC = NumericTools.FormatDecimalEN(pis.Bc ?? 0, 15, 2),
                            pPIS = NumericTools.FormatDecimalEN(pis.Aliq ?? 0, 5, 2),
                            vPIS = NumericTools.FormatDecimalEN(pis.Tax ?? 0, 15, 2),
                        });

                        break;
                }
            }

            if (cofins != null)
            {
                // COFINS follows the same code split as PIS: 1 and 2 go to COFINSAliq, 3 to
                // COFINSQtde, 4 to 9 to COFINSNT, and everything else, null included, to
                // COFINSOutr. So each COFINS record yields exactly one COFINS group.
                switch (cofins?.Cst)
                {
                    case 1: // Type: COFINSAliq
                    case 2:
                        list.Add(new
                        {
                            Type = "COFINS",
                            CST = "COFINSAliq",
                            CST01 = NumericTools.FormatLength(cofins.Cst ?? 0, 2),
                            vBC = NumericTools.FormatDecimalEN(cofins.Bc ?? 0, 15, 2),
                            pCOFINS = NumericTools.FormatDecimalEN(cofins.Aliq ?? 0, 17, 4),
                            vCOFINS = NumericTools.FormatDecimalEN(cofins.Tax ?? 0, 15, 2)
                        });

                        break;
                    case 3: // Type: COFINSQtde
                        // The rate here uses FormatDecimalEN arguments 15, 2, unlike the 17, 4
                        // used for COFINSAliq and COFINSOutr.
                        list.Add(new
                        {
                            Type = "COFINS",
                            CST = "COFINSQtde",
                            CST03 = NumericTools.FormatLength(cofins.Cst ?? 0, 2),
                            vBC = NumericTools.FormatDecimalEN(cofins.Bc ?? 0, 15, 2),
                            pCOFINS = NumericTools.FormatDecimalEN(cofins.Aliq ?? 0, 15, 2),
                            vCOFINS = NumericTools.FormatDecimalEN(cofins.Tax ?? 0, 15, 2)
                        });

                        break;
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 9: // Type: COFINSNT
                        list.Add(new
                        {
                            Type = "COFINS",
                            CST = "COFINSNT",
                            CST07 = NumericTools.FormatLength(cofins.Cst ?? 0, 2)
                        });

                        break;
                    default: // Type: COFINSOutr
                        list.Add(new
                        {
                            Type = "COFINS",
                            CST = "COFINSOutr",
                            CST01 = NumericTools.FormatLength(cofins.Cst ?? 0, 2),
                            vBC = NumericTools.FormatDecimalEN(cofins.Bc ?? 0, 15, 2),
                            pCOFINS = NumericTools.FormatDecimalEN(cofins.Aliq ?? 0, 17, 4),
                            vCOFINS = NumericTools.FormatDecimalEN(cofins.Tax ?? 0, 15, 2)
                        });

                        break;
                }
            }

            // The ICMSUFDest group is considered last. It needs only that the ICMS record exists,
            // not that its Cst is set, unlike the ICMS switch above.
            if (icms != null)
            {
                // Only codes 60 and 500 take this first path, which reads its bases from
                // BasisDestinationCalculation.
                var cstICMSUFDest = new int[] { 60, 500 }; // CST cobrança do DIFAL apenas em casos de débitos antecipados (ST)

                // Both address objects must be present and the invoice must be NFe. Otherwise no
                // ICMSUFDest group is considered at all, since the second path also sits inside
                // this block.
                if (_invoice.CompanyFatAddress != null && _invoice.BillingAddress != null && _invoice.InvoiceModel == EnumInvoiceModel.NFe)
                {
                    // Contributor type 1 or 3 enters the first path; the second path accepts only
                    // type 3.
                    if (_invoice.IcmsContributorTypeID != null && (_invoice.IcmsContributorTypeID == 1 || _invoice.IcmsContributorTypeID == 3))
                    {
                        // States are compared after ToLower, so "sp" and "SP" count as the same
                        // state. IsConsumer must be exactly 1.
                        if (_invoice.CompanyFatAddress.StateUF.ToLower() != _invoice.BillingAddress.State.ToLower() && _invoice.IsConsumer == 1)
                        {
                            // This excludes an NFe to a consumer where the company's state is the
                            // literal "SP", the delivery address has the same state, and the
                            // presence code equals PresencialLoja. These comparisons are
                            // case-sensitive, unlike the one above, and read DeliveryAddress.State
                            // rather than BillingAddress.
                            if (!(_invoice.InvoiceModel == EnumInvoiceModel.NFe && _invoice.IsConsumer == 1 && _invoice.CompanyFatAddress.StateUF == "SP" && _invoice.CompanyFatAddress.StateUF == _invoice.DeliveryAddress.State && _invoice.InvoiceConsumerPresenceCode != null && _invoice.InvoiceConsumerPresenceCode == (int)EnumInvoiceConsumerPresenceCode.PresencialLoja))
                            {
                                // IsExterior must compare equal to false. A null Cst is tested as
                                // 0 and so never matches 60 or 500.
                                if (cstICMSUFDest.Contains(icms?.Cst ?? 0) && _invoice?.IsExterior == false)
                                {
                                    // Both bases use BasisDestinationCalculation. vFCPUFDest takes
                                    // Fcp only when FcpAliquote is positive: FcpAliquote 2 with
                                    // Fcp 3.40 writes 3.40, while FcpAliquote 0 writes zero even
                                    // with Fcp 3.40.
                                    list.Add(new
                                    {
                                        Type = "ICMSUFDest",
                                        vBCUFDest = NumericTools.FormatDecimalEN(icms.BasisDestinationCalculation ?? 0, 15, 2),
                                        vBCFCPUFDest = NumericTools.FormatDecimalEN(icms.BasisDestinationCalculation ?? 0, 15, 2),
                                        pFCPUFDest = NumericTools.FormatDecimalEN(icms.FcpAliquote ?? 0, 7, 4),
                                        pICMSUFDest = NumericTools.FormatDecimalEN(icms.StateAliquote ?? 0, 17, 4),
                                        pICMSInter = NumericTools.FormatDecimalEN(icms.InterStateAliquote ?? 0, 5, 2),
                                        pICMSInterPart = NumericTools.FormatDecimalEN(icms.InterStatePercentage ?? 0, 7, 4),
                                        vFCPUFDest = NumericTools.FormatDecimalEN((icms.FcpAliquote ?? 0) > 0 ? icms.Fcp ?? 0 : 0, 15, 2),
                                        vICMSUFDest = NumericTools.FormatDecimalEN(icms.ReceiverIcms ?? 0, 15, 2),
                                        vICMSUFRemet = NumericTools.FormatDecimalEN(icms.SenderIcms ?? 0, 15, 2)
                                    });

                                    // Returning here keeps the second path from adding a second
                                    // ICMSUFDest group. A type 3 contributor with code 60 or 500
                                    // could pass that path's tests too, since neither code is in
                                    // cstICMSUF. The ICMS, IPI, II, PIS and COFINS groups are
                                    // already in the list, so nothing else is skipped.
                                    return list;
                                }
                            }
                        }
                    }

                    // Codes in this list never take the second path. Every other code can,
                    // including a null Cst, which is tested as 0.
                    var cstICMSUF = new[] { 40, 41, 101, 102, 103, 300, 400 };
                    
                    if (_invoice.InvoiceModel == EnumInvoiceModel.NFe)
                    {
                        // Only contributor type 3 qualifies here, with the same case-insensitive
                        // state test and consumer test as the first path.
                        if (_invoice.IcmsContributorTypeID != null && _invoice.IcmsContributorTypeID == 3 && _invoice.CompanyFatAddress.StateUF.ToLower() != _invoice.BillingAddress.State.ToLower() && _invoice.IsConsumer == 1)
                        {
                            // The same SP in-store exclusion as the first path.
                            if (!(_invoice.InvoiceModel == EnumInvoiceModel.NFe && _invoice.IsConsumer == 1 && _invoice.CompanyFatAddress.StateUF == "SP" && _invoice.CompanyFatAddress.StateUF == _invoice.DeliveryAddress.State && _invoice.InvoiceConsumerPresenceCode != null && _invoice.InvoiceConsumerPresenceCode == (int)EnumInvoiceConsumerPresenceCode.PresencialLoja))
                            {
                                // RegimeGate.Applies receives the company CRT and the key
                                // "AutonomousNFe.IcmsUfDest", and the group is added only when it
                                // returns true.
                                if (RegimeGate.Applies(_invoice.CompanyCrt, "AutonomousNFe.IcmsUfDest") && !cstICMSUF.Contains(icms?.Cst ?? 0) && _invoice?.IsExterior == false)
                                {
                                    // Unlike the first path, both bases come from icms.Bc instead
                                    // of BasisDestinationCalculation; the other fields are built
                                    // the same way. No return follows, and the method ends below
                                    // either way.
                                    list.Add(new
                                    {
                                        Type = "ICMSUFDest",
                                        vBCUFDest = NumericTools.FormatDecimalEN(icms.Bc ?? 0, 15, 2),
                                        vBCFCPUFDest = NumericTools.FormatDecimalEN(icms.Bc ?? 0, 15, 2),
                                        pFCPUFDest = NumericTools.FormatDecimalEN(icms.FcpAliquote ?? 0, 7, 4),
                                        pICMSUFDest = NumericTools.FormatDecimalEN(icms.StateAliquote ?? 0, 17, 4),
                                        pICMSInter = NumericTools.FormatDecimalEN(icms.InterStateAliquote ?? 0, 5, 2),
                                        pICMSInterPart = NumericTools.FormatDecimalEN(icms.InterStatePercentage ?? 0, 7, 4),
                                        vFCPUFDest = NumericTools.FormatDecimalEN((icms.FcpAliquote ?? 0) > 0 ? icms.Fcp ?? 0 : 0, 15, 2),
                                        vICMSUFDest = NumericTools.FormatDecimalEN(icms.ReceiverIcms ?? 0, 15, 2),
                                        vICMSUFRemet = NumericTools.FormatDecimalEN(icms.SenderIcms ?? 0, 15, 2),
                                    });
                                }
                            }
                        }
                    }
                }
            }

            // Reached whenever the first ICMSUFDest path did not return, including when no group
            // at all was added.
            return list;
        }
    }
}
