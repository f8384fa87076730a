/*
 * Turns loose tax calculation records (TaxCalc) into tax matrices, and expands a tax matrix back
 * into TaxCalc records when it is saved. CheckAndGroupTaxCalc loads the records that have no
 * matrix and are not system records, and groups those that share the same fiscal attributes.
 * BuildTaxMatrix then derives each matrix's name, flags, rates and rules from the group's first
 * record before handing the list to the data layer. SaveTaxMatrix goes the other way: CreateTaxes
 * recurses over tribute ids, and the CreateFilterStep methods form the cross product of state,
 * product type, NCM and product rules. Each result is checked for conflicts before any insert or
 * update.
 */
using RalsaZo.Common;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.DataAccess.Configuration;
using RalsaZo.DataAccess.Tax;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Tax;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Business.Tax
{
    /// <summary>
    /// Business service for tax matrices; it keeps no state of its own beyond the two injected
    /// values and builds a fresh data-access object on every call.
    /// </summary>
    public class TaxMatrixBusiness
    {
        /// <summary>
        /// Passed unchanged to every data-access and business object this class creates, together
        /// with the logger.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public TaxMatrixBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        const string CACHE_KEY_VALIDATION = "ClientImport_{0}_{1}";
        private const int EXPIRATION_MINUTES_CACHE_VALIDATION = 60;

        /// <summary>
        /// Reads one matrix by id straight from the data layer.
        /// </summary>
        public TaxMatrix GetTaxMatrix(int taxMatrixID)
        {
            return new TaxMatrixDataAccess(installAttributes, logger).Get(taxMatrixID);
        }

        /// <summary>
        /// Lists matrices page by page, with every filter passed through as given; the tax regime
        /// filter always comes from the stored fiscal settings.
        /// </summary>
        public PagedList<TaxMatrix> GetPagedList(int page, int pageSize, string searchTerm, int? taxClassID,
            int? taxTributeID, int? invoiceModelID, double? aliquoteIni, double? aliquoteFim, string activityCodeName,
            string taxationCode, int? invoiceUFID, string productName, string cfop, string ncm, string csts_csosn, int? ItemTypeID)
        {
            //Faz o agrupamento das incidencias/regras fiscais de acordo com os atributos definidos
            CheckAndGroupTaxCalc();
            FiscalDataAccess fiscalDataAccess = new FiscalDataAccess(installAttributes, logger);
            // The fiscal record's TaxRegimeID becomes the last argument, so only matrices of the
            // current regime are listed.
            RalsaZo.Models.Fiscal.Fiscal fiscal = fiscalDataAccess.Get();
            return new TaxMatrixDataAccess(installAttributes, logger).GetPagedList(page, pageSize, searchTerm, taxClassID,
                taxTributeID, invoiceModelID, aliquoteIni, aliquoteFim, activityCodeName, taxationCode, invoiceUFID, 
                productName, cfop, ncm, csts_csosn,  ItemTypeID, fiscal.TaxRegimeID);
        }

        /// <summary>
        /// Groups the pending TaxCalc records in quadratic time: each record not yet grouped opens
        /// a group, and a full scan pulls in every other ungrouped record whose attributes all
        /// match it. IsGrouped is set on the loaded objects, so no record ends up in two groups.
        /// Nothing is built when no record qualifies.
        /// </summary>
        public void CheckAndGroupTaxCalc()
        {
            var list = new TaxCalcDataAccess(this.installAttributes, logger).List();

            // Only records not yet linked to a matrix and not flagged InSystem take part; all the
            // others are dropped before grouping.
            list = list.Where(x => (!x.TaxMatrixID.HasValue && x.InSystem == false)).ToList();

            if (list.Count > 0)
            {
                List<TaxCalc> groupedTaxCalc = new List<TaxCalc>();
                List<TaxMatrix> taxMatrixList = new List<TaxMatrix>();
                //agrupa as incidencias fiscais a partir dos seguintes atributos
                foreach (var firstTaxCalc in list)
                {
                    // A record already pulled into an earlier group is skipped here, so it never
                    // opens a group of its own.
                    if (firstTaxCalc.IsGrouped == false)
                    {
                        // Marking the opener before the scan keeps the inner loop from adding it a
                        // second time when it meets itself in the list.
                        firstTaxCalc.IsGrouped = true;
                        groupedTaxCalc.Add(firstTaxCalc);
                        for (int i = 0; i < list.Count; i++)
                        {
                            TaxCalc taxCalc = list[i];
                            // Regime, class, invoice model, destination state, item, CFOP, item
                            // type, NCM and homologation flag must all be equal; nullable ids
                            // compare equal when both are null. For example, PIS and COFINS
                            // records for the same NFe, state and CFOP end up in one group.
                            if (firstTaxCalc.TaxRegimeID == taxCalc.TaxRegimeID)
                            {
                                if (firstTaxCalc.TaxClassID == taxCalc.TaxClassID &&
                                    firstTaxCalc.InvoiceModelID == taxCalc.InvoiceModelID)
                                {

                                    if (firstTaxCalc.StateDestinationID == taxCalc.StateDestinationID && firstTaxCalc.ItemID == taxCalc.ItemID)
                                    {
                                        if (firstTaxCalc.TaxCfopID == taxCalc.TaxCfopID)
                                        {
                                            if (firstTaxCalc.ItemTypeID == taxCalc.ItemTypeID)
                                            {
                                                // NCM is compared through the loaded Ncm object's
                                                // id, and null-conditional access makes two records
                                                // that both lack an Ncm count as equal.
                                                if (firstTaxCalc.Ncm?.NcmID == taxCalc.Ncm?.NcmID &&
                                                    firstTaxCalc.InHomologation == taxCalc.InHomologation && !taxCalc.IsGrouped)
                                                {
                                                    groupedTaxCalc.Add(taxCalc);
                                                    list[i].IsGrouped = true;
                                                }
                                            }
                                        }

                                    }

                                }
                            }

                        }

                        // Each group becomes a bare matrix that holds only its records;
                        // BuildTaxMatrix fills in everything else.
                        TaxMatrix taxMatrix = new TaxMatrix()
                        {
                            GroupedTaxCalc = groupedTaxCalc
                        };
                        taxMatrixList.Add(taxMatrix);
                        // A new list is started here because the matrix just built keeps a
                        // reference to the old one.
                        groupedTaxCalc = new List<TaxCalc>();
                    }
                }

                BuildTaxMatrix(taxMatrixList);
            }
        }

        /// <summary>
        /// Fills each grouped matrix from its records: the first record in the group supplies the
        /// shared attributes, and the first record of each tribute supplies that tribute's CST and
        /// rate. The finished list goes to the data layer in a single call.
        /// </summary>
        public void BuildTaxMatrix(List<TaxMatrix> taxMatrixList)
        {
            // Lookup used for the name segment that follows the invoice model. Only two tax class
            // ids have entries, and the elements are typed dynamic so their properties bind at
            // runtime.
            List<dynamic> checkTaxDestiny = new List<dynamic>()
            {
                new { TaxClassID = 1, Name = ""},
                new { TaxClassID = 2, Name = ""}
            };


            // The CFOP, item type and NCM lists are loaded once, before the loop, and then
            // searched in memory for every group; only Item is read per group.
            var taxCfopList = new TaxCfopBusiness(this.installAttributes, this.logger).ListForInvoice();
            var taxItemType = new ItemTypeDataAccess(this.installAttributes, this.logger).List();
            var ncms = new NcmDataAccess(this.installAttributes, this.logger).List();
            foreach (var taxMatrixItem in taxMatrixList)
            {

                // Groups built by CheckAndGroupTaxCalc always contain their opening record, so
                // this first element is present there.
                TaxCalc firstTaxCalc = taxMatrixItem.GroupedTaxCalc.FirstOrDefault();
                // A tribute that has no record in the group leaves its variable null, and the
                // assignments below then fall back to 0 or false.
                var icmsTaxCalc = taxMatrixItem.GroupedTaxCalc.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.ICMS);
                var pisTaxCalc = taxMatrixItem.GroupedTaxCalc.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.PIS);
                var cofinsTaxCalc = taxMatrixItem.GroupedTaxCalc.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.COFINS);
                var ipiTaxCalc = taxMatrixItem.GroupedTaxCalc.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.IPI);
                var iiTaxCalc = taxMatrixItem.GroupedTaxCalc.FirstOrDefault(x => x.TaxTributeID == (int)EnumTaxTribute.II);

                //valores auxiliares
                if(firstTaxCalc.ItemID != null)
                    firstTaxCalc.Item = new ItemDataAccess(this.installAttributes, this.logger).Get((int)firstTaxCalc.ItemID);

                // Each reference is attached only when a match exists, so a missing lookup leaves
                // the record's existing value in place.
                if(ncms.FirstOrDefault(x => x.NcmID == firstTaxCalc.TaxNcmCodeID) != null)
                    firstTaxCalc.Ncm = ncms.FirstOrDefault(x => x.NcmID == firstTaxCalc.TaxNcmCodeID);

                if (taxItemType.FirstOrDefault(x => x.TaxItemTypeID == firstTaxCalc.ItemTypeID) != null)
                    firstTaxCalc.TaxItemType = taxItemType.FirstOrDefault(x => x.TaxItemTypeID == firstTaxCalc.ItemTypeID);

                if (taxCfopList.FirstOrDefault(x => x.TaxCfopID == firstTaxCalc.TaxCfopID) != null)
                    firstTaxCalc.TaxCfop = taxCfopList.FirstOrDefault(x => x.TaxCfopID == firstTaxCalc.TaxCfopID);

                // The name is built from space-separated parts, and each optional part drops out
                // when its source is missing. An invoice model id with no enum member contributes
                // only the trailing space.
                var invoiceModel = Enum.GetName(typeof(Models.Fiscal.InvoiceModelEnum), firstTaxCalc.InvoiceModelID) + " ";
                // When no entry matches the class id, the interpolated null adds nothing, leaving
                // just the dash and the space.
                string taxDestiny = $"-{checkTaxDestiny.FirstOrDefault(x => x.TaxClassID == firstTaxCalc.TaxClassID)?.Name} ";
                string cfop = firstTaxCalc.TaxCfop != null ? " CFOP:" + firstTaxCalc.TaxCfop.Code : "";
                // The state id is cast to EnumState so its member name can be used as the name
                // segment.
                string state = firstTaxCalc.StateDestinationID != null ? " " + Enum.GetName(typeof(Models.Tax.EnumState), (RalsaZo.Models.Tax.EnumState)firstTaxCalc.StateDestinationID) : "";
                string ncm = !String.IsNullOrEmpty(firstTaxCalc.Ncm?.NcmCode) ? " NCM:" + firstTaxCalc.Ncm?.NcmCode : "";
                string product = !String.IsNullOrEmpty(firstTaxCalc.Item?.Name) ? " Prod:" + firstTaxCalc.Item?.Name : "";
                string productType = firstTaxCalc.TaxItemType != null ? " Tipo:" + firstTaxCalc.TaxItemType.Name : "";
               

                taxMatrixItem.TaxRegimeID = firstTaxCalc.TaxRegimeID.GetValueOrDefault();
                // The transaction nature comes from the matching CFOP's TransactionNature. It
                // stays null when the CFOP or its nature is missing, and the NFCe check below
                // overrides it.
                taxMatrixItem.TransactionNatureID = taxCfopList.FirstOrDefault(x => x.TaxCfopID == firstTaxCalc.TaxCfopID)?.TransactionNature?.TransactionNatureID;

                //Calcula automaticamente a natureza operacinal
                if (firstTaxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFCe)
                    taxMatrixItem.TransactionNatureID = (int)Models.Fiscal.TransactionNatureEnum.AindaNaoClassificado;



                string taxMatrixName = invoiceModel + taxDestiny + cfop + state + ncm + product + productType;

                // Names are capped at 45 characters: a 60-character name keeps its first 45, and
                // shorter names are kept whole.
                if (taxMatrixName.Length < 45)
                {
                    taxMatrixItem.TaxMatrixName = taxMatrixName;
                }
                else
                {
                    taxMatrixItem.TaxMatrixName = taxMatrixName.Substring(0, 45);
                }

                // Exactly one of the three invoice flags can be true, because each compares the
                // same InvoiceModelID; built matrices always start active.
                taxMatrixItem.InNfe = firstTaxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFe;
                taxMatrixItem.InNFCe = firstTaxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.NFCe;
                taxMatrixItem.InCTe = firstTaxCalc.InvoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.CTe;
                taxMatrixItem.InActive = true;
                taxMatrixItem.TaxCfopID = firstTaxCalc.TaxCfopID;

                //Setando impostos
                taxMatrixItem.PisCstID = pisTaxCalc?.TaxCstID ?? 0;
                // InII is true only when an II record exists and its rate is above zero. A missing
                // record gives a null comparison, which counts as false.
                taxMatrixItem.InII = iiTaxCalc?.Aliquote > 0;
                taxMatrixItem.IIAliquote = iiTaxCalc?.Aliquote ?? 0;
                taxMatrixItem.PisAliquote = pisTaxCalc?.Aliquote ?? 0;
                taxMatrixItem.COFINSCstID = cofinsTaxCalc?.TaxCstID ?? 0;
                taxMatrixItem.COFINSAliquote = cofinsTaxCalc?.Aliquote ?? 0;
                taxMatrixItem.IPICstID = ipiTaxCalc?.TaxCstID ?? 0;
                taxMatrixItem.IPIAliquote = ipiTaxCalc?.Aliquote ?? 0;
                taxMatrixItem.ICMSCstID = icmsTaxCalc?.TaxCstID ?? 0;
                taxMatrixItem.ICMSAliquote = icmsTaxCalc?.Aliquote ?? 0;

                //Dados do ICMS
                taxMatrixItem.InNotPayer = icmsTaxCalc?.IsNotPayer ?? false;
                // Unlike the ICMS values around it, the CFOP ST flag is read from the group's
                // first record and not from the ICMS record.
                taxMatrixItem.InCfopST = firstTaxCalc?.IsCfopST ?? false;
                taxMatrixItem.FcpAliquote = icmsTaxCalc?.FcpAliquote ?? 0;
                taxMatrixItem.ReductionPercentual = icmsTaxCalc?.ReductionPercentual ?? 0;
                taxMatrixItem.TaxIcmsModeID = icmsTaxCalc?.TaxIcmsModeID ?? 0;
                taxMatrixItem.TaxIcmsSTModeID = icmsTaxCalc?.TaxIcmsSTModeID ?? 0;
                taxMatrixItem.SubstitutionAliquote = icmsTaxCalc?.SubstitutionAliquote ?? 0;
                taxMatrixItem.ModeAliquote = icmsTaxCalc?.ModeAliquote ?? 0;
                taxMatrixItem.AliquoteCredIcms = icmsTaxCalc?.AliquoteCredIcms ?? 0;
                taxMatrixItem.AliquotModality = icmsTaxCalc?.AliquotModality ?? 0;
                taxMatrixItem.FixedPrice = icmsTaxCalc?.FixedPrice ?? 0;
                taxMatrixItem.PricePreviouslyRetained = icmsTaxCalc?.PricePreviouslyRetained ?? 0;
                taxMatrixItem.BenefitCode = icmsTaxCalc?.BenefitCode;
                taxMatrixItem.EffectiveReductionPercentual = icmsTaxCalc?.EffectiveReductionPercentual ?? 0;
                taxMatrixItem.EffectiveTaxAliquote = icmsTaxCalc?.EffectiveTaxAliquote ?? 0;
                taxMatrixItem.SubstituteTax = icmsTaxCalc?.SubstituteTax ?? 0;
                taxMatrixItem.TaxExemptionValue = icmsTaxCalc?.TaxExemptionValue ?? 0;
                taxMatrixItem.ExemptionCode = icmsTaxCalc?.ExemptionCode ?? 0;
                taxMatrixItem.SubstReductionPercentual = icmsTaxCalc?.SubstReductionPercentual ?? 0;
                taxMatrixItem.DeferralAliquote = icmsTaxCalc?.DeferralAliquote ?? 0;

                taxMatrixItem.InHomologation = firstTaxCalc?.InHomologation;
                taxMatrixItem.TaxMatrixRuleList = new List<TaxMatrixRule>();

                // Rules are rebuilt from the first record's own attributes, with one rule for each
                // of state, product type, NCM and product whose id is positive. These are the rule
                // types CreateTaxes expands again when the matrix is saved.
                if ((firstTaxCalc.StateDestinationID ?? 0) > 0)
                {
                    taxMatrixItem.TaxMatrixRuleList.Add(new TaxMatrixRule
                    {
                        TaxMatrixRuleTypeID = Models.Tax.TaxMatrixRuleTypeEnum.State,
                        TaxMatrixRuleValueID = firstTaxCalc.StateDestinationID ?? 0
                    });
                }

                if ((firstTaxCalc.ItemTypeID ?? 0) > 0)
                {
                    taxMatrixItem.TaxMatrixRuleList.Add(new TaxMatrixRule
                    {
                        TaxMatrixRuleTypeID = Models.Tax.TaxMatrixRuleTypeEnum.ProductType,
                        TaxMatrixRuleValueID = firstTaxCalc.ItemTypeID ?? 0
                    });
                }

                if (firstTaxCalc.Ncm?.NcmID > 0)
                {
                    taxMatrixItem.TaxMatrixRuleList.Add(new TaxMatrixRule
                    {
                        TaxMatrixRuleTypeID = Models.Tax.TaxMatrixRuleTypeEnum.NCM,
                        TaxMatrixRuleValueID = firstTaxCalc.Ncm?.NcmID ?? 0
                    });
                }

                if (firstTaxCalc.Item?.ItemID > 0)
                {
                    taxMatrixItem.TaxMatrixRuleList.Add(new TaxMatrixRule
                    {
                        TaxMatrixRuleTypeID = Models.Tax.TaxMatrixRuleTypeEnum.Product,
                        TaxMatrixRuleValueID = firstTaxCalc.Item?.ItemID ?? 0
                    });
                }




            }

            //Agrupa em suas respectivas matrizes fiscais.
            TaxMatrixDataAccess taxMatrixDataAccess = new TaxMatrixDataAccess(this.installAttributes, this.logger);
            // All matrices are passed together only after every one of them has been filled.
            taxMatrixDataAccess.GroupTaxCalcforTaxMatrix(taxMatrixList);

        }

        /// <summary>
        /// Expands the matrix into its TaxCalc records and checks each one against existing
        /// matrices. Any overlap throws, before anything is written. A matrix id of 0 means insert
        /// and takes the new id; otherwise the matrix is updated and read back from storage.
        /// </summary>
        public TaxMatrix SaveTaxMatrix(TaxMatrix taxMatrix)
        {
            TaxMatrixDataAccess taxMatrixDataAccess = new TaxMatrixDataAccess(installAttributes, logger);
            List<TaxCalc> taxCalcList = CreateTaxCalcList(taxMatrix);

            foreach (TaxCalc taxCalc in taxCalcList)
            {
                List<TaxCalc> list = ListSimilarsIfExisting(taxCalc);
                if (list.Count > 0)
                {
                    var resultsNames = String.Join(", ", list.Select(x => x.Name).ToArray());
                    // The message lists the conflicting matrix names and the tribute's enum name,
                    // and states that the tribute setup was not saved.
                    throw new Exception($"As matrizes fiscais \"{resultsNames}\" já contemplam esta incidência fiscal para o imposto de {Enum.GetName(typeof(RalsaZo.Models.Tax.EnumTaxTribute), (EnumTaxTribute)taxCalc.TaxTributeID)}. Configuração de tributo não salva!");
                }
            }

            if (taxMatrix.TaxMatrixID == 0)
            {
                taxMatrix.TaxMatrixID = taxMatrixDataAccess.Insert(taxMatrix, taxCalcList);
            }
            else
            {
                taxMatrixDataAccess.Update(taxMatrix, taxCalcList);
                // After an update the matrix is read back, so the caller gets the stored state and
                // not the object it passed in.
                taxMatrix = taxMatrixDataAccess.Get(taxMatrix.TaxMatrixID);
            }

            return taxMatrix;
        }

        /// <summary>
        /// Starts the ICMS-first recursion once for each enabled invoice model and appends into one
        /// shared list. A matrix with NFe and NFCe both enabled gets two full sets of records that
        /// differ only in InvoiceModelID.
        /// </summary>
        public List<TaxCalc> CreateTaxCalcList(TaxMatrix taxMatrix)
        {
            List<TaxCalc> taxCalcList = new List<TaxCalc>();

            if (taxMatrix.InNfe)
                CreateTaxes(taxMatrix, (int)Models.Fiscal.InvoiceModelEnum.NFe, taxCalcList, taxTributeID: (int)Models.Tax.EnumTaxTribute.ICMS);
            if (taxMatrix.InNFCe)
                CreateTaxes(taxMatrix, (int)Models.Fiscal.InvoiceModelEnum.NFCe, taxCalcList, taxTributeID: (int)Models.Tax.EnumTaxTribute.ICMS);
            if (taxMatrix.InCTe)
                CreateTaxes(taxMatrix, (int)Models.Fiscal.InvoiceModelEnum.CTe, taxCalcList, taxTributeID: (int)Models.Tax.EnumTaxTribute.ICMS);

            return taxCalcList;
        }

        /// <summary>
        /// Recursively adds the records for one invoice model. Each call handles one tribute id and
        /// then calls itself with the id plus one, so ids are visited in enum value order from ICMS
        /// up to II. IPI is skipped when its CST is 0 and II is enabled; the chain ends after
        /// COFINS when neither IPI nor II applies, and it ends at II in any case.
        /// </summary>
        public void CreateTaxes(TaxMatrix taxMatrix, int invoiceModelID, List<TaxCalc> taxCalcList, int taxTributeID = (int)EnumTaxTribute.ICMS)
        {
           if (taxCalcList == null)
            {
                taxCalcList = new List<TaxCalc>();
            }

            // Stops the recursion when the id is past II, when it is past COFINS with no IPI CST
            // and no II, or when it is II and II is off.
            if (taxTributeID > (int)Models.Tax.EnumTaxTribute.II || (taxTributeID > (int)Models.Tax.EnumTaxTribute.COFINS && taxMatrix.IPICstID == 0 && taxMatrix.InII == false) || (taxTributeID == (int)Models.Tax.EnumTaxTribute.II && taxMatrix.InII == false))
                return;

            // Moving from IPI straight to II lets a matrix with II but no IPI CST still get its II
            // record.
            if (taxTributeID == (int)Models.Tax.EnumTaxTribute.IPI && taxMatrix.IPICstID == 0 && taxMatrix.InII == true)
                taxTributeID++;

            if (taxTributeID == (int)Models.Tax.EnumTaxTribute.ICMS)
            {
                // One ICMS record is made per state rule. If the rule list has other rules but no
                // state rule, no ICMS record is added.
                var stateList = taxMatrix.TaxMatrixRuleList?
                    .Where(x => x.TaxMatrixRuleTypeID == TaxMatrixRuleTypeEnum.State).ToList();
                stateList?.ForEach(state =>
                {
                    TaxCalc taxCalc = fillTaxCalc(taxMatrix, invoiceModelID, taxTributeID, state.TaxMatrixRuleValueID);

                    // With no product type, NCM or product rule, the state record is final;
                    // otherwise the filter steps multiply it across those rules.
                    if (!HasProductTypeRule(taxMatrix) && (!HasNcmRule(taxMatrix)) && (!HasProductRule(taxMatrix)))
                    {
                        taxCalcList.Add(new TaxCalc(taxCalc));
                        return;
                    }

                    CreateFilterStep1(taxMatrix, taxCalc, taxCalcList);
                });

                // A matrix with no rules at all still gets one ICMS record that has no destination
                // state.
                if (taxMatrix.TaxMatrixRuleList == null || taxMatrix.TaxMatrixRuleList.Count() == 0)
                {
                    taxCalcList.Add(new TaxCalc(fillTaxCalc(taxMatrix, invoiceModelID, taxTributeID, null)));
                }


                taxTributeID++;
                CreateTaxes(taxMatrix, invoiceModelID, taxCalcList, taxTributeID);

                return;
            }

            // CTe matrices stop after ICMS, so a CTe matrix with two state rules yields just the
            // two ICMS records.
            if (invoiceModelID == (int)Models.Fiscal.InvoiceModelEnum.CTe)
                return;

            // II always gets a single record with no state, and no filter steps run for it; the
            // recursion ends here.
            if (taxTributeID == (int)Models.Tax.EnumTaxTribute.II)
            {
                taxCalcList.Add(new TaxCalc(fillTaxCalc(taxMatrix, invoiceModelID, taxTributeID, null)));
                taxTributeID++;
                return;

            }

            // The other tributes get one record per state rule, built with fewer fields than
            // fillTaxCalc: none of the ICMS-specific values are set. With no state rule, nothing
            // is added for these tributes.
            var otherStateList = taxMatrix.TaxMatrixRuleList?
                .Where(x => x.TaxMatrixRuleTypeID == TaxMatrixRuleTypeEnum.State).ToList();
            otherStateList?.ForEach(state =>
            {
                TaxCalc taxCalc = new TaxCalc()
                {
                    TaxTributeID = taxTributeID,
                    TaxTributeName = Enum.GetName(typeof(Models.Tax.EnumTaxTribute), (Models.Tax.EnumTaxTribute)taxTributeID),
                    TaxRegimeName = taxMatrix.TaxRegimeName,
                    Name = taxMatrix.TaxMatrixName,
                    TaxClassID = (int)EnumTaxClass.Normal,
                    TaxRegimeID = taxMatrix.TaxRegimeID,
                    InvoiceModelID = invoiceModelID,
                    TaxCfopID = taxMatrix.TaxCfopID,
                    Aliquote = GetAliquote(taxMatrix, taxTributeID),
                    TaxCstID = GetCstID(taxMatrix, taxTributeID),
                    IsNotPayer = taxMatrix.InNotPayer,
                    IsCfopST = taxMatrix.InCfopST,
                    StateDestinationID = state.TaxMatrixRuleValueID,
                    InHomologation = taxMatrix.InHomologation
                };

                if (!HasProductTypeRule(taxMatrix) && (!HasNcmRule(taxMatrix)) && (!HasProductRule(taxMatrix)))
                {
                    taxCalcList.Add(new TaxCalc(taxCalc));
                    return;
                }

                CreateFilterStep1(taxMatrix, taxCalc, taxCalcList);
            });


            taxTributeID++;
            CreateTaxes(taxMatrix, invoiceModelID, taxCalcList, taxTributeID);
        }

        /// <summary>
        /// Builds the full record used for ICMS and II, copying every ICMS-specific value from the
        /// matrix. The tax class is always Normal, and the state is passed in, or null when there
        /// is none.
        /// </summary>
        private TaxCalc fillTaxCalc(TaxMatrix taxMatrix, int invoiceModelID, int taxTributeID, int? stateDestinationID)
        {
            return new TaxCalc()
            {
                TaxTributeID = taxTributeID,
                TaxTributeName = Enum.GetName(typeof(Models.Tax.EnumTaxTribute), (Models.Tax.EnumTaxTribute)taxTributeID),
                TaxRegimeName = taxMatrix.TaxRegimeName,
                Name = taxMatrix.TaxMatrixName,
                TaxClassID = (int)EnumTaxClass.Normal,
                TaxRegimeID = taxMatrix.TaxRegimeID,
                InvoiceModelID = invoiceModelID,
                TaxCfopID = taxMatrix.TaxCfopID,
                Aliquote = GetAliquote(taxMatrix, taxTributeID),
                TaxCstID = GetCstID(taxMatrix, taxTributeID),
                FcpAliquote = taxMatrix.FcpAliquote,
                ReductionPercentual = taxMatrix.ReductionPercentual,
                IsNotPayer = taxMatrix.InNotPayer,
                IsCfopST = taxMatrix.InCfopST,
                TaxIcmsModeID = taxMatrix.TaxIcmsModeID,
                TaxIcmsSTModeID = taxMatrix.TaxIcmsSTModeID,
                SubstitutionAliquote = taxMatrix.SubstitutionAliquote,
                ModeAliquote = taxMatrix.ModeAliquote,
                AliquoteCredIcms = taxMatrix.AliquoteCredIcms,
                AliquotModality = taxMatrix.AliquotModality,
                FixedPrice = taxMatrix.FixedPrice,
                PricePreviouslyRetained = taxMatrix.PricePreviouslyRetained,
                BenefitCode = taxMatrix.BenefitCode,
                EffectiveReductionPercentual = taxMatrix.EffectiveReductionPercentual,
                EffectiveTaxAliquote = taxMatrix.EffectiveTaxAliquote,
                SubstituteTax = taxMatrix.SubstituteTax,
                ExemptionAliquote = taxMatrix.ExemptionAliquote,
                TaxExemptionValue = taxMatrix.TaxExemptionValue,
                ExemptionCode = taxMatrix.ExemptionCode,
                SubstReductionPercentual = taxMatrix.SubstReductionPercentual,
                DeferralAliquote = taxMatrix.DeferralAliquote,
                StateDestinationID = stateDestinationID,
                InHomologation = taxMatrix.InHomologation
            }; 
        }

        /// <summary>
        /// First of three steps that multiply a state record across rules. For each product type
        /// rule it sets ItemTypeID on the same working record and adds a new TaxCalc built from it,
        /// or passes the record on to the NCM step. Example: 2 states, 1 product type and 3 NCMs
        /// give 2×1×3 = 6 records per tribute.
        /// </summary>
        public void CreateFilterStep1(TaxMatrix taxMatrix, TaxCalc taxCalc, List<TaxCalc> taxCalcList)
        {
            if (!HasProductTypeRule(taxMatrix))
            {

                CreateFilterStep2(taxMatrix, taxCalc, taxCalcList);

            }
            else
            {
                taxMatrix.TaxMatrixRuleList
                    .Where(x => x.TaxMatrixRuleTypeID == TaxMatrixRuleTypeEnum.ProductType)
                    .ToList().ForEach(productType =>
                    {
                        // The working record is changed in place, so an id set here stays on it
                        // for later iterations and deeper steps.
                        taxCalc.ItemTypeID = productType.TaxMatrixRuleValueID;

                        if (!HasNcmRule(taxMatrix) && (!HasProductRule(taxMatrix)))
                        {
                            taxCalcList.Add(new TaxCalc(taxCalc));
                            return;
                        }

                        CreateFilterStep2(taxMatrix, taxCalc, taxCalcList);
                    });
            }
        }

        /// <summary>
        /// Second step: the same pattern over NCM rules, setting TaxNcmCodeID. Without NCM rules it
        /// goes straight to the product step.
        /// </summary>
        public void CreateFilterStep2(TaxMatrix taxMatrix, TaxCalc taxCalc, List<TaxCalc> taxCalcList)
        {
            if (!HasNcmRule(taxMatrix))
            {

                CreateFilterStep3(taxMatrix, taxCalc, taxCalcList);
            }
            else
            {
                taxMatrix.TaxMatrixRuleList
                    .Where(x => x.TaxMatrixRuleTypeID == TaxMatrixRuleTypeEnum.NCM)
                    .ToList().ForEach(ncm =>
                    {
                        taxCalc.TaxNcmCodeID = ncm.TaxMatrixRuleValueID;

                        if (!HasProductRule(taxMatrix))
                        {
                            taxCalcList.Add(new TaxCalc(taxCalc));
                            return;
                        }

                        CreateFilterStep3(taxMatrix, taxCalc, taxCalcList);
                    });
            }
        }

        /// <summary>
        /// Last step: adds one record per product rule, with ItemID set. It adds nothing when there
        /// are no product rules, because the earlier steps have already added the record in that
        /// case.
        /// </summary>
        public void CreateFilterStep3(TaxMatrix taxMatrix, TaxCalc taxCalc, List<TaxCalc> taxCalcList)
        {
            if (!HasProductRule(taxMatrix))
            {
                return;
            }
            else
            {
                taxMatrix.TaxMatrixRuleList
                    .Where(x => x.TaxMatrixRuleTypeID == TaxMatrixRuleTypeEnum.Product)
                    .ToList().ForEach(product =>
                    {
                        taxCalc.ItemID = product.TaxMatrixRuleValueID;
                        taxCalcList.Add(new TaxCalc(taxCalc));
                    });
            }
        }

        /// <summary>
        /// The three rule checks read TaxMatrixRuleList directly, with no null guard, unlike the
        /// state lookups in CreateTaxes.
        /// </summary>
        public bool HasProductTypeRule(TaxMatrix taxMatrix)
        {
            return taxMatrix.TaxMatrixRuleList.Any(x => x.TaxMatrixRuleTypeID == TaxMatrixRuleTypeEnum.ProductType);
        }

        public bool HasNcmRule(TaxMatrix taxMatrix)
        {
            return taxMatrix.TaxMatrixRuleList.Any(x => x.TaxMatrixRuleTypeID == TaxMatrixRuleTypeEnum.NCM);
        }

        public bool HasProductRule(TaxMatrix taxMatrix)
        {
            return taxMatrix.TaxMatrixRuleList.Any(x => x.TaxMatrixRuleTypeID == TaxMatrixRuleTypeEnum.Product);
        }

        /// <summary>
        /// Maps a tribute id to the matrix's CST field. II has no CST and returns 0, and any id not
        /// listed falls back to the ICMS CST.
        /// </summary>
        public int GetCstID(TaxMatrix taxMatrix, int taxTributeID)
        {
            if (taxTributeID == (int)Models.Tax.EnumTaxTribute.ICMS)
                return taxMatrix.ICMSCstID;
            else if (taxTributeID == (int)Models.Tax.EnumTaxTribute.PIS)
                return taxMatrix.PisCstID;
            else if (taxTributeID == (int)Models.Tax.EnumTaxTribute.COFINS)
                return taxMatrix.COFINSCstID;
            else if (taxTributeID == (int)Models.Tax.EnumTaxTribute.IPI)
                return taxMatrix.IPICstID;
            else if (taxTributeID == (int)Models.Tax.EnumTaxTribute.II)
                return 0;
            else
                return taxMatrix.ICMSCstID;
        }

        /// <summary>
        /// Maps a tribute id to the matrix's rate field. Any id not listed falls back to the ICMS
        /// rate.
        /// </summary>
        public double GetAliquote(TaxMatrix taxMatrix, int taxTributeID)
        {
            if (taxTributeID == (int)Models.Tax.EnumTaxTribute.ICMS)
                return taxMatrix.ICMSAliquote;
            else if (taxTributeID == (int)Models.Tax.EnumTaxTribute.PIS)
                return taxMatrix.PisAliquote;
            else if (taxTributeID == (int)Models.Tax.EnumTaxTribute.COFINS)
                return taxMatrix.COFINSAliquote;
            else if (taxTributeID == (int)Models.Tax.EnumTaxTribute.IPI)
                return taxMatrix.IPIAliquote;
            else if (taxTributeID == (int)Models.Tax.EnumTaxTribute.II)
                return taxMatrix.IIAliquote;
            else
                return taxMatrix.ICMSAliquote;
        }

        /// <summary>
        /// Passes the id straight to the data layer's Delete.
        /// </summary>
        public void DeleteTaxMatrix(int taxMatrixD)
        {
            new TaxMatrixDataAccess(installAttributes, logger).Delete(taxMatrixD);
        }

        /// <summary>
        /// SaveTaxMatrix calls this once per generated record, and any non-empty result blocks the
        /// save.
        /// </summary>
        public List<TaxCalc> ListSimilarsIfExisting(TaxCalc taxCalc)
        {
            return new TaxMatrixDataAccess(installAttributes, logger).ListSimilarsIfExisting(taxCalc);
        }
    }
}
