/*
 * Rebuilds the per-item tax lists of an invoice when at least one item has none. With no stored
 * XML path, or when recreation is forced, it sets the environment code and hands the invoice to
 * CalcItemTax. Otherwise it loads the stored XML and reads every det element's imposto block into
 * ICMS, PIS, COFINS, IPI and II tax records, each tagged with its nItem number. Those records are
 * then matched to invoice items by sequence number and linked to the item and to any existing tax
 * row of the same tribute. They replace every item's tax list, and the invoice is saved through
 * InvoiceBusiness and read back by ID.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Library;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RalsaZo.Models.Common;

namespace RalsaZo.Business.Fiscal
{
    public partial class InvoiceIssuerBusiness
    {
        /// <summary>
        /// Returns the same invoice object untouched when no work is needed, the CalcItemTax result
        /// on the recalculation path, and otherwise a freshly loaded copy after saving.
        /// forceRecreate only matters once the early check below has found an item without taxes.
        /// </summary>
        public Invoice RecoverItemTaxes(Invoice invoice, bool forceRecreate = false)
        {
            // Work starts when any single item has a null or empty tax list. An invoice whose
            // Items list is empty also returns here, because Any finds nothing.
            if (!invoice.Items.Any(x => x.InvoiceItemTaxList == null || x.InvoiceItemTaxList.Count < 1))
            {
                return invoice;
            }

            // Collects tax records for all items in one flat list. Each record carries its XML
            // item number in TempID until the linking step near the end replaces it with real item
            // IDs.
            List<InvoiceItemTax> taxList = new List<InvoiceItemTax>();

            // Both conditions are evaluated, and either one sends the invoice to recalculation
            // instead of XML parsing. A stored path that is present but unreachable is not caught
            // here and fails later at XDocument.Load.
            if (string.IsNullOrEmpty(invoice.XmlUrl) | forceRecreate)
            {
                // Production maps to 1 and every other environment maps to 2. The value is set
                // before CalcItemTax, so that method sees it on the invoice.
                invoice.Environment = Application.GetEnvironment(null) == ApplicationEnvironmentEnum.Production ? 1 : 2;
                invoice = CalcItemTax(invoice);
                return invoice;
            }

            // Elements are matched by local name only, so the namespace of the stored document
            // does not matter. Descendants searches the whole tree, so every det at any depth is
            // visited, in document order.
            foreach (XElement det in XDocument.Load(invoice.XmlUrl).Descendants().Where(x => x.Name.LocalName == "det").Select(c => c).ToList())
            {
                // The explicit int conversion of XAttribute throws when nItem is missing and a
                // FormatException when it is not an integer. This number is later compared with
                // InvoiceItemSequencial to find the owning item.
                int item = (int)det.Attribute("nItem");

                // SingleOrDefault returns null when imposto is absent, in which case the item gets
                // no taxes, and throws when a det contains more than one imposto.
                XElement imposto = det.Descendants().Where(x => x.Name.LocalName == "imposto").SingleOrDefault();

                if (imposto != null)
                {
                    #region "ICMS"

                    // The lookup is limited to this item's imposto, so ICMS elements of other
                    // items cannot match. A det with two ICMS elements makes SingleOrDefault
                    // throw.
                    XElement icms = imposto.Descendants().Where(x => x.Name.LocalName == "ICMS").SingleOrDefault();

                    if (icms != null)
                    {
                        InvoiceItemTax icmsItemTax = new InvoiceItemTax();

                        icmsItemTax.TaxTributeID = 1;
                        // The first descendant of ICMS is its group element, for example ICMS00 or
                        // ICMSSN102. Its name selects the switch case below and is then
                        // overwritten with "ICMS" once the fields have been read.
                        icmsItemTax.Name = icms.Descendants().First().Name.LocalName;
                        icmsItemTax.TempID = item;

                        switch (icmsItemTax.Name)
                        {
                            #region ICMS00
                            // In every case the explicit double and int conversions of XElement
                            // throw ArgumentNullException when the element is missing. Only the
                            // fields cast to double? or guarded by a null check are optional.
                            case "ICMS00":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CST").SingleOrDefault();
                                // The XML modBC value is stored plus one, so modBC 3 becomes
                                // IcmsTaxModeID 4. The other modBC and modBCST readings in this
                                // switch apply the same offset.
                                icmsItemTax.IcmsTaxModeID = (int)icms.Descendants().Where(x => x.Name.LocalName == "modBC").SingleOrDefault() + 1;
                                icmsItemTax.Bc = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBC").SingleOrDefault();
                                icmsItemTax.Aliq = (double)icms.Descendants().Where(x => x.Name.LocalName == "pICMS").SingleOrDefault();
                                icmsItemTax.Tax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMS").SingleOrDefault();
                                // In this group pFCP and vFCP are optional. When they are absent,
                                // the FCP fields keep their default values instead of the read
                                // throwing.
                                XElement pFCP = icms.Descendants().Where(x => x.Name.LocalName == "pFCP").SingleOrDefault();
                                if (pFCP != null)
                                    icmsItemTax.FcpAliquote = (double?)pFCP;
                                XElement vFCP = icms.Descendants().Where(x => x.Name.LocalName == "vFCP").SingleOrDefault();
                                if (vFCP != null)
                                    icmsItemTax.Fcp = (double?)vFCP;
                                break;
                            #endregion
                            #region ICMS10
                            // Every field here is required, including the FCP and ST rates and
                            // values. FcpAliquote is read from pFCPST, so the value written at the
                            // end of this case is the one that stands until the ICMSUFDest block.
                            case "ICMS10":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CST").SingleOrDefault();
                                icmsItemTax.IcmsTaxModeID = (int)icms.Descendants().Where(x => x.Name.LocalName == "modBC").SingleOrDefault() + 1;
                                icmsItemTax.Bc = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBC").SingleOrDefault();
                                icmsItemTax.Aliq = (double)icms.Descendants().Where(x => x.Name.LocalName == "pICMS").SingleOrDefault();
                                icmsItemTax.Tax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMS").SingleOrDefault();
                                icmsItemTax.FcpAliquote = (double)icms.Descendants().Where(x => x.Name.LocalName == "pFCPST").SingleOrDefault();
                                icmsItemTax.Fcp = (double)icms.Descendants().Where(x => x.Name.LocalName == "vFCP").SingleOrDefault();
                                icmsItemTax.IcmsSTTaxModeID = (int)icms.Descendants().Where(x => x.Name.LocalName == "modBCST").SingleOrDefault() + 1;
                                icmsItemTax.AliquotModality = (double)icms.Descendants().Where(x => x.Name.LocalName == "pMVAST").SingleOrDefault();
                                icmsItemTax.ReductionPercentual = (double)icms.Descendants().Where(x => x.Name.LocalName == "pRedBCST").SingleOrDefault();
                                icmsItemTax.BcST = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBCST").SingleOrDefault();
                                icmsItemTax.AliquoteSubstitution = (double)icms.Descendants().Where(x => x.Name.LocalName == "pICMSST").SingleOrDefault();
                                icmsItemTax.SubstituteTax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMSST").SingleOrDefault();
                                icmsItemTax.FcpAliquote = (double)icms.Descendants().Where(x => x.Name.LocalName == "pFCPST").SingleOrDefault();
                                icmsItemTax.FcpST = (double)icms.Descendants().Where(x => x.Name.LocalName == "vFCPST").SingleOrDefault();
                                break;
                            #endregion
                            #region ICMS20
                            // Base reduction here comes from pRedBC, the reduction of the item's
                            // own base. In ICMS10, ICMS30 and ICMSSN201/202, the same
                            // ReductionPercentual field instead holds pRedBCST.
                            case "ICMS20":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CST").SingleOrDefault();
                                icmsItemTax.Bc = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBC").SingleOrDefault();
                                icmsItemTax.ReductionPercentual = (double)icms.Descendants().Where(x => x.Name.LocalName == "pRedBC").SingleOrDefault();
                                icmsItemTax.Aliq = (double)icms.Descendants().Where(x => x.Name.LocalName == "pICMS").SingleOrDefault();
                                icmsItemTax.Tax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMS").SingleOrDefault();
                                icmsItemTax.TaxExemptionValue = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMSDeson").SingleOrDefault();
                                icmsItemTax.ExemptionCode = (int)icms.Descendants().Where(x => x.Name.LocalName == "motDesICMS").SingleOrDefault();
                                break;
                            #endregion
                            #region ICMS30
                            // Only ST fields are read in this case, plus the exemption value and
                            // reason. Bc, Aliq and Tax keep their defaults.
                            case "ICMS30":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CST").SingleOrDefault();
                                icmsItemTax.IcmsSTTaxModeID = (int)icms.Descendants().Where(x => x.Name.LocalName == "modBCST").SingleOrDefault() + 1;
                                icmsItemTax.AliquotModality = (double)icms.Descendants().Where(x => x.Name.LocalName == "pMVAST").SingleOrDefault();
                                icmsItemTax.ReductionPercentual = (double)icms.Descendants().Where(x => x.Name.LocalName == "pRedBCST").SingleOrDefault();
                                icmsItemTax.BcST = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBCST").SingleOrDefault();
                                icmsItemTax.AliquoteSubstitution = (double)icms.Descendants().Where(x => x.Name.LocalName == "pICMSST").SingleOrDefault();
                                icmsItemTax.SubstituteTax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMSST").SingleOrDefault();
                                icmsItemTax.FcpAliquote = (double)icms.Descendants().Where(x => x.Name.LocalName == "pFCPST").SingleOrDefault();
                                icmsItemTax.FcpST = (double)icms.Descendants().Where(x => x.Name.LocalName == "vFCPST").SingleOrDefault();
                                icmsItemTax.TaxExemptionValue = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMSDeson").SingleOrDefault();
                                icmsItemTax.ExemptionCode = (int)icms.Descendants().Where(x => x.Name.LocalName == "motDesICMS").SingleOrDefault();
                                break;
                            #endregion
                            #region ICMS40 ICMS41 ICMS50
                            // All three groups are read the same way. vBC, pICMS, vICMS,
                            // vICMSDeson and motDesICMS are all required, so a group lacking any
                            // of them throws.
                            case "ICMS40":
                            case "ICMS41":
                            case "ICMS50":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CST").SingleOrDefault();
                                icmsItemTax.Bc = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBC").SingleOrDefault();
                                icmsItemTax.Aliq = (double)icms.Descendants().Where(x => x.Name.LocalName == "pICMS").SingleOrDefault();
                                icmsItemTax.Tax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMS").SingleOrDefault();
                                icmsItemTax.TaxExemptionValue = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMSDeson").SingleOrDefault();
                                icmsItemTax.ExemptionCode = (int)icms.Descendants().Where(x => x.Name.LocalName == "motDesICMS").SingleOrDefault();
                                break;
                            #endregion
                            #region ICMS51
                            // Deferral data comes from pDif and vICMSDif in addition to the normal
                            // base, rate and value. All of them, together with pFCP and vFCP, must
                            // be present.
                            case "ICMS51":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CST").SingleOrDefault();
                                icmsItemTax.IcmsTaxModeID = (int)icms.Descendants().Where(x => x.Name.LocalName == "modBC").SingleOrDefault() + 1;
                                icmsItemTax.ReductionPercentual = (double)icms.Descendants().Where(x => x.Name.LocalName == "pRedBC").SingleOrDefault();
                                icmsItemTax.Bc = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBC").SingleOrDefault();
                                icmsItemTax.Aliq = (double)icms.Descendants().Where(x => x.Name.LocalName == "pICMS").SingleOrDefault();
                                icmsItemTax.DeferralAliquote = (double)icms.Descendants().Where(x => x.Name.LocalName == "pDif").SingleOrDefault();
                                icmsItemTax.DeferralValue = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMSDif").SingleOrDefault();
                                icmsItemTax.Tax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMS").SingleOrDefault();
                                icmsItemTax.FcpAliquote = (double)icms.Descendants().Where(x => x.Name.LocalName == "pFCP").SingleOrDefault();
                                icmsItemTax.Fcp = (double)icms.Descendants().Where(x => x.Name.LocalName == "vFCP").SingleOrDefault();
                                break;
                            #endregion
                            #region ICMS60
                            // Reads retained ST data. vBCSTRet, vICMSSubstituto and pFCPSTRet must
                            // exist here, unlike ICMSSN500, which reads the same tags as optional.
                            case "ICMS60":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CST").SingleOrDefault();
                                icmsItemTax.BcRetained = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBCSTRet").SingleOrDefault();
                                icmsItemTax.SubstituteTax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMSSubstituto").SingleOrDefault();
                                icmsItemTax.SubstituteTax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMSSubstituto").SingleOrDefault();
                                icmsItemTax.FcpAliquote = (double)icms.Descendants().Where(x => x.Name.LocalName == "pFCPSTRet").SingleOrDefault();
                                // Aliq is the total ST rate minus the FCP portion, and a missing
                                // pST counts as 0. For example, pST 20 and pFCPSTRet 2 give Aliq
                                // 18, while a missing pST with pFCPSTRet 2 gives −2.
                                icmsItemTax.Aliq = ((double?)icms.Descendants().Where(x => x.Name.LocalName == "pST").SingleOrDefault()).GetValueOrDefault() - icmsItemTax.FcpAliquote.GetValueOrDefault();
                                break;
                            #endregion
                            #region ICMS70
                            // Two reduction rates are kept apart. pRedBC goes to
                            // ReductionPercentual and pRedBCST goes to SubstReductionPercentual.
                            case "ICMS70":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CST").SingleOrDefault();
                                icmsItemTax.ReductionPercentual = (double)icms.Descendants().Where(x => x.Name.LocalName == "pRedBC").SingleOrDefault();
                                icmsItemTax.IcmsSTTaxModeID = (int)icms.Descendants().Where(x => x.Name.LocalName == "modBCST").SingleOrDefault() + 1;
                                icmsItemTax.Bc = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBC").SingleOrDefault();
                                icmsItemTax.Aliq = (double)icms.Descendants().Where(x => x.Name.LocalName == "pICMS").SingleOrDefault();
                                icmsItemTax.Tax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMS").SingleOrDefault();
                                icmsItemTax.AliquotModality = (double)icms.Descendants().Where(x => x.Name.LocalName == "pMVAST").SingleOrDefault();
                                icmsItemTax.FcpAliquote = (double)icms.Descendants().Where(x => x.Name.LocalName == "pFCP").SingleOrDefault();
                                icmsItemTax.Fcp = (double)icms.Descendants().Where(x => x.Name.LocalName == "vFCP").SingleOrDefault();
                                icmsItemTax.SubstReductionPercentual = (double)icms.Descendants().Where(x => x.Name.LocalName == "pRedBCST").SingleOrDefault();
                                icmsItemTax.BcST = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBCST").SingleOrDefault();
                                icmsItemTax.TaxExemptionValue = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMSDeson").SingleOrDefault();
                                icmsItemTax.ExemptionCode = (int)icms.Descendants().Where(x => x.Name.LocalName == "motDesICMS").SingleOrDefault();
                                break;
                            #endregion
                            #region ICMS90
                            // Only base, rate, value, FCP and exemption fields are read for this
                            // group, and each of them must be present. No ST fields are captured.
                            case "ICMS90":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CST").SingleOrDefault();
                                icmsItemTax.Bc = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBC").SingleOrDefault();
                                icmsItemTax.Aliq = (double)icms.Descendants().Where(x => x.Name.LocalName == "pICMS").SingleOrDefault();
                                icmsItemTax.Tax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMS").SingleOrDefault();
                                icmsItemTax.FcpAliquote = (double)icms.Descendants().Where(x => x.Name.LocalName == "pFCP").SingleOrDefault();
                                icmsItemTax.Fcp = (double)icms.Descendants().Where(x => x.Name.LocalName == "vFCP").SingleOrDefault();
                                icmsItemTax.TaxExemptionValue = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMSDeson").SingleOrDefault();
                                icmsItemTax.ExemptionCode = (int)icms.Descendants().Where(x => x.Name.LocalName == "motDesICMS").SingleOrDefault();
                                break;
                            #endregion
                            #region ICMSSN101
                            // Simples Nacional groups carry CSOSN instead of CST, but the code is
                            // stored in the same Cst field. For example, CSOSN 101 becomes Cst
                            // 101.
                            case "ICMSSN101":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CSOSN").SingleOrDefault();
                                icmsItemTax.AliqCred = (double)icms.Descendants().Where(x => x.Name.LocalName == "pCredSN").SingleOrDefault();
                                icmsItemTax.IcmsCred = (double)icms.Descendants().Where(x => x.Name.LocalName == "vCredICMSSN").SingleOrDefault();
                                break;
                            #endregion
                            #region ICMSSN102
                            // Only the CSOSN code is recorded for this group.
                            case "ICMSSN102":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CSOSN").SingleOrDefault();
                                break;
                            #endregion
                            #region ICMSSN201 ICMSSN202
                            // The ST base, rate and value (vBCST, pICMSST, vICMSST) are stored in
                            // the plain Bc, Aliq and Tax fields, not in BcST, AliquoteSubstitution
                            // or SubstituteTax as the CST groups do.
                            case "ICMSSN201":
                            case "ICMSSN202":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CSOSN").SingleOrDefault();
                                icmsItemTax.IcmsSTTaxModeID = (int)icms.Descendants().Where(x => x.Name.LocalName == "modBCST").SingleOrDefault() + 1;
                                icmsItemTax.AliquotModality = (double)icms.Descendants().Where(x => x.Name.LocalName == "pMVAST").SingleOrDefault();
                                icmsItemTax.ReductionPercentual = (double)icms.Descendants().Where(x => x.Name.LocalName == "pRedBCST").SingleOrDefault();
                                icmsItemTax.Bc = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBCST").SingleOrDefault();
                                icmsItemTax.Aliq = (double)icms.Descendants().Where(x => x.Name.LocalName == "pICMSST").SingleOrDefault();
                                icmsItemTax.Tax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMSST").SingleOrDefault();
                                icmsItemTax.FcpAliquote = (double)icms.Descendants().Where(x => x.Name.LocalName == "pFCPST").SingleOrDefault();
                                icmsItemTax.Fcp = (double)icms.Descendants().Where(x => x.Name.LocalName == "vFCPST").SingleOrDefault();
                                icmsItemTax.AliqCred = (double)icms.Descendants().Where(x => x.Name.LocalName == "pCredSN").SingleOrDefault();
                                icmsItemTax.IcmsCred = (double)icms.Descendants().Where(x => x.Name.LocalName == "vCredICMSSN").SingleOrDefault();
                                break;
                            #endregion
                            #region ICMSSN500
                            // Mirrors ICMS60, except that every reading is nullable. Absent
                            // retained fields become null, and the rate difference treats both
                            // missing values as 0: pST 12 with no pFCPSTRet gives Aliq 12.
                            case "ICMSSN500":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CSOSN").SingleOrDefault();
                                icmsItemTax.BcRetained = (double?)icms.Descendants().Where(x => x.Name.LocalName == "vBCSTRet").SingleOrDefault();
                                icmsItemTax.SubstituteTax = (double?)icms.Descendants().Where(x => x.Name.LocalName == "vICMSSubstituto").SingleOrDefault();
                                icmsItemTax.SubstituteTax = (double?)icms.Descendants().Where(x => x.Name.LocalName == "vICMSSubstituto").SingleOrDefault();
                                icmsItemTax.FcpAliquote = (double?)icms.Descendants().Where(x => x.Name.LocalName == "pFCPSTRet").SingleOrDefault();
                                icmsItemTax.Aliq = ((double?)icms.Descendants().Where(x => x.Name.LocalName == "pST").SingleOrDefault()).GetValueOrDefault() - icmsItemTax.FcpAliquote.GetValueOrDefault();
                                break;
                            #endregion
                            #region ICMSSN900
                            // vBC, pICMS and vICMS are required, and FCP comes from the ST tags
                            // pFCPST and vFCPST.
                            case "ICMSSN900":
                                icmsItemTax.Cst = (int)icms.Descendants().Where(x => x.Name.LocalName == "CSOSN").SingleOrDefault();
                                icmsItemTax.Bc = (double)icms.Descendants().Where(x => x.Name.LocalName == "vBC").SingleOrDefault();
                                icmsItemTax.Aliq = (double)icms.Descendants().Where(x => x.Name.LocalName == "pICMS").SingleOrDefault();
                                icmsItemTax.Tax = (double)icms.Descendants().Where(x => x.Name.LocalName == "vICMS").SingleOrDefault();
                                icmsItemTax.FcpAliquote = (double)icms.Descendants().Where(x => x.Name.LocalName == "pFCPST").SingleOrDefault();
                                icmsItemTax.Fcp = (double)icms.Descendants().Where(x => x.Name.LocalName == "vFCPST").SingleOrDefault();
                                break;
                            #endregion
                            // Any other group name yields a record holding only the tribute ID,
                            // item number and name.
                            default:
                                break;
                        }

                        // ICMSUFDest is looked up as a sibling of ICMS under imposto, and only
                        // when an ICMS element exists. Once present, all of its listed fields
                        // except vFCPUFDest are required.
                        XElement ICMSUFDest = imposto.Descendants().Where(x => x.Name.LocalName == "ICMSUFDest").SingleOrDefault();

                        if (ICMSUFDest != null)
                        {
                            icmsItemTax.BasisDestinationCalculation = (double)ICMSUFDest.Descendants().Where(x => x.Name.LocalName == "vBCUFDest").SingleOrDefault();
                            // This replaces whatever FCP rate the ICMS group stored, so for an
                            // item with ICMSUFDest the destination rate wins.
                            icmsItemTax.FcpAliquote = (double)ICMSUFDest.Descendants().Where(x => x.Name.LocalName == "pFCPUFDest").SingleOrDefault();
                            icmsItemTax.StateAliquote = (double)ICMSUFDest.Descendants().Where(x => x.Name.LocalName == "pICMSUFDest").SingleOrDefault();
                            icmsItemTax.InterStateAliquote = (double)ICMSUFDest.Descendants().Where(x => x.Name.LocalName == "pICMSInter").SingleOrDefault();
                            icmsItemTax.InterStatePercentage = (double)ICMSUFDest.Descendants().Where(x => x.Name.LocalName == "pICMSInterPart").SingleOrDefault();

                            if (icmsItemTax.FcpAliquote.HasValue)
                            {
                                // vFCPUFDest is read only for a positive rate. With pFCPUFDest 0,
                                // the Fcp value from the ICMS group is kept.
                                if (icmsItemTax.FcpAliquote > 0)
                                {
                                    icmsItemTax.Fcp = (double)ICMSUFDest.Descendants().Where(x => x.Name.LocalName == "vFCPUFDest").SingleOrDefault();
                                }
                            }
                            icmsItemTax.ReceiverIcms = (double)ICMSUFDest.Descendants().Where(x => x.Name.LocalName == "vICMSUFDest").SingleOrDefault();
                            icmsItemTax.SenderIcms = (double)ICMSUFDest.Descendants().Where(x => x.Name.LocalName == "vICMSUFRemet").SingleOrDefault();
                        }

                        // The group name has served its purpose as the switch key. Every ICMS
                        // record is stored under the common name with tribute ID 1.
                        icmsItemTax.Name = "ICMS";
                        taxList.Add(icmsItemTax);
                    }
                    #endregion

                    #region "PIS"

                    // PIS records use tribute ID 2 and require a CST element. For example, CST
                    // "01" parses to 1 and goes to the default branch.
                    XElement pis = imposto.Descendants().Where(x => x.Name.LocalName == "PIS").SingleOrDefault();

                    if (pis != null)
                    {
                        InvoiceItemTax pisItemTax = new InvoiceItemTax();

                        pisItemTax.TaxTributeID = 2;
                        pisItemTax.Name = "PIS";
                        pisItemTax.Cst = (int)pis.Descendants().Where(x => x.Name.LocalName == "CST").SingleOrDefault();
                        pisItemTax.TempID = item;

                        // Codes 4 and 6 to 9 keep only the CST. Code 3 reads the quantity-based
                        // fields, and any other code, such as 1, 2 or 49, reads the percentage
                        // fields, each of which may be absent.
                        switch (pisItemTax.Cst)
                        {
                            #region Aliquot and Flat
                            case 04:
                            case 06:
                            case 07:
                            case 08:
                            case 09:
                                break;
                            #endregion
                            #region Flat
                            case 03:
                                // For code 3 the quantity qBCProd is stored as Bc and the per-unit
                                // amount vAliqProd as Aliq, and all three tags are required.
                                pisItemTax.Bc = (double)pis.Descendants().Where(x => x.Name.LocalName == "qBCProd").SingleOrDefault();
                                pisItemTax.Aliq = (double)pis.Descendants().Where(x => x.Name.LocalName == "vAliqProd").SingleOrDefault();
                                pisItemTax.Tax = (double)pis.Descendants().Where(x => x.Name.LocalName == "vPIS").SingleOrDefault();
                                break;
                            #endregion
                            #region Aliquot
                            default:
                                // Each percentage field is checked with Any before reading, and an
                                // absent field is stored explicitly as null rather than left at
                                // its default.
                                if (pis.Descendants().Any(x => x.Name.LocalName == "vBC"))
                                {
                                    pisItemTax.Bc = (double?)pis.Descendants().Where(x => x.Name.LocalName == "vBC").SingleOrDefault();
                                }
                                else
                                {
                                    pisItemTax.Bc = null;
                                }
                                if (pis.Descendants().Any(x => x.Name.LocalName == "pPIS"))
                                {
                                    pisItemTax.Aliq = (double?)pis.Descendants().Where(x => x.Name.LocalName == "pPIS").SingleOrDefault();
                                }
                                else
                                {
                                    pisItemTax.Aliq = null;
                                }
                                if (pis.Descendants().Any(x => x.Name.LocalName == "vPIS"))
                                {
                                    pisItemTax.Tax = (double?)pis.Descendants().Where(x => x.Name.LocalName == "vPIS").SingleOrDefault();
                                }
                                else
                                {
                                    pisItemTax.Tax = null;
                                }
                                break;
                                #endregion
                        }

                        taxList.Add(pisItemTax);
                    }
                    #endregion

                    #region "COFINS"

                    // COFINS follows the PIS pattern exactly, with tribute ID 3 and the
                    // COFINS-specific rate and value tags.
                    XElement cofins = imposto.Descendants().Where(x => x.Name.LocalName == "COFINS").SingleOrDefault();

                    if (cofins != null)
                    {
                        InvoiceItemTax cofinsItemTax = new InvoiceItemTax();

                        cofinsItemTax.TaxTributeID = 3;
                        cofinsItemTax.Name = "COFINS";
                        cofinsItemTax.TempID = item;
                        cofinsItemTax.Cst = (int)cofins.Descendants().Where(x => x.Name.LocalName == "CST").SingleOrDefault();

                        // Same CST split as PIS: 4 and 6 to 9 carry nothing more, 3 is
                        // quantity-based, and all other codes read optional percentage fields.
                        switch (cofinsItemTax.Cst)
                        {
                            #region Aliquot and Flat
                            case 04:
                            case 06:
                            case 07:
                            case 08:
                            case 09:
                                break;
                            #endregion
                            #region Flat
                            case 03:
                                // Quantity base and per-unit amount go into Bc and Aliq, and every
                                // tag in this branch is mandatory.
                                cofinsItemTax.Bc = (double)cofins.Descendants().Where(x => x.Name.LocalName == "qBCProd").SingleOrDefault();
                                cofinsItemTax.Aliq = (double)cofins.Descendants().Where(x => x.Name.LocalName == "vAliqProd").SingleOrDefault();
                                cofinsItemTax.Tax = (double)cofins.Descendants().Where(x => x.Name.LocalName == "vCOFINS").SingleOrDefault();
                                break;
                            #endregion
                            #region Aliquot
                            default:
                                // Missing base, rate or value elements become null instead of
                                // throwing.
                                if (cofins.Descendants().Any(x => x.Name.LocalName == "vBC"))
                                {
                                    cofinsItemTax.Bc = (double?)cofins.Descendants().Where(x => x.Name.LocalName == "vBC").SingleOrDefault();
                                }
                                else
                                {
                                    cofinsItemTax.Bc = null;
                                }
                                if (cofins.Descendants().Any(x => x.Name.LocalName == "pCOFINS"))
                                {
                                    cofinsItemTax.Aliq = (double?)cofins.Descendants().Where(x => x.Name.LocalName == "pCOFINS").SingleOrDefault();
                                }
                                else
                                {
                                    cofinsItemTax.Aliq = null;
                                }
                                if (cofins.Descendants().Any(x => x.Name.LocalName == "vCOFINS"))
                                {
                                    cofinsItemTax.Tax = (double?)cofins.Descendants().Where(x => x.Name.LocalName == "vCOFINS").SingleOrDefault();
                                }
                                else
                                {
                                    cofinsItemTax.Tax = null;
                                }
                                break;
                                #endregion
                        }

                        taxList.Add(cofinsItemTax);
                    }
                    #endregion

                    #region "IPI"

                    // IPI records use tribute ID 4. CST, vBC, pIPI and vIPI are searched anywhere
                    // under the IPI element, and a missing one throws.
                    XElement ipi = imposto.Descendants().Where(x => x.Name.LocalName == "IPI").SingleOrDefault();

                    if (ipi != null)
                    {
                        InvoiceItemTax ipiItemTax = new InvoiceItemTax();

                        ipiItemTax.Name = "IPI";
                        ipiItemTax.TaxTributeID = 4;
                        ipiItemTax.TempID = item;
                        ipiItemTax.Cst = (int)ipi.Descendants().Where(x => x.Name.LocalName == "CST").SingleOrDefault();
                        ipiItemTax.Bc = (double)ipi.Descendants().Where(x => x.Name.LocalName == "vBC").SingleOrDefault();
                        ipiItemTax.Aliq = (double)ipi.Descendants().Where(x => x.Name.LocalName == "pIPI").SingleOrDefault();
                        ipiItemTax.Tax = (double)ipi.Descendants().Where(x => x.Name.LocalName == "vIPI").SingleOrDefault();

                        taxList.Add(ipiItemTax);
                    }
                    #endregion

                    #region "II"

                    // II records use tribute ID 5 and capture only the base, which is optional.
                    XElement ii = imposto.Descendants().Where(x => x.Name.LocalName == "II").SingleOrDefault();

                    if (ii != null)
                    {
                        InvoiceItemTax iiItemTax = new InvoiceItemTax();

                        iiItemTax.TaxTributeID = 5;
                        iiItemTax.TempID = item;
                        iiItemTax.Name = "II";

                        XElement Bc = ii.Descendants().Where(x => x.Name.LocalName == "vBC").SingleOrDefault();
                        if (Bc != null)
                        {
                            iiItemTax.Bc = (double?)Bc;
                        }
                        taxList.Add(iiItemTax);
                    }
                    #endregion
                }
            }

            #region Set itemID in Tax List
            // Links each record to its item by comparing the XML nItem with InvoiceItemSequencial.
            // A record whose number matches no item is left unlinked.
            taxList.ForEach(delegate (InvoiceItemTax tx)
            {
                InvoiceItem item = invoice.Items.FirstOrDefault(x => x.InvoiceItemSequencial == tx.TempID);
                if (item != null)
                {
                    tx.InvoiceItemID = item.InvoiceItemID;
                    // An existing tax row of the same tribute on the item supplies its
                    // InvoiceItemTaxID, and otherwise the ID is 0. For example, an item that
                    // already had an IPI row 57 gets its new IPI record tagged 57.
                    InvoiceItemTax itItemTax = item.InvoiceItemTaxList == null ? null : item.InvoiceItemTaxList.FirstOrDefault(t => t.TaxTributeID == tx.TaxTributeID);
                    tx.InvoiceItemTaxID = itItemTax == null ? 0 : itItemTax.InvoiceItemTaxID;
                }
            });
            #endregion

            #region Create the InvoiceItem.InvoiceItemTaxList and put in
            invoice.Items.ForEach(delegate (InvoiceItem it)
            {
                // Every item's list is replaced, including items that already had taxes before
                // this call. An item whose det had no imposto, or no recognised tax, ends with an
                // empty list.
                it.InvoiceItemTaxList = taxList.Where(tx => tx.InvoiceItemID == it.InvoiceItemID).ToList();
            });
            #endregion

            // A separate InvoiceBusiness is built from this class's installAttributes and logger
            // so the rebuilt tax lists can be saved.
            InvoiceBusiness invoiceBusiness = new InvoiceBusiness(installAttributes, logger);
            invoiceBusiness.SaveInvoice(invoice);

            // The invoice is re-read by ID after saving, so callers receive the stored form rather
            // than the object that was modified here.
            return invoiceBusiness.Get(invoice.InvoiceID);

        }
    }
}
