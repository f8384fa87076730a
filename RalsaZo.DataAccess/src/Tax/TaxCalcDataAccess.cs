/*
 * Reads and writes tax calculation rules through named database procedures. Every call except the
 * IBPT search is scoped by the install's ClientId, sent as the install parameter. The list and
 * export calls build the same optional filter set and add a parameter only when its filter has a
 * value. Single-record reads fetch ten result sets in one round trip and attach the first row of
 * each set to the main record. Insert and update then re-read the record through Get, so callers
 * receive the stored state with its related entities filled. Bulk updates of simple rows are sent
 * as one table-valued parameter built from a DataTable.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Location;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RalsaZo.DataAccess.Tax
{
    public class TaxCalcDataAccess
    {
        /// <summary>
        /// Supplies the ClientId that scopes nearly every procedure call to the current install.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public TaxCalcDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns one page of rules matching the given filters. page and pageSize are passed both
        /// to the procedure and to the paging helper, so both see the same values. Any filter left
        /// null, or any string left null or empty, is not added at all. For example, with only
        /// taxClassID = 5 the procedure receives installID, Page, PageSize and TaxClassID.
        /// </summary>
        public PagedList<TaxCalc> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, int? taxClassID = null, int? taxTributeID = null, int? invoiceModelID = null, double? aliquoteIni = null, 
            double? aliquoteFim = null, string activityCodeName = null, string taxationCode = null, int? invoiceUFID = null, string productName = null, string cfop = null, string ncm = null, string csts_csosn = null, int? ItemTypeID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("Page", page);
            parameters.Add("PageSize", pageSize);
            // An empty search string counts as no filter, just like null.
            if (!string.IsNullOrEmpty(searchTerm))
                parameters.Add("SearchTerm", searchTerm);
            if (taxClassID.HasValue)
                parameters.Add("TaxClassID", taxClassID);
            if (taxTributeID.HasValue)
                parameters.Add("TaxTributeID", taxTributeID);
            if (invoiceModelID.HasValue)
                parameters.Add("InvoiceModelID", invoiceModelID);
            if (aliquoteIni.HasValue)
                parameters.Add("AliquoteIni", aliquoteIni);
            if (aliquoteFim.HasValue)
                parameters.Add("AliquoteFim", aliquoteFim);
            if (!string.IsNullOrEmpty(activityCodeName))
                parameters.Add("ActivityCodeName", activityCodeName);
            if (!string.IsNullOrEmpty(taxationCode))
                parameters.Add("TaxationCode", taxationCode);
            if (invoiceUFID.HasValue)
                parameters.Add("invoiceUFID", invoiceUFID == 0 ? null : invoiceUFID);
            if (!string.IsNullOrEmpty(productName))
                parameters.Add("productName", productName);
            if (!string.IsNullOrEmpty(cfop))
                parameters.Add("cfop", cfop);
            if (!string.IsNullOrEmpty(ncm))
                parameters.Add("ncm", ncm);
            if (!string.IsNullOrEmpty(csts_csosn))
                parameters.Add("csts_csosn", csts_csosn);
            if (ItemTypeID.HasValue)
                parameters.Add("ItemTypeID", ItemTypeID == 0 ? null : ItemTypeID);

            return Database.ExecutePagedList<TaxCalc>("TaxCalcPagedList", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Loads one rule with its tribute, class, regime, state, CFOP, item type, item, NCM and
        /// CST attached. Returns null when no rule row comes back.
        /// </summary>
        public TaxCalc Get(int taxCalcID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("TaxCalcID", taxCalcID);

            // The ten type arguments must follow the order in which TaxCalcGet returns its result
            // sets. Result1 is the rule itself and Result2 to Result10 are the related entities.
            // The timeout of 180 seconds is longer than the default.
            var result = Database.QueryMultiple<TaxCalc, TaxCalcTribute, TaxClass, TaxRegime, State, TaxCfop, TaxItemType, Item, Ncm, TaxCst>("TaxCalcGet", parameters, logger, commandTimeout: 180);
            // The null-conditional access means a missing first result set yields null instead of
            // throwing.
            var taxCalc = result.Result1?.FirstOrDefault();
            if (taxCalc == null)
                return taxCalc;

            // Only the first row of each related set is used. An empty or missing set leaves that
            // property null.
            taxCalc.TaxTribute = result.Result2?.FirstOrDefault();
            taxCalc.TaxClass = result.Result3?.FirstOrDefault();
            taxCalc.TaxRegime = result.Result4?.FirstOrDefault();
            taxCalc.State = result.Result5?.FirstOrDefault();
            taxCalc.TaxCfop = result.Result6?.FirstOrDefault();
            taxCalc.TaxItemType = result.Result7?.FirstOrDefault();
            taxCalc.Item = result.Result8?.FirstOrDefault();
            taxCalc.Ncm = result.Result9?.FirstOrDefault();
            taxCalc.TaxCst = result.Result10?.FirstOrDefault();

            return taxCalc;
        }

        /// <summary>
        /// Takes the same filters as GetPagedList, without paging, and returns the full filtered
        /// set as export rows. The two filter blocks must be kept in step when a filter is added or
        /// changed.
        /// </summary>
        public List<ExportTaxCalc> Export(string searchTerm = null, int? taxClassID = null, int? taxTributeID = null, int? invoiceModelID = null, double? aliquoteIni = null, double? aliquoteFim = null,
            string activityCodeName = null, string taxationCode = null, int? invoiceUFID = null, string productName = null, string cfop = null, string ncm = null, string csts_csosn = null, int? ItemTypeID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            if (!string.IsNullOrEmpty(searchTerm))
                parameters.Add("SearchTerm", searchTerm);
            if (taxClassID.HasValue)
                parameters.Add("TaxClassID", taxClassID);
            if (taxTributeID.HasValue)
                parameters.Add("TaxTributeID", taxTributeID);
            if (invoiceModelID.HasValue)
                parameters.Add("InvoiceModelID", invoiceModelID);
            if (aliquoteIni.HasValue)
                parameters.Add("AliquoteIni", aliquoteIni);
            if (aliquoteFim.HasValue)
                parameters.Add("AliquoteFim", aliquoteFim);
            if (!string.IsNullOrEmpty(activityCodeName))
                parameters.Add("ActivityCodeName", activityCodeName);
            if (!string.IsNullOrEmpty(taxationCode))
                parameters.Add("TaxationCode", taxationCode);
            // Zero becomes an explicit null here too, matching GetPagedList.
            if (invoiceUFID.HasValue)
                parameters.Add("invoiceUFID", invoiceUFID == 0 ? null : invoiceUFID);
            if (!string.IsNullOrEmpty(productName))
                parameters.Add("productName", productName);
            if (!string.IsNullOrEmpty(cfop))
                parameters.Add("cfop", cfop);
            if (!string.IsNullOrEmpty(ncm))
                parameters.Add("ncm", ncm);
            if (!string.IsNullOrEmpty(csts_csosn))
                parameters.Add("csts_csosn", csts_csosn);
            if (ItemTypeID.HasValue)
                parameters.Add("ItemTypeID", ItemTypeID == 0 ? null : ItemTypeID);

            return Database.Query<ExportTaxCalc>("TaxCalcExport", parameters, logger);
        }

        /// <summary>
        /// Finds a rule by its partner legacy code and fills the same ten related entities as Get.
        /// It returns null when no rule matches.
        /// </summary>
        public TaxCalc GetByPartnerLegacyToken(string partnerLegacyCode)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("PartnerLegacyCode", partnerLegacyCode);
            var result = Database.QueryMultiple<TaxCalc, TaxCalcTribute, TaxClass, TaxRegime, State, TaxCfop, TaxItemType, Item, Ncm, TaxCst>("TaxCalcGetByPartnerLegacyCode", parameters, logger, commandTimeout: 180);
            // The result sets here are read without null-conditional access. The procedure
            // therefore has to return every one of the ten sets, even when they are empty.
            var taxCalc = result.Result1.FirstOrDefault();

            if (taxCalc != null)
            {
                taxCalc.TaxTribute = result.Result2.FirstOrDefault();
                taxCalc.TaxClass = result.Result3.FirstOrDefault();
                taxCalc.TaxRegime = result.Result4.FirstOrDefault();
                taxCalc.State = result.Result5.FirstOrDefault();
                taxCalc.TaxCfop = result.Result6.FirstOrDefault();
                taxCalc.TaxItemType = result.Result7.FirstOrDefault();
                taxCalc.Item = result.Result8.FirstOrDefault();
                taxCalc.Ncm = result.Result9.FirstOrDefault();
                taxCalc.TaxCst = result.Result10.FirstOrDefault();
            }

            return taxCalc;
        }


        /// <summary>
        /// Creates a rule from the given object and returns the rule as stored, read back through
        /// Get. The field list matches Update except for TaxCalcID, which the database assigns.
        /// </summary>
        public TaxCalc Insert(TaxCalc taxCalc)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("Name", taxCalc.Name);
            parameters.Add("InvoiceModelID", taxCalc.InvoiceModelID);
            parameters.Add("TaxCfopID", taxCalc.TaxCfopID);
            parameters.Add("TaxClassID", taxCalc.TaxClassID);
            parameters.Add("TaxTributeID", taxCalc.TaxTributeID);
            parameters.Add("TaxNcmCodeID", taxCalc.TaxNcmCodeID);
            parameters.Add("ItemID", taxCalc.ItemID);
            parameters.Add("Aliquote", taxCalc.Aliquote);
            parameters.Add("ValidateStart", taxCalc.ValidateStart);
            parameters.Add("ValidateEnd", taxCalc.ValidateEnd);
            parameters.Add("TaxRegimeID", taxCalc.TaxRegimeID);
            parameters.Add("TaxCstID", taxCalc.TaxCstID);
            parameters.Add("ItemTypeID", taxCalc.ItemTypeID);
            parameters.Add("StateDestinationID", taxCalc.StateDestinationID);

            parameters.Add("TaxIcmsModeID", taxCalc.TaxIcmsModeID);
            parameters.Add("TaxIcmsSTModeID", taxCalc.TaxIcmsSTModeID);
            parameters.Add("ModeAliquote", taxCalc.ModeAliquote);
            parameters.Add("AliquoteCredIcms", taxCalc.AliquoteCredIcms);
            parameters.Add("SubstitutionAliquote", taxCalc.SubstitutionAliquote);
            parameters.Add("FixedPrice", taxCalc.FixedPrice);
            parameters.Add("PricePreviouslyRetained", taxCalc.PricePreviouslyRetained);
            parameters.Add("ActivityCode", taxCalc.ActivityCode);
            parameters.Add("Cnae", taxCalc.Cnae);
            parameters.Add("ISSDemandabilityID", taxCalc.ISSDemandabilityID);
            parameters.Add("TaxationCode", taxCalc.TaxationCode);
            parameters.Add("InMain", taxCalc.InMain);
            parameters.Add("IsNotPayer", taxCalc.IsNotPayer);
            parameters.Add("FcpAliquote", taxCalc.FcpAliquote);
            parameters.Add("ReductionPercentual", taxCalc.ReductionPercentual);
            parameters.Add("BenefitCode", taxCalc.BenefitCode);
            parameters.Add("EffectiveReductionPercentual", taxCalc.EffectiveReductionPercentual);
            parameters.Add("EffectiveTaxAliquote", taxCalc.EffectiveTaxAliquote);
            parameters.Add("SubstituteTax", taxCalc.SubstituteTax);
            parameters.Add("ExemptionAliquote", taxCalc.ExemptionAliquote);
            parameters.Add("ExemptionCode", taxCalc.ExemptionCode);
            parameters.Add("SubstReductionPercentual", taxCalc.SubstReductionPercentual);
            parameters.Add("DeferralAliquote", taxCalc.DeferralAliquote);
            parameters.Add("PartnerLegacyCode", taxCalc.PartnerLegacyCode);
            // A null InHomologation is left out rather than sent as null, so the procedure never
            // receives a null for it.
            if (taxCalc.InHomologation != null)
            {
                parameters.Add("InHomologation", taxCalc.InHomologation);
            }

            // The scalar result is taken as the new rule's id. Get then re-reads the row so the
            // returned object carries stored values and related entities. If that read finds
            // nothing, null is returned.
            int id = Database.ExecuteScalar("TaxCalcInsert", parameters, logger);
            taxCalc = Get(id);
            return taxCalc;
        }

        /// <summary>
        /// Overwrites the rule identified by TaxCalcID with every field of the given object. It
        /// then returns a fresh copy from Get instead of the caller's object. Fields added to
        /// Insert need the same addition here.
        /// </summary>
        public TaxCalc Update(TaxCalc taxCalc)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("TaxCalcID", taxCalc.TaxCalcID);
            parameters.Add("Name", taxCalc.Name);
            parameters.Add("InvoiceModelID", taxCalc.InvoiceModelID);
            parameters.Add("TaxCfopID", taxCalc.TaxCfopID);
            parameters.Add("TaxClassID", taxCalc.TaxClassID);
            parameters.Add("TaxTributeID", taxCalc.TaxTributeID);
            parameters.Add("TaxNcmCodeID", taxCalc.TaxNcmCodeID);
            parameters.Add("ItemID", taxCalc.ItemID);
            parameters.Add("Aliquote", taxCalc.Aliquote);
            parameters.Add("ValidateStart", taxCalc.ValidateStart);
            parameters.Add("ValidateEnd", taxCalc.ValidateEnd);
            parameters.Add("TaxRegimeID", taxCalc.TaxRegimeID);
            parameters.Add("TaxCstID", taxCalc.TaxCstID);
            parameters.Add("ItemTypeID", taxCalc.ItemTypeID);
            parameters.Add("StateDestinationID", taxCalc.StateDestinationID);

            parameters.Add("TaxIcmsModeID", taxCalc.TaxIcmsModeID);
            parameters.Add("TaxIcmsSTModeID", taxCalc.TaxIcmsSTModeID);
            parameters.Add("ModeAliquote", taxCalc.ModeAliquote);
            parameters.Add("AliquoteCredIcms", taxCalc.AliquoteCredIcms);
            parameters.Add("SubstitutionAliquote", taxCalc.SubstitutionAliquote);
            parameters.Add("FixedPrice", taxCalc.FixedPrice);
            parameters.Add("PricePreviouslyRetained", taxCalc.PricePreviouslyRetained);
            parameters.Add("ActivityCode", taxCalc.ActivityCode);
            parameters.Add("Cnae", taxCalc.Cnae);
            parameters.Add("ISSDemandabilityID", taxCalc.ISSDemandabilityID);
            parameters.Add("TaxationCode", taxCalc.TaxationCode);
            parameters.Add("InMain", taxCalc.InMain);
            parameters.Add("IsNotPayer", taxCalc.IsNotPayer);
            parameters.Add("FcpAliquote", taxCalc.FcpAliquote);
            parameters.Add("ReductionPercentual", taxCalc.ReductionPercentual);
            parameters.Add("BenefitCode", taxCalc.BenefitCode);
            parameters.Add("EffectiveReductionPercentual", taxCalc.EffectiveReductionPercentual);
            parameters.Add("EffectiveTaxAliquote", taxCalc.EffectiveTaxAliquote);            
            parameters.Add("SubstituteTax", taxCalc.SubstituteTax);
            parameters.Add("ExemptionAliquote", taxCalc.ExemptionAliquote);
            parameters.Add("ExemptionCode", taxCalc.ExemptionCode);
            parameters.Add("SubstReductionPercentual", taxCalc.SubstReductionPercentual);
            parameters.Add("DeferralAliquote", taxCalc.DeferralAliquote);
            parameters.Add("PartnerLegacyCode", taxCalc.PartnerLegacyCode);
            // Same optional handling of InHomologation as in Insert.
            if (taxCalc.InHomologation != null)
            {
                parameters.Add("InHomologation", taxCalc.InHomologation);
            }

            // Nothing is returned by the update itself. The re-read below is what gives the caller
            // the stored state.
            Database.Execute("TaxCalcUpdate", parameters, logger, commandTimeout: 180);
            taxCalc = Get(taxCalc.TaxCalcID);
            return taxCalc;
        }

        /// <summary>
        /// Removes one rule of the current install by id.
        /// </summary>
        public void Delete(int taxCalcID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("TaxCalcID", taxCalcID);

            Database.Execute("TaxCalcDelete", parameters, logger, commandTimeout: 180);
        }

        /// <summary>
        /// Sends the rule's identifying fields (model, CFOP, class, tribute, NCM, item, validity
        /// range, regime, item type and destination state) to TaxCalcListSimilarsIfExisting. It
        /// returns the rules that procedure reports. Aliquotes and the other value fields are not
        /// sent.
        /// </summary>
        public List<TaxCalc> ListSimilarsIfExisting(TaxCalc taxCalc)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("InvoiceModelID", taxCalc.InvoiceModelID);
            parameters.Add("TaxCalcID", taxCalc.TaxCalcID);
            parameters.Add("TaxCfopID", taxCalc.TaxCfopID);
            parameters.Add("TaxClassID", taxCalc.TaxClassID);
            parameters.Add("TaxTributeID", taxCalc.TaxTributeID);
            parameters.Add("TaxNcmCodeID", taxCalc.TaxNcmCodeID);
            parameters.Add("ItemID", taxCalc.ItemID);
            parameters.Add("ValidateStart", taxCalc.ValidateStart);
            parameters.Add("ValidateEnd", taxCalc.ValidateEnd);
            parameters.Add("TaxRegimeID", taxCalc.TaxRegimeID);
            parameters.Add("ItemTypeID", taxCalc.ItemTypeID);
            parameters.Add("StateDestinationID", taxCalc.StateDestinationID);
            // Unlike Insert and Update, a null InHomologation is sent here as false through
            // GetValueOrDefault, so the parameter is always present.
            parameters.Add("InHomologation", taxCalc.InHomologation.GetValueOrDefault());
            // The benefit code goes under the name BenefCod, not the BenefitCode name used by
            // Insert and Update.
            parameters.Add("BenefCod", taxCalc.BenefitCode);

            return Database.Query<TaxCalc>("TaxCalcListSimilarsIfExisting", parameters, logger);
        }

        /// <summary>
        /// Calls the same procedure as ListSimilarsIfExisting with the same identifying fields, but
        /// omits InHomologation and BenefCod. It maps the rows to export records so imported data
        /// can be compared against them.
        /// </summary>
        public List<ExportTaxCalc> ImportCompare(ExportTaxCalc taxCalc)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("InvoiceModelID", taxCalc.InvoiceModelID);
            parameters.Add("TaxCalcID", taxCalc.TaxCalcID);
            parameters.Add("TaxCfopID", taxCalc.TaxCfopID);
            parameters.Add("TaxClassID", taxCalc.TaxClassID);
            parameters.Add("TaxTributeID", taxCalc.TaxTributeID);
            parameters.Add("TaxNcmCodeID", taxCalc.TaxNcmCodeID);
            parameters.Add("ItemID", taxCalc.ItemID);
            parameters.Add("ValidateStart", taxCalc.ValidateStart);
            parameters.Add("ValidateEnd", taxCalc.ValidateEnd);
            parameters.Add("TaxRegimeID", taxCalc.TaxRegimeID);
            parameters.Add("ItemTypeID", taxCalc.ItemTypeID);
            parameters.Add("StateDestinationID", taxCalc.StateDestinationID);

            return Database.Query<ExportTaxCalc>("TaxCalcListSimilarsIfExisting", parameters, logger);
        }

        /// <summary>
        /// Lists every rule of the install. When lastUpdateStart is given it is passed on as a
        /// filter; otherwise no date parameter is sent.
        /// </summary>
        public List<TaxCalc> List(DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (lastUpdateStart.HasValue)
                parameters.Add("lastUpdateStart", lastUpdateStart.Value);

            return Database.Query<TaxCalc>("TaxCalcList", parameters, logger);
        }

        /// <summary>
        /// Searches IBPT tax rows by state and NCM ids. This is the only call here that sends no
        /// install parameter. The NCM ids go to the procedure as a single string under NcmIdsList,
        /// and the start date is added only when provided.
        /// </summary>
        public List<TaxIBPT> SearchIbptTax(string state, string ncmIds, DateTime? lastUpdateStart = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("State", state);
            parameters.Add("NcmIdsList", ncmIds);
            if (lastUpdateStart.HasValue)
                parameters.Add("LastUpdateStartDate", lastUpdateStart.Value);

            return Database.Query<TaxIBPT>("TaxIbptSearch", parameters, logger);
        }

        /// <summary>
        /// Sends all simple rows to the procedure in one call, wrapped as a table-valued parameter
        /// of the database type dbo.TaxCalcSimpleUpdateMultipleTableType. The timeout of 600
        /// seconds is the longest in this class.
        /// </summary>
        public void UpdateMultipleTaxCalcSimple(List<TaxCalcSimple> listTaxCalcSimple)
        {
            var paramTable = CreateTaxCalcSimpleUpdateMultipleParameter(listTaxCalcSimple);
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("items", Database.GetTableValueParameter(paramTable, "dbo.TaxCalcSimpleUpdateMultipleTableType"));
            Database.Execute("TaxCalcSimpleUpdateMultiple", parameters, logger, commandTimeout: 600);
        }

        /// <summary>
        /// Builds the DataTable for the table-valued parameter. The columns are added in a fixed
        /// order, and the database table type is expected to accept them in that layout.
        /// </summary>
        private DataTable CreateTaxCalcSimpleUpdateMultipleParameter(List<TaxCalcSimple> items)
        {
            DataTable data = new DataTable();

            data.Columns.Add("TaxTributeId", typeof(int));
            data.Columns.Add("Cst", typeof(decimal));
            data.Columns.Add("Aliquot", typeof(decimal));
            data.Columns.Add("Ncm", typeof(string));
            data.Columns.Add("Barcode", typeof(string));
            data.Columns.Add("Name", typeof(string));

            // A null or empty list still returns the table with its six columns and no rows, so
            // the bulk update always has a well-formed parameter.
            if (items != null && items.Count > 0)
            {
                foreach (var item in items)
                {
                    // Values are placed by position, so this order must match the column order
                    // above. TaxTribute is cast to int, meaning an item whose TaxTribute has
                    // underlying value 3 produces a row starting with 3.
                    data.Rows.Add((int)item.TaxTribute, item.Cst, item.Aliquot, item.Ncm, item.Barcode, item.Name);
                }
            }

            return data;
        }

        /// <summary>
        /// Names the ten result sets in the order Get and GetByPartnerLegacyToken read them, from
        /// the rule itself through to the CST.
        /// </summary>
        private enum GetTaxCalcTableEnum
        {
            TaxCalc,
            TaxTribute,
            TaxClass,
            TaxRegime,
            State,
            TaxCfop,
            TaxItemType,
            Item,
            TaxNcmCode,
            TaxCst
        }
    }
}
