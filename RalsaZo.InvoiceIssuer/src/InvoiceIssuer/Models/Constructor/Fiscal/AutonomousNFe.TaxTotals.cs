/*
 * Computes the invoice-level tax totals from the per-item tax lists and stores each one as a
 * formatted string field on the NFe builder. setTax first reshapes the ICMS and ICMS-ST lists. ST
 * entries that carry an ordinary base move into the ICMS list, and ST values are copied into new
 * entries whose ordinary base, tax, rate and FCP slots hold the ST figures, so the later sums only
 * read Bc, Tax and Fcp. It then sums ISSQN, ICMS, interstate destination and sender shares, FCP,
 * ST, II, IPI, PIS and COFINS, and builds the invoice total. Finally it calls setIBSCBSTotals and
 * composes the approximate-tax text, assigning all totals only when _invoice.Items is not null.
 */
using RalsaZo.InvoiceIssuer.Models.Constructor.Base;
using RalsaZo.InvoiceIssuer.Models.Enumeration.Fiscal;
using RalsaZo.InvoiceIssuer.Models.Fiscal;
using RalsaZo.InvoiceIssuer.Utility.Tools;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.InvoiceIssuer.Models.Constructor.Fiscal
{
    public partial class AutonomousNFe : BaseAutonomous
    {
        protected virtual void setTax()
        {
            // Null entries are dropped so the loops below can read their fields. A null list from
            // the getter stays null. The ISSQN list is used as returned.
            List<InvoiceItemTax> listIcms = getListIcms()?.Where(x => x != null).ToList();
            List<InvoiceItemTax> listIcmsSt = getListIcmsSt()?.Where(x => x != null).ToList();
            List<InvoiceItemTax> listIssqn = getListIssqn();
            // Built only from ICMS entries present before any ST entry is moved in, so moved
            // entries never get a copy here.
            List<InvoiceItemTax> stCopies = new List<InvoiceItemTax>();

            foreach (InvoiceItemTax icmsTax in listIcms)
            {
                if (icmsTax.BcST.HasValue)
                {
                    // The copy carries no Cst and no BcST. A null Cst passes the CST filters below
                    // (as 0, or as not equal to 500), and the second ST walk will not convert the
                    // copy again.
                    stCopies.Add(new InvoiceItemTax
                    {
                        Bc = icmsTax.BcST,
                        Tax = icmsTax.SubstituteTax,
                        Aliq = icmsTax.AliquoteSubstitution,
                        Fcp = icmsTax.FcpST,
                        FcpAliquote = icmsTax.FcpAliquote,
                    });
                }
            }

            // Walks the list while removing from it. index only advances past kept entries,
            // because a removal shifts the next entry into the same slot. Example: [A(Bc 10, BcST
            // 20), B(Bc 0)]. Pass 1 moves A to listIcms and movedWithStBase. Pass 2 finds B at
            // index 0, keeps it and sets index to 1.
            int index = 0;
            int count = listIcmsSt.Count;
            List<InvoiceItemTax> movedWithStBase = new List<InvoiceItemTax>();
            bool anyMovedWithStBase = false;
            for (var i = 0; i < count; i++)
            {
                InvoiceItemTax invoiceItemTax = listIcmsSt[index];
                if (invoiceItemTax.Bc.HasValue && invoiceItemTax.Bc.Value > 0)
                {
                    // The entry now counts toward the ICMS totals with its own Bc.
                    listIcmsSt.Remove(invoiceItemTax);
                    listIcms.Add(invoiceItemTax);

                    if (!invoiceItemTax.BcST.HasValue || invoiceItemTax.BcST.Value <= 0)
                    {
                        // The entry was already removed above, so this Remove finds nothing. An
                        // entry with no positive ST base ends up only in listIcms.
                        listIcmsSt.Remove(invoiceItemTax);
                        continue;
                    }

                    anyMovedWithStBase = true;
                    movedWithStBase.Add(invoiceItemTax);
                    listIcmsSt.Remove(invoiceItemTax);

                    continue;
                }

                // Entries whose Bc is null or not positive stay in the ST list.
                index++;
            }

            if (anyMovedWithStBase)
            {
                // When any moved entry has a positive ST base, the ST list becomes just those
                // entries. Any entry that stayed because its Bc was not positive is left out from
                // here on.
                listIcmsSt = movedWithStBase;
            }

            listIcmsSt.AddRange(stCopies);

            if (_invoice.Items != null) {
                // The ISSQN service value is always zero. Only tax and base are summed from the
                // ISSQN list.
                IssqnTotalServiceValue = NumericTools.FormatDecimalEN(0.0, 15, 2);
                IssqnTotalTaxValue = NumericTools.FormatDecimalEN(listIssqn.Sum((InvoiceItemTax tax) => tax.Tax ?? 0.0), 15, 2);
                IssqnCalculationBase = NumericTools.FormatDecimalEN(listIssqn.Sum((InvoiceItemTax tax) => tax.Bc ?? 0.0), 15, 2);

                if (listIcmsSt != null)
                {
                    // Second in-place walk. Each entry with a positive BcST is removed and a new
                    // entry holding its ST figures is appended at the end. The loop runs the
                    // original count of iterations, so each original entry is visited once and
                    // appended entries are not. Example: [X(BcST 30), Y] becomes [Y, X'] with
                    // X'.Bc = 30. Entries moved with an ST base are converted here, so they feed
                    // the ST sums while their ordinary Bc stays in listIcms.
                    index = 0;
                    count = listIcmsSt.Count;
                    for (var i = 0; i < count; i++)
                    {
                        InvoiceItemTax invoiceItemTax = listIcmsSt[index];
                        if (invoiceItemTax.BcST.HasValue && invoiceItemTax.BcST.Value > 0)
                        {
                            listIcmsSt.Remove(invoiceItemTax);
                            listIcmsSt.Add(new InvoiceItemTax
                            {
                                Bc = invoiceItemTax.BcST,
                                Tax = invoiceItemTax.SubstituteTax,
                                Aliq = invoiceItemTax.AliquoteSubstitution,
                                Fcp = invoiceItemTax.FcpST,
                                FcpAliquote = invoiceItemTax.FcpAliquote,
                            });
                            continue;
                        }

                        index++;
                    }

                    // A null Cst counts as 0 and is therefore never excluded. The base total skips
                    // CSTs 41, 40 and 102. The tax total skips 41 and 53.
                    int[] cstBcIcmsFree = new int[3] { 41, 40, 102 };
                    int[] cstVIcmsFree = new int[2] { 41, 53 };

                    IcmsTotvBC = NumericTools.FormatDecimalEN((from c in listIcms
                                                               where !cstBcIcmsFree.Contains(c.Cst ?? 0)
                                                               select c.Bc ?? 0.0).Sum(), 15, 2);
                    IcmsTotvICMS = NumericTools.FormatDecimalEN((from c in listIcms
                                                                 where !cstVIcmsFree.Contains(c.Cst ?? 0)
                                                                 select c.Tax ?? 0.0).Sum(), 15, 2);

                    var icmsTotvICMSDesonNumber = listIcms.Sum(c => c.TaxExemptionValue ?? 0.0);
                    IcmsTotvICMSDeson = NumericTools.FormatDecimalEN(icmsTotvICMSDesonNumber, 15, 2);

                    var icmsTotvICMSDeferralNumber = listIcms.Sum(x => x.DeferralValue ?? 0.0);
                    IcmsTotvICMSDeferral = NumericTools.FormatDecimalEN(icmsTotvICMSDeferralNumber, 15, 2);
                    // This adds the rates themselves across entries. It is not a weighted rate.
                    var icmsTotpICMSDeferral = listIcms.Sum(x => x.DeferralAliquote ?? 0.0);
                    IcmsTotpICMSDeferral = NumericTools.FormatDecimalEN(icmsTotpICMSDeferral, 15, 2);

                    var icmsTotpBCSinglePhase = listIcms.Sum(x => x.BcSinglePhase ?? 0.0);
                    IcmsTotpBCSinglePhase = NumericTools.FormatDecimalEN(icmsTotpBCSinglePhase, 15, 2);
                    var icmsTotpSinglePhase = listIcms.Sum(x => (x.TaxSinglePhase ?? 0.0));
                    IcmsTotpSinglePhase = NumericTools.FormatDecimalEN(icmsTotpSinglePhase, 15, 2);

                    var icmsTotpBCSinglePhaseRetained = listIcms.Sum(x => x.BcSinglePhaseRetained ?? 0.0);
                    IcmsTotpBCSinglePhaseRetained = NumericTools.FormatDecimalEN(icmsTotpBCSinglePhaseRetained, 15, 2);
                    var icmsTotpSinglePhaseRetained = listIcms.Sum(x => (x.TaxRetained ?? 0.0));
                    IcmsTotpSinglePhaseRetained = NumericTools.FormatDecimalEN(icmsTotpSinglePhaseRetained, 15, 2);

                    // Each entry is rounded to 2 places with banker's rounding before summing.
                    // Example: Bc 100.05 and Aliq 12 give 12.006, which rounds to 12.01.
                    var icmsTotvICMSOpDeferral = listIcms.Sum(x => Math.Round(x.Bc.GetValueOrDefault(0) * (x.Aliq.GetValueOrDefault(0) / 100), 2, MidpointRounding.ToEven));
                    IcmsTotvICMSOpDeferral = NumericTools.FormatDecimalEN(icmsTotvICMSOpDeferral, 15, 2);

                    // Takes the ICMS FCP sum on most branches below. On the fedIcms branch it
                    // stays 0 unless an item's first ICMS tax has CST 60 or 500.
                    double fcpHolder = 0.0;
                    // The destination and sender shares are only computed for model NFe,
                    // contributor type 3 or 1, and company and billing states that differ when
                    // compared case-insensitively.
                    if (_invoice.InvoiceModel == EnumInvoiceModel.NFe)
                    {
                        if (_invoice.IcmsContributorTypeID.HasValue)
                        {
                            if (_invoice.IcmsContributorTypeID!.Value == 3 || _invoice.IcmsContributorTypeID!.Value == 1)
                            {
                                if (_invoice.CompanyFatAddress.StateUF.ToLower() != _invoice.BillingAddress.State.ToLower())
                                {
                                    // This exemption needs all of: consumer, company state SP
                                    // equal to the delivery state, and presence code 1.
                                    bool noDifal = _invoice.InvoiceModel == EnumInvoiceModel.NFe && _invoice.IsConsumer == 1 && _invoice.CompanyFatAddress!.StateUF == "SP" && _invoice!.CompanyFatAddress.StateUF == _invoice.DeliveryAddress.State
                                        && _invoice.InvoiceConsumerPresenceCode != null && _invoice.InvoiceConsumerPresenceCode == 1;

                                    if (!noDifal && _invoice.IsConsumer == 1 && !_invoice.IsExterior)
                                    {
                                        // Takes the first tax with TributeID 1 from each item that
                                        // has one, in item order.
                                        var fedIcms = _invoice.Items.Select(x => x.InvoiceItemTaxList.FirstOrDefault(c => c.TaxTributeID == (int)EnumTaxTribute.ICMS)).Where(x => x != null);
                                        bool isFinalContributor = false;

                                        // Only contributor type 1 with no CST 60 or 500 among the
                                        // first ICMS taxes drops fedIcms. Every other case sets
                                        // isFinalContributor to true. So the CRT test combined
                                        // with it in the filters below never excludes an entry.
                                        // fedIcms is a deferred query and is re-run by each Where
                                        // and Sum.
                                        if (_invoice.IcmsContributorTypeID!.Value == 1 && fedIcms.Where(x => x.Cst == 60 || x.Cst == 500).ToList().Count <= 0)
                                        {
                                            fedIcms = null;
                                        }
                                        else
                                        {
                                            isFinalContributor = true;
                                        }

                                        if (fedIcms == null)
                                        {
                                            IcmsTotvFCPUFDest = NumericTools.FormatDecimalEN(0.0, 15, 2);
                                            IcmsTotvICMSUFDest = NumericTools.FormatDecimalEN(0.0, 15, 2);
                                            IcmsTotvICMSUFRemet = NumericTools.FormatDecimalEN(0.0, 15, 2);

                                            // Only contributor type 1 reaches this branch, so this
                                            // sum always runs here.
                                            if (_invoice.IcmsContributorTypeID == 1)
                                            {
                                                fcpHolder = listIcms.Sum(c => c.Fcp ?? 0.0);
                                            }
                                        }
                                        else
                                        {
                                            // The non-short-circuit | evaluates both operands.
                                            // Destination FCP sums only entries that have a
                                            // ReceiverIcms value.
                                            IcmsTotvFCPUFDest = NumericTools.FormatDecimalEN(fedIcms.Where(d => d.ReceiverIcms != null && ((_invoice.CompanyCrt != 1 && _invoice.CompanyCrt != 4) | isFinalContributor)).Sum(c => c.Fcp ?? 0.0), 15, 2);
                                            IcmsTotvICMSUFDest = NumericTools.FormatDecimalEN(fedIcms.Where(d => d.Name == "ICMS" && ((_invoice.CompanyCrt != 1 && _invoice.CompanyCrt != 4) | isFinalContributor)).Sum(c => c.ReceiverIcms ?? 0.0), 15, 2);
                                            IcmsTotvICMSUFRemet = NumericTools.FormatDecimalEN(fedIcms.Where(d => d.ReceiverIcms != null && ((_invoice.CompanyCrt != 1 && _invoice.CompanyCrt != 4) | isFinalContributor)).Sum(c => c.SenderIcms ?? 0.0), 15, 2);

                                            // These two additional-information figures are
                                            // filtered by name and ST mode only, without the CRT
                                            // test.
                                            additionalInformationDIFALDest = NumericTools.FormatDecimalEN(fedIcms.Where(d => d.Name == "ICMS").Sum(c => c.ReceiverIcms ?? 0.0), 15, 2);
                                            additionalInformationDIFALRemet = NumericTools.FormatDecimalEN(fedIcms.Where(d => d.IcmsSTTaxModeID != null).Sum(c => c.SenderIcms ?? 0.0), 15, 2);

                                            // Without a CST 60 or 500 entry, the ICMS FCP total on
                                            // this branch stays zero.
                                            if (fedIcms.Where(x => x.Cst == 60 || x.Cst == 500).ToList().Count > 0)
                                            {
                                                fcpHolder = listIcms.Sum(c => c.Fcp ?? 0.0);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Exempt, non-consumer or exterior sales zero the
                                        // interstate shares and use the full ICMS FCP sum. The
                                        // branches below do the same for matching states, other
                                        // contributor types, no contributor type and non-NFe
                                        // models.
                                        IcmsTotvFCPUFDest = NumericTools.FormatDecimalEN(0.0, 15, 2);
                                        IcmsTotvICMSUFDest = NumericTools.FormatDecimalEN(0.0, 15, 2);
                                        IcmsTotvICMSUFRemet = NumericTools.FormatDecimalEN(0.0, 15, 2);

                                        fcpHolder = listIcms.Sum(c => c.Fcp ?? 0.0);
                                    }
                                }
                                else
                                {
                                    IcmsTotvFCPUFDest = NumericTools.FormatDecimalEN(0.0, 15, 2);
                                    IcmsTotvICMSUFDest = NumericTools.FormatDecimalEN(0.0, 15, 2);
                                    IcmsTotvICMSUFRemet = NumericTools.FormatDecimalEN(0.0, 15, 2);

                                    fcpHolder = listIcms.Sum(c => c.Fcp ?? 0.0);
                                }
                            }
                            else
                            {
                                IcmsTotvFCPUFDest = NumericTools.FormatDecimalEN(0.0, 15, 2);
                                IcmsTotvICMSUFDest = NumericTools.FormatDecimalEN(0.0, 15, 2);
                                IcmsTotvICMSUFRemet = NumericTools.FormatDecimalEN(0.0, 15, 2);

                                fcpHolder = listIcms.Sum(c => c.Fcp ?? 0.0);
                            }
                        }
                        else
                        {
                            IcmsTotvFCPUFDest = NumericTools.FormatDecimalEN(0.0, 15, 2);
                            IcmsTotvICMSUFDest = NumericTools.FormatDecimalEN(0.0, 15, 2);
                            IcmsTotvICMSUFRemet = NumericTools.FormatDecimalEN(0.0, 15, 2);

                            fcpHolder = listIcms.Sum(c => c.Fcp ?? 0.0);
                        }
                    }
                    else
                    {
                        IcmsTotvFCPUFDest = NumericTools.FormatDecimalEN(0.0, 15, 2);
                        IcmsTotvICMSUFDest = NumericTools.FormatDecimalEN(0.0, 15, 2);
                        IcmsTotvICMSUFRemet = NumericTools.FormatDecimalEN(0.0, 15, 2);


                        fcpHolder = listIcms.Sum(c => c.Fcp ?? 0.0);
                    }

                    // ST FCP comes from the converted ST entries, whose Fcp holds the original
                    // FcpST.
                    var fcpST = listIcmsSt.Sum(c => c.Fcp ?? 0.0);

                    if (listIcmsSt.Sum(c => c.Bc ?? 0.0) > 0 || listIcmsSt.Sum(c => c.Tax ?? 0.0) > 0) //se for diferente de zero apenas preenche
                    {
                        IcmsTotvFCPST = NumericTools.FormatDecimalEN(fcpST, 15, 2);
                    }
                    else
                    {
                        IcmsTotvFCPST = NumericTools.FormatDecimalEN(0.0, 15, 2);
                    }

                    if (listIcms.Sum(c => c.Tax ?? 0.0) > 0) //se for diferente de zero apenas preenche
                    {
                        IcmsTotvFCP = NumericTools.FormatDecimalEN(fcpHolder, 15, 2);
                    }
                    else
                    {
                        IcmsTotvFCP = NumericTools.FormatDecimalEN(0.0, 15, 2);
                    }

                    // CST 500 is excluded. Converted entries have a null Cst, so they are
                    // included.
                    IcmsTotvBCST = NumericTools.FormatDecimalEN((from c in listIcmsSt
                                                                 where c.Cst != 500
                                                                 select c.Bc ?? 0.0).Sum(), 15, 2);
                    // Kept in a field rather than a local because the invoice total below adds it.
                    icmsTotvST = (from c in listIcmsSt
                                  where c.Cst != 500
                                  select c.Tax ?? 0.0).Sum();
                    IcmsTotvST = NumericTools.FormatDecimalEN(icmsTotvST, 15, 2);
                    // Example: fcpHolder 2.00 and fcpST 1.50 give a TotalFCP of 3.50. Both are
                    // added even if the FCP fields above were zeroed.
                    TotalFCP = NumericTools.FormatDecimalEN(fcpHolder + fcpST, 15, 2);

                    IcmsTotvFCPSTRet = NumericTools.FormatDecimalEN(listIcmsSt!.Sum(x => x.vFCPSTRet ?? 0.0), 15, 2);

                    IcmsTotvProd = NumericTools.FormatDecimalEN(_invoice.ProductTotal, 15, 2);
                    IcmsTotvFrete = NumericTools.FormatDecimalEN(_invoice.Shipping, 15, 2);
                    IcmsTotvSeg = NumericTools.FormatDecimalEN(_invoice.Insurance, 15, 2);
                    IcmsTotvDesc = NumericTools.FormatDecimalEN(_invoice.Discount, 15, 2);

                    List<InvoiceItemTax> ii = new List<InvoiceItemTax>();
                    // Collects every II entry of every item, not just the first one per item.
                    _invoice.Items.ForEach(x => ii.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == Convert.ToInt32(EnumTaxTribute.II))));
                    icmsTotvII = ii.Sum(c => c.Tax ?? 0.0);
                    IcmsTotvII = NumericTools.FormatDecimalEN(icmsTotvII, 15, 2);

                    List<InvoiceItemTax> ipi = new List<InvoiceItemTax>();
                    _invoice.Items.ForEach(x => ipi.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == Convert.ToInt32(EnumTaxTribute.IPI))));

                    // On a devolution icmsTotvIPI is not reassigned here, so the formatted IPI
                    // total and the invoice total use whatever value the field already holds.
                    if (!IsDevolution)
                    {
                        icmsTotvIPI = ipi.Sum(c => c.Tax ?? 0.0);
                    }

                    IcmsTotvIPI = NumericTools.FormatDecimalEN(icmsTotvIPI, 15, 2);

                    List<InvoiceItemTax> pis = new List<InvoiceItemTax>();
                    _invoice.Items.ForEach(x => pis.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == Convert.ToInt32(EnumTaxTribute.PIS))));
                    IcmsTotvPIS = NumericTools.FormatDecimalEN(pis.Sum(c => c.Tax ?? 0.0), 15, 2);

                    List<InvoiceItemTax> cofins = new List<InvoiceItemTax>();
                    _invoice.Items.ForEach(x => cofins.AddRange(x.InvoiceItemTaxList.Where(y => y.TaxTributeID == Convert.ToInt32(EnumTaxTribute.COFINS))));
                    IcmsTotvCOFINS = NumericTools.FormatDecimalEN(cofins.Sum(c => c.Tax ?? 0.0), 15, 2);

                    IcmsTotvOutro = NumericTools.FormatDecimalEN(_invoice.GeneralTaxes, 15, 2);
                    // Example: Total 100, II 0, IPI 5, ST 10 and fcpST 1 give 116.00.
                    IcmsTotvNF = NumericTools.FormatDecimalEN(_invoice.Total + icmsTotvII + icmsTotvIPI + icmsTotvST + fcpST, 15, 2);

                    // Runs after every ICMS, ST and federal total above has been assigned.
                    setIBSCBSTotals();

                    TotalTaxFormatted = ValidateTotalTax(_invoice.Items.Sum(x => x.TotalTax));

                    double sumTotalTax = 0.0;

                    // The item TotalTax sum is only kept as the fallback when the invoice's own
                    // TotalTax is zero.
                    if (_invoice.TotalTax == 0)
                    {
                        sumTotalTax = _invoice.Items.Sum(x => x.TotalTax);
                    }

                    ApproximateTaxFormatted = string.Empty;
                    ApproximateTax = string.Empty;
                    double approximateTax = 0.0;

                    // Each positive component adds a pt-BR formatted "R$" fragment and its amount.
                    // Example: Municipal 1.5 and Federal 3 produce two fragments and an
                    // approximateTax of 4.5.
                    if (_invoice.MunicipalTax > 0)
                    {
                        ApproximateTaxFormatted += "R$ " + NumericTools.FormatDecimalPtBr(_invoice.MunicipalTax, 15, 2) + " Municipal, ";
                        approximateTax += _invoice.MunicipalTax;
                    }

                    if (_invoice.StateTax > 0)
                    {
                        ApproximateTaxFormatted += "R$ " + NumericTools.FormatDecimalPtBr(_invoice.StateTax, 15, 2) + " Estadual, ";
                        approximateTax += _invoice.StateTax;
                    }

                    if (_invoice.FederalTax > 0)
                    {
                        ApproximateTaxFormatted += "R$ " + NumericTools.FormatDecimalPtBr(_invoice.FederalTax, 15, 2) + " Federal, ";
                        approximateTax += _invoice.FederalTax;
                    }

                    if (_invoice.ImportTax > 0)
                    {
                        ApproximateTaxFormatted += "R$ " + NumericTools.FormatDecimalPtBr(_invoice.ImportTax, 15, 2) + " Importação, ";
                        approximateTax += _invoice.ImportTax;
                    }

                    // The item sum is used only when no component was positive.
                    if ((approximateTax == 0) && (sumTotalTax > 0))
                    {
                        ApproximateTaxFormatted += "R$ " + NumericTools.FormatDecimalPtBr(sumTotalTax, 15, 2) + " ";
                        approximateTax = sumTotalTax;
                    }

                    // Complementary invoices and invoices with no sale CFOP item report "0.00",
                    // though the text above is still built.
                    ApproximateTax = _invoice.IsComplementary == false ? NumericTools.FormatDecimalEN(approximateTax, 15, 2) : "0.00";
                    ApproximateTax = _invoice.Items.Any(x => x.IsCfopSale == true) ? ApproximateTax : "0.00";

                    // When IbptSource is null, the source text falls back to IBPT.
                    ApproximateTaxFormatted += ("Fonte: " + (_invoice.IbptSource ?? "IBPT"));

                    // listIcmsSt cannot be null here because of the enclosing check. CompanyIEST
                    // is otherwise left as it was.
                    if ((listIcmsSt == null) || (listIcmsSt.Count <= 0) || _invoice.Company!.IbsCbsExclusiveTaxpayer || IsDanfeSimplifiedType2)
                    {
                        CompanyIEST = string.Empty;
                    }
                }
            }
        }
    }
}
