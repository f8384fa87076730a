/*
 * Reads and writes tax matrices, together with their tax calc rows and matrix rules, through
 * stored procedures. Every call is scoped to the install ID from installAttributes.ClientId, and
 * the same logger is handed to each Database call. Get joins four result sets into one TaxMatrix,
 * and GetPagedList passes only the filters the caller set. Insert and Update send the matrix as
 * scalar parameters and its child lists as table-valued parameters built by the Create*Parameter
 * helpers. GroupTaxCalcforTaxMatrix sends many matrices in one call as three tables; the
 * *AddColumns helpers shape them first, then TaxMatrixAddRows fills them and links child rows to
 * their parent by 1-based position.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace RalsaZo.DataAccess.Tax
{
    /// <summary>
    /// Each public method makes one stored procedure call and nothing is cached between calls, so
    /// an instance holds only its two injected dependencies.
    /// </summary>
    public class TaxMatrixDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which is sent as the install ID with every procedure call and is also
        /// written into each grouped matrix row.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed unchanged to every Database call; the class itself never writes to it.
        /// </summary>
        private readonly ILogger logger;
        /// <summary>
        /// Stores both dependencies without checking them, so a null installAttributes only fails
        /// later, when a method reads ClientId.
        /// </summary>
        public TaxMatrixDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #region Manager
        /// <summary>
        /// Returns null when the first result set has no row; otherwise returns the matrix from
        /// that set's first row, with rules, items and Ncm rows taken from the second, third and
        /// fourth sets.
        /// </summary>
        public TaxMatrix Get(int taxMatrixID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("TaxMatrixID", taxMatrixID);
            
            // The generic arguments are read in this order, so the procedure must return its sets
            // as matrix, rule, Item, Ncm; reordering the procedure's sets needs the same change
            // here.
            var results = Database.QueryMultiple<TaxMatrix, TaxMatrixRule, Item, Ncm>("TaxMatrixGet", parameters, logger, 180);
            TaxMatrix result = results.Result1.FirstOrDefault();
            if (result == null) return null;
            // An empty set is replaced by a new empty list and a non-empty set is assigned as it
            // is, so callers always get a list object for each of the three children.
            result.TaxMatrixRuleList = results.Result2.Count > 0 ? results.Result2 : new List<TaxMatrixRule>();
            result.ItemList = results.Result3.Count > 0 ? results.Result3 : new List<Item>();
            result.NcmList = results.Result4.Count > 0 ? results.Result4 : new List<Ncm>();
            return result;
        }
        /// <summary>
        /// Page and pageSize go both into the procedure parameters and to ExecutePagedList. Each
        /// remaining filter is added only when the caller gives it, so an omitted filter leaves
        /// that parameter out entirely and the procedure's own handling of a missing parameter
        /// applies.
        /// </summary>
        public PagedList<TaxMatrix> GetPagedList(int page = 1, int pageSize = 20, string searchTerm = null, int? taxClassID = null, int? taxTributeID = null, int? invoiceModelID = null, double? aliquoteIni = null, double? aliquoteFim = null, string activityCodeName = null, string taxationCode = null, int? invoiceUFID = null, string productName = null, string cfop = null, string ncm = null, string csts_csosn = null, int? ItemTypeID = null, int? taxRegimeID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("Page", page);
            parameters.Add("PageSize", pageSize);
            // Null and empty strings are treated alike and never sent; a blank searchTerm behaves
            // exactly like no searchTerm.
            if (!string.IsNullOrEmpty(searchTerm))
            {
                parameters.Add("SearchTerm", searchTerm);
            }
            if (taxClassID != null)
            {
                parameters.Add("TaxClassID", taxClassID);
            }
            if (taxTributeID != null)
            {
                parameters.Add("TaxTributeID", taxTributeID);
            }
            if (invoiceModelID != null)
            {
                parameters.Add("InvoiceModelID", invoiceModelID);
            }
            if (aliquoteIni != null)
            {
                parameters.Add("AliquoteIni", aliquoteIni);
            }
            if (aliquoteFim != null)
            {
                parameters.Add("AliquoteFim", aliquoteFim);
            }
            if (!string.IsNullOrEmpty(activityCodeName))
            {
                parameters.Add("ActivityCodeName", activityCodeName);
            }
            if (!string.IsNullOrEmpty(taxationCode))
            {
                parameters.Add("TaxationCode", taxationCode);
            }
            // A null invoiceUFID adds no parameter, but a 0 adds the parameter with a null value.
            // For example, invoiceUFID 0 sends invoiceUFID = null, which overrides any default the
            // procedure declares, while invoiceUFID null sends nothing at all.
            if (invoiceUFID != null)
            {
                parameters.Add("invoiceUFID", invoiceUFID == 0 ? null : invoiceUFID);
            }
            if (!string.IsNullOrEmpty(productName))
            {
                parameters.Add("productName", productName);
            }
            if (!string.IsNullOrEmpty(cfop))
            {
                parameters.Add("cfop", cfop);
            }
            if (!string.IsNullOrEmpty(ncm))
            {
                parameters.Add("ncm", ncm);
            }
            if (!string.IsNullOrEmpty(csts_csosn))
            {
                parameters.Add("csts_csosn", csts_csosn);
            }
            // Same 0-to-null rule as invoiceUFID: 0 sends an explicit null and null sends nothing.
            if (ItemTypeID != null)
            {
                parameters.Add("ItemTypeID", ItemTypeID == 0 ? null : ItemTypeID);
            }
            // Unlike invoiceUFID and ItemTypeID, a taxRegimeID of 0 is sent as 0, not as null.
            if (taxRegimeID != null)
            {
                parameters.Add("taxRegimeID", taxRegimeID);
            }

            return Database.ExecutePagedList<TaxMatrix>("TaxMatrixPagedList", page, pageSize, parameters, logger);
        }
        /// <summary>
        /// Builds the rule and calc tables first, then sends every matrix field plus both tables to
        /// TaxMatrixInsert and returns the scalar it yields. A null TaxMatrixRuleList or
        /// taxCalcList still produces a table with columns and no rows, so the procedure always
        /// receives both table parameters.
        /// </summary>
        public int Insert(TaxMatrix taxMatrix, List<TaxCalc> taxCalcList)
        {
            DynamicParameters parameters = new DynamicParameters();
            DataTable taxMatrixRules = CreateTaxMatrixRuleParameter(taxMatrix.TaxMatrixRuleList);
            DataTable taxCalcs = CreateTaxCalcParameter(taxCalcList);
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("TaxRegimeID", taxMatrix.TaxRegimeID);
            parameters.Add("TransactionNatureID", taxMatrix.TransactionNatureID);
            parameters.Add("TaxMatrixName", taxMatrix.TaxMatrixName);
            parameters.Add("InNfe", taxMatrix.InNfe);
            parameters.Add("InCTe", taxMatrix.InCTe);
            parameters.Add("InNFCe", taxMatrix.InNFCe);
            parameters.Add("InActive", taxMatrix.InActive);
            parameters.Add("TaxCfopID", taxMatrix.TaxCfopID);
            parameters.Add("InII", taxMatrix.InII);
            parameters.Add("IIAliquote", taxMatrix.IIAliquote);
            parameters.Add("PisCstID", taxMatrix.PisCstID);
            parameters.Add("PisAliquote", taxMatrix.PisAliquote);
            parameters.Add("COFINSCstID", taxMatrix.COFINSCstID);
            parameters.Add("COFINSAliquote", taxMatrix.COFINSAliquote);
            parameters.Add("IPICstID", taxMatrix.IPICstID);
            parameters.Add("IPIAliquote", taxMatrix.IPIAliquote);
            parameters.Add("ICMSCstID", taxMatrix.ICMSCstID);
            parameters.Add("ICMSAliquote", taxMatrix.ICMSAliquote);
            parameters.Add("InNotPayer", taxMatrix.InNotPayer);
            parameters.Add("InCfopST", taxMatrix.InCfopST);
            parameters.Add("FcpAliquote", taxMatrix.FcpAliquote);
            parameters.Add("ReductionPercentual", taxMatrix.ReductionPercentual);
            parameters.Add("TaxIcmsModeID", taxMatrix.TaxIcmsModeID);
            parameters.Add("TaxIcmsSTModeID", taxMatrix.TaxIcmsSTModeID);
            parameters.Add("SubstitutionAliquote", taxMatrix.SubstitutionAliquote);
            parameters.Add("ModeAliquote", taxMatrix.ModeAliquote);
            parameters.Add("AliquoteCredIcms", taxMatrix.AliquoteCredIcms);
            // The parameter is named AliquoteModality while the model property is AliquotModality.
            // The procedure binds only to the string, so renaming the property must not change
            // this name; Update does the same.
            parameters.Add("AliquoteModality", taxMatrix.AliquotModality);
            parameters.Add("FixedPrice", taxMatrix.FixedPrice);
            parameters.Add("PricePreviouslyRetained", taxMatrix.PricePreviouslyRetained);
            parameters.Add("BenefitCode", taxMatrix.BenefitCode);
            parameters.Add("EffectiveReductionPercentual", taxMatrix.EffectiveReductionPercentual);
            parameters.Add("EffectiveTaxAliquote", taxMatrix.EffectiveTaxAliquote);
            parameters.Add("SubstituteTax", taxMatrix.SubstituteTax);
            parameters.Add("ExemptionAliquote", taxMatrix.ExemptionAliquote);
            parameters.Add("TaxExemptionValue", taxMatrix.TaxExemptionValue);
            parameters.Add("ExemptionCode", taxMatrix.ExemptionCode);
            parameters.Add("SubstReductionPercentual", taxMatrix.SubstReductionPercentual);
            parameters.Add("DeferralAliquote", taxMatrix.DeferralAliquote);
            parameters.Add("InHomologation", taxMatrix.InHomologation);
            // The type name must match a database table type whose columns line up, by position,
            // with those CreateTaxMatrixRuleParameter adds; a column added here without changing
            // the table type breaks the call.
            parameters.Add("TaxMatrixRuleList", Database.GetTableValueParameter(taxMatrixRules, "dbo.TaxMatrixRuleTableType"));
            parameters.Add("TaxCalcList", Database.GetTableValueParameter(taxCalcs, "dbo.TaxCalcTableType"));

            return Database.ExecuteScalar("TaxMatrixInsert", parameters, logger);
        }
        /// <summary>
        /// Sends the same fields and tables as Insert plus TaxMatrixID, through TaxMatrixUpdate,
        /// and returns nothing. A field added to one method's parameter list needs the same line in
        /// the other, because the two lists are kept by hand.
        /// </summary>
        public void Update(TaxMatrix taxMatrix, List<TaxCalc> taxCalcList)
        {
            DynamicParameters parameters = new DynamicParameters();
            DataTable taxMatrixRules = CreateTaxMatrixRuleParameter(taxMatrix.TaxMatrixRuleList);
            DataTable taxCalcs = CreateTaxCalcParameter(taxCalcList);
            // TaxMatrixID picks the matrix to change and InstallID scopes it; neither is taken
            // from the child tables, which carry no matrix ID.
            parameters.Add("TaxMatrixID", taxMatrix.TaxMatrixID);
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("TaxRegimeID", taxMatrix.TaxRegimeID);
            parameters.Add("TransactionNatureID", taxMatrix.TransactionNatureID);
            parameters.Add("TaxMatrixName", taxMatrix.TaxMatrixName);
            parameters.Add("InNfe", taxMatrix.InNfe);
            parameters.Add("InCTe", taxMatrix.InCTe);
            parameters.Add("InNFCe", taxMatrix.InNFCe);
            parameters.Add("InActive", taxMatrix.InActive);
            parameters.Add("TaxCfopID", taxMatrix.TaxCfopID);
            parameters.Add("InII", taxMatrix.InII);
            parameters.Add("IIAliquote", taxMatrix.IIAliquote);
            parameters.Add("PisCstID", taxMatrix.PisCstID);
            parameters.Add("PisAliquote", taxMatrix.PisAliquote);
            parameters.Add("COFINSCstID", taxMatrix.COFINSCstID);
            parameters.Add("COFINSAliquote", taxMatrix.COFINSAliquote);
            parameters.Add("IPICstID", taxMatrix.IPICstID);
            parameters.Add("IPIAliquote", taxMatrix.IPIAliquote);
            parameters.Add("ICMSCstID", taxMatrix.ICMSCstID);
            parameters.Add("ICMSAliquote", taxMatrix.ICMSAliquote);
            parameters.Add("InNotPayer", taxMatrix.InNotPayer);
            parameters.Add("InCfopST", taxMatrix.InCfopST);
            parameters.Add("FcpAliquote", taxMatrix.FcpAliquote);
            parameters.Add("ReductionPercentual", taxMatrix.ReductionPercentual);
            parameters.Add("TaxIcmsModeID", taxMatrix.TaxIcmsModeID);
            parameters.Add("TaxIcmsSTModeID", taxMatrix.TaxIcmsSTModeID);
            parameters.Add("SubstitutionAliquote", taxMatrix.SubstitutionAliquote);
            parameters.Add("ModeAliquote", taxMatrix.ModeAliquote);
            parameters.Add("AliquoteCredIcms", taxMatrix.AliquoteCredIcms);
            parameters.Add("AliquoteModality", taxMatrix.AliquotModality);
            parameters.Add("FixedPrice", taxMatrix.FixedPrice);
            parameters.Add("PricePreviouslyRetained", taxMatrix.PricePreviouslyRetained);
            parameters.Add("BenefitCode", taxMatrix.BenefitCode);
            parameters.Add("EffectiveReductionPercentual", taxMatrix.EffectiveReductionPercentual);
            parameters.Add("EffectiveTaxAliquote", taxMatrix.EffectiveTaxAliquote);
            parameters.Add("SubstituteTax", taxMatrix.SubstituteTax);
            parameters.Add("ExemptionAliquote", taxMatrix.ExemptionAliquote);
            parameters.Add("TaxExemptionValue", taxMatrix.TaxExemptionValue);
            parameters.Add("ExemptionCode", taxMatrix.ExemptionCode);
            parameters.Add("SubstReductionPercentual", taxMatrix.SubstReductionPercentual);
            parameters.Add("DeferralAliquote", taxMatrix.DeferralAliquote);
            parameters.Add("InHomologation", taxMatrix.InHomologation);
            // The rule and calc tables have the same layout as Insert's, so the same table types
            // are reused here.
            parameters.Add("TaxMatrixRuleList", Database.GetTableValueParameter(taxMatrixRules, "dbo.TaxMatrixRuleTableType"));
            parameters.Add("TaxCalcList", Database.GetTableValueParameter(taxCalcs, "dbo.TaxCalcTableType"));

            Database.Execute("TaxMatrixUpdate", parameters, logger, 180);
        }
        /// <summary>
        /// Sends a batch of matrices, with their GroupedTaxCalc rows and TaxMatrixRuleList rows, to
        /// GroupTaxCalc in a single call. The children are tied to their matrix by the matrix's
        /// 1-based position in the list, since the matrix table has no TaxMatrixID column.
        /// </summary>
        public void GroupTaxCalcforTaxMatrix(List<TaxMatrix> taxMatrixList)
        {
            DataTable taxMatrixTb = new DataTable();
            DataTable taxCalcTb = new DataTable();
            DataTable taxMatrixRulesTb = new DataTable();
            // Columns must exist before TaxMatrixAddRows runs, because rows are added by position
            // and a table with no columns would reject them.
            TaxMatrixAddColumns(taxMatrixTb);
            TaxCalcAddColumns(taxCalcTb);
            TaxMatrixRulesAddColumns(taxMatrixRulesTb);
            // The child tables are passed by ref, but the helpers return the same instances they
            // were given, so the tables used below are these three.
            TaxMatrixAddRows(taxMatrixList, taxMatrixTb, ref taxCalcTb, ref taxMatrixRulesTb);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            // These Group table types differ from Insert's: the calc and rule tables carry an
            // extra TaxMatrixRowNumber, and the calc table also has TaxCalcID. A null or empty
            // taxMatrixList still sends three empty tables.
            parameters.Add("TaxMatrixList", Database.GetTableValueParameter(taxMatrixTb, "dbo.TaxMatrixGroupTableType"));
            parameters.Add("TaxCalcList", Database.GetTableValueParameter(taxCalcTb, "dbo.TaxCalcGroupTableType"));
            parameters.Add("TaxMatrixRuleList", Database.GetTableValueParameter(taxMatrixRulesTb, "dbo.TaxMatrixRuleGroupTableType"));
            Database.Execute("GroupTaxCalc", parameters, logger, 180);
        }
        /// <summary>
        /// Removes one matrix by ID within the current install; nothing is returned, so the caller
        /// cannot tell from here whether a row matched.
        /// </summary>
        public void Delete(int taxMatrixID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("TaxMatrixID", taxMatrixID);
            Database.Execute("TaxMatrixDelete", parameters, logger, 180);
        }
        /// <summary>
        /// Sends the identifying fields of one TaxCalc, including its own TaxCalcID, its validity
        /// range and its target state, and returns the rows TaxCalcListSimilarsIfExisting yields.
        /// The matching rule lives in the procedure; this method only forwards the values.
        /// </summary>
        public List<TaxCalc> ListSimilarsIfExisting(TaxCalc taxCalc)
        {
            DynamicParameters parameters = new DynamicParameters();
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
            // A null InHomologation is sent as the default value of its underlying type rather
            // than as a null parameter, unlike the other nullable fields here.
            parameters.Add("InHomologation", taxCalc.InHomologation.GetValueOrDefault());
            // The parameter is named BenefCod although the property is BenefitCode; the procedure
            // binds to this string, so it must stay as it is.
            parameters.Add("BenefCod", taxCalc.BenefitCode);
            return Database.Query<TaxCalc>("TaxCalcListSimilarsIfExisting", parameters, logger);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Turns a rule list into the three-column table used by Insert and Update. A null or empty
        /// list yields the columns with no rows rather than null.
        /// </summary>
        private DataTable CreateTaxMatrixRuleParameter(List<TaxMatrixRule> TaxMatrixRuleList)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("TaxMatrixRuleValueID", typeof(int)); // add column 
            dt.Columns.Add("TaxMatrixRuleTypeID", typeof(int)); // add column
            dt.Columns.Add("RowNumber", typeof(int));
            // RowNumber is 1-based and follows list order; for example, three rules get 1, 2 and
            // 3.
            int rowNumber = 1;

            if (TaxMatrixRuleList != null && TaxMatrixRuleList.Count > 0)
            {
                foreach (var item in TaxMatrixRuleList)
                {
                    // Values go in by position, so this order must match the Columns.Add calls
                    // above; the cast stores TaxMatrixRuleTypeID in the int column.
                    dt.Rows.Add(item.TaxMatrixRuleValueID, (int)item.TaxMatrixRuleTypeID, rowNumber++);
                }
            }
            return dt;
        }
        /// <summary>
        /// Builds the calc table for dbo.TaxCalcTableType. Unlike the table from TaxCalcAddColumns,
        /// it has no TaxCalcID or TaxMatrixRowNumber column, because Insert and Update send calcs
        /// for a single matrix.
        /// </summary>
        private DataTable CreateTaxCalcParameter(List<TaxCalc> TaxCalcList)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Name", typeof(string)); // add column 
            dt.Columns.Add("InvoiceModelID", typeof(int)); // add column 
            dt.Columns.Add("TaxCfopID", typeof(int)); // add column 
            dt.Columns.Add("TaxClassID", typeof(int)); // add column 
            dt.Columns.Add("TaxTributeID", typeof(int)); // add column 
            dt.Columns.Add("TaxNcmCodeID", typeof(int)); // add column 
            dt.Columns.Add("ItemID", typeof(int)); // add column 
            dt.Columns.Add("Aliquote", typeof(float)); // add column 
            dt.Columns.Add("ValidateStart", typeof(DateTime)); // add column 
            dt.Columns.Add("ValidateEnd", typeof(DateTime)); // add column 
            dt.Columns.Add("TaxRegimeID", typeof(int)); // add column 
            dt.Columns.Add("TaxCstID", typeof(int)); // add column 
            dt.Columns.Add("ItemTypeID", typeof(int)); // add column 
            dt.Columns.Add("StateDestinationID", typeof(int));
            dt.Columns.Add("TaxIcmsModeID", typeof(int));
            dt.Columns.Add("TaxIcmsSTModeID", typeof(int));
            dt.Columns.Add("ModeAliquote", typeof(float));
            dt.Columns.Add("AliquoteCredIcms", typeof(float));
            dt.Columns.Add("SubstitutionAliquote", typeof(float));
            dt.Columns.Add("FixedPrice", typeof(float));
            dt.Columns.Add("PricePreviouslyRetained", typeof(float));
            dt.Columns.Add("IsNotPayer", typeof(int));
            dt.Columns.Add("FcpAliquote", typeof(float));
            dt.Columns.Add("ReductionPercentual", typeof(float));
            dt.Columns.Add("BenefitCode", typeof(string));
            dt.Columns.Add("EffectiveReductionPercentual", typeof(float));
            dt.Columns.Add("EffectiveTaxAliquote", typeof(float));
            dt.Columns.Add("SubstituteTax", typeof(float));
            dt.Columns.Add("ExemptionAliquote", typeof(float));
            dt.Columns.Add("ExemptionCode", typeof(int));
            dt.Columns.Add("SubstReductionPercentual", typeof(float));
            dt.Columns.Add("DeferralAliquote", typeof(float));
            // InHomologation is a float column here but an int column in TaxCalcAddColumns, so the
            // same property value is converted differently in the two tables.
            dt.Columns.Add("InHomologation", typeof(float));
            dt.Columns.Add("RowNumber", typeof(int));
            // Counts from 1 in list order; with no rows the counter is never used.
            int rowNumber = 1;

            // A null or empty list skips the loop and returns the empty table built above.
            if (TaxCalcList != null && TaxCalcList.Count > 0)
            {
                foreach (var item in TaxCalcList)
                {
                    // Arguments fill columns by position, so this list must keep the same order
                    // and count as the Columns.Add calls. A value that cannot be converted to its
                    // column's type makes Rows.Add throw, and the whole Insert or Update fails
                    // before any procedure is called.
                    dt.Rows.Add(item.Name,
                        item.InvoiceModelID,
                        item.TaxCfopID,
                        item.TaxClassID,
                        item.TaxTributeID,
                        item.TaxNcmCodeID,
                        item.ItemID,
                        item.Aliquote,
                        item.ValidateStart,
                        item.ValidateEnd,
                        item.TaxRegimeID,
                        item.TaxCstID,
                        item.ItemTypeID,
                        item.StateDestinationID,
                        item.TaxIcmsModeID,
                        item.TaxIcmsSTModeID,
                        item.ModeAliquote,
                        item.AliquoteCredIcms,
                        item.SubstitutionAliquote,
                        item.FixedPrice,
                        item.PricePreviouslyRetained,
                        item.IsNotPayer,
                        item.FcpAliquote,
                        item.ReductionPercentual,
                        item.BenefitCode,
                        item.EffectiveReductionPercentual,
                        item.EffectiveTaxAliquote,
                        item.SubstituteTax,
                        item.ExemptionAliquote,
                        item.ExemptionCode,
                        item.SubstReductionPercentual,
                        item.DeferralAliquote,
                        item.InHomologation,
                        rowNumber++);
                }
            }
            return dt;
        }
        /// <summary>
        /// Appends one row per calc to the shared grouped calc table and tags each with the parent
        /// matrix's row number. rowNumber is passed by ref, so numbering continues across calls
        /// instead of restarting for each matrix.
        /// </summary>
        private DataTable AddTaxCalcRows(DataTable taxCalcTb, List<TaxCalc> taxCalcList, int taxMatrixRowNumber, ref int rowNumber)
        {
            if (taxCalcList != null && taxCalcList.Count > 0)
            {
                foreach (var item in taxCalcList)
                {
                    // The first value, TaxCalcID, goes into a string-typed column; the full order
                    // must match TaxCalcAddColumns, ending with the parent number and then the
                    // running row number.
                    taxCalcTb.Rows.Add(item.TaxCalcID,
                        item.Name,
                        item.InvoiceModelID,
                        item.TaxCfopID,
                        item.TaxClassID,
                        item.TaxTributeID,
                        item.TaxNcmCodeID,
                        item.ItemID,
                        item.Aliquote,
                        item.ValidateStart,
                        item.ValidateEnd,
                        item.TaxRegimeID,
                        item.TaxCstID,
                        item.ItemTypeID,
                        item.StateDestinationID,
                        item.TaxIcmsModeID,
                        item.TaxIcmsSTModeID,
                        item.ModeAliquote,
                        item.AliquoteCredIcms,
                        item.SubstitutionAliquote,
                        item.FixedPrice,
                        item.PricePreviouslyRetained,
                        item.IsNotPayer,
                        item.FcpAliquote,
                        item.ReductionPercentual,
                        item.BenefitCode,
                        item.EffectiveReductionPercentual,
                        item.EffectiveTaxAliquote,
                        item.SubstituteTax,
                        item.ExemptionAliquote,
                        item.ExemptionCode,
                        item.SubstReductionPercentual,
                        item.DeferralAliquote,
                        item.InHomologation,
                        taxMatrixRowNumber,
                        rowNumber++);
                }
            }
            // Returns the same table it received, so the caller's reassignment keeps the same
            // object.
            return taxCalcTb;
        }
        /// <summary>
        /// Rule counterpart of AddTaxCalcRows: its taxCalcTb parameter receives the rules table
        /// from TaxMatrixAddRows. Each rule row gets the parent row number and a running RowNumber
        /// that the ref counter carries across matrices.
        /// </summary>
        private DataTable AddTaxMatrixRulesRows(DataTable taxCalcTb, List<TaxMatrixRule> taxMatrixRuleList, int taxMatrixRowNumber, ref int rowNumber)
        {
            if (taxMatrixRuleList != null && taxMatrixRuleList.Count > 0)
            {
                foreach (var item in taxMatrixRuleList)
                {
                    // Order must match TaxMatrixRulesAddColumns: value ID, type ID as int, parent
                    // row number, running number.
                    taxCalcTb.Rows.Add(item.TaxMatrixRuleValueID,
                        (int)item.TaxMatrixRuleTypeID,
                        taxMatrixRowNumber,
                        rowNumber++);
                }
            }
            // Returns the table it was given, unchanged when the list is null or empty.
            return taxCalcTb;
        }
        /// <summary>
        /// Column layout for dbo.TaxMatrixRuleGroupTableType; it is the single-matrix rule layout
        /// with TaxMatrixRowNumber inserted before RowNumber.
        /// </summary>
        private static void TaxMatrixRulesAddColumns(DataTable taxMatrixRulesTb)
        {
            taxMatrixRulesTb.Columns.Add("TaxMatrixRuleValueID", typeof(int)); // add column 
            taxMatrixRulesTb.Columns.Add("TaxMatrixRuleTypeID", typeof(int)); // add column
            taxMatrixRulesTb.Columns.Add("TaxMatrixRowNumber", typeof(int));
            taxMatrixRulesTb.Columns.Add("RowNumber", typeof(int));
        }
        /// <summary>
        /// Column layout for dbo.TaxCalcGroupTableType: TaxCalcID first, then the fields
        /// CreateTaxCalcParameter uses, then TaxMatrixRowNumber and RowNumber. AddTaxCalcRows
        /// relies on this exact order.
        /// </summary>
        private static void TaxCalcAddColumns(DataTable taxCalcTb)
        {
            taxCalcTb.Columns.Add("TaxCalcID", typeof(string)); // add column 
            taxCalcTb.Columns.Add("Name", typeof(string)); // add column 
            taxCalcTb.Columns.Add("InvoiceModelID", typeof(int)); // add column 
            taxCalcTb.Columns.Add("TaxCfopID", typeof(int)); // add column 
            taxCalcTb.Columns.Add("TaxClassID", typeof(int)); // add column 
            taxCalcTb.Columns.Add("TaxTributeID", typeof(int)); // add column 
            taxCalcTb.Columns.Add("TaxNcmCodeID", typeof(int)); // add column 
            taxCalcTb.Columns.Add("ItemID", typeof(int)); // add column 
            taxCalcTb.Columns.Add("Aliquote", typeof(float)); // add column 
            taxCalcTb.Columns.Add("ValidateStart", typeof(DateTime)); // add column 
            taxCalcTb.Columns.Add("ValidateEnd", typeof(DateTime)); // add column 
            taxCalcTb.Columns.Add("TaxRegimeID", typeof(int)); // add column 
            taxCalcTb.Columns.Add("TaxCstID", typeof(int)); // add column 
            taxCalcTb.Columns.Add("ItemTypeID", typeof(int)); // add column 
            taxCalcTb.Columns.Add("StateDestinationID", typeof(int));
            taxCalcTb.Columns.Add("TaxIcmsModeID", typeof(int));
            taxCalcTb.Columns.Add("TaxIcmsSTModeID", typeof(int));
            taxCalcTb.Columns.Add("ModeAliquote", typeof(float));
            taxCalcTb.Columns.Add("AliquoteCredIcms", typeof(float));
            taxCalcTb.Columns.Add("SubstitutionAliquote", typeof(float));
            taxCalcTb.Columns.Add("FixedPrice", typeof(float));
            taxCalcTb.Columns.Add("PricePreviouslyRetained", typeof(float));
            taxCalcTb.Columns.Add("IsNotPayer", typeof(int));
            taxCalcTb.Columns.Add("FcpAliquote", typeof(float));
            taxCalcTb.Columns.Add("ReductionPercentual", typeof(float));
            taxCalcTb.Columns.Add("BenefitCode", typeof(string));
            taxCalcTb.Columns.Add("EffectiveReductionPercentual", typeof(float));
            taxCalcTb.Columns.Add("EffectiveTaxAliquote", typeof(float));
            taxCalcTb.Columns.Add("SubstituteTax", typeof(float));
            taxCalcTb.Columns.Add("ExemptionAliquote", typeof(float));
            taxCalcTb.Columns.Add("ExemptionCode", typeof(int));
            taxCalcTb.Columns.Add("SubstReductionPercentual", typeof(float));
            taxCalcTb.Columns.Add("DeferralAliquote", typeof(float));
            taxCalcTb.Columns.Add("InHomologation", typeof(int));
            // TaxMatrixRowNumber holds the parent matrix's RowNumber from the matrix table, which
            // is how the procedure can pair each calc with its matrix.
            taxCalcTb.Columns.Add("TaxMatrixRowNumber", typeof(int));
            taxCalcTb.Columns.Add("RowNumber", typeof(int));
        }
        /// <summary>
        /// Column layout for dbo.TaxMatrixGroupTableType. It mirrors the scalar parameters Insert
        /// sends, with InstallID as the first column and RowNumber as the last. Flags and IDs are
        /// int and rates are decimal, so the values TaxMatrixAddRows supplies must convert to these
        /// types.
        /// </summary>
        private static void TaxMatrixAddColumns(DataTable taxMatrixTb)
        {
            // InstallID is stored on each row, although GroupTaxCalcforTaxMatrix also sends it as
            // a separate parameter.
            taxMatrixTb.Columns.Add("InstallID", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("TaxRegimeID", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("TransactionNatureID", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("TaxMatrixName", typeof(string)); // add column 
            taxMatrixTb.Columns.Add("InNfe", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("InCTe", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("InNFCe", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("InActive", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("TaxCfopID", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("InII", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("IIAliquote", typeof(decimal)); // add column 
            taxMatrixTb.Columns.Add("PisCstID", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("PisAliquote", typeof(decimal)); // add column 
            taxMatrixTb.Columns.Add("COFINSCstID", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("COFINSAliquote", typeof(decimal)); // add column 
            taxMatrixTb.Columns.Add("IPICstID", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("IPIAliquote", typeof(decimal)); // add column 
            taxMatrixTb.Columns.Add("ICMSCstID", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("ICMSAliquote", typeof(decimal)); // add column 
            taxMatrixTb.Columns.Add("InNotPayer", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("InCfopST", typeof(int)); // add column 
            taxMatrixTb.Columns.Add("FcpAliquote", typeof(decimal)); // add column 
            taxMatrixTb.Columns.Add("ReductionPercentual", typeof(decimal)); // add column 
            taxMatrixTb.Columns.Add("TaxIcmsModeID", typeof(int));
            taxMatrixTb.Columns.Add("TaxIcmsSTModeID", typeof(int));
            taxMatrixTb.Columns.Add("SubstitutionAliquote", typeof(decimal));
            taxMatrixTb.Columns.Add("ModeAliquote", typeof(int));
            taxMatrixTb.Columns.Add("AliquoteCredIcms", typeof(decimal));
            taxMatrixTb.Columns.Add("AliquoteModality", typeof(int));
            taxMatrixTb.Columns.Add("FixedPrice", typeof(decimal));
            taxMatrixTb.Columns.Add("PricePreviouslyRetained", typeof(decimal));
            taxMatrixTb.Columns.Add("BenefitCode", typeof(string));
            taxMatrixTb.Columns.Add("EffectiveReductionPercentual", typeof(decimal));
            taxMatrixTb.Columns.Add("EffectiveTaxAliquote", typeof(decimal));
            taxMatrixTb.Columns.Add("SubstituteTax", typeof(decimal));
            taxMatrixTb.Columns.Add("ExemptionAliquote", typeof(decimal));
            taxMatrixTb.Columns.Add("TaxExemptionValue", typeof(decimal));
            taxMatrixTb.Columns.Add("ExemptionCode", typeof(string));
            taxMatrixTb.Columns.Add("SubstReductionPercentual", typeof(decimal));
            taxMatrixTb.Columns.Add("DeferralAliquote", typeof(decimal));
            taxMatrixTb.Columns.Add("InHomologation", typeof(int));
            // RowNumber is the 1-based position that child rows refer to through their
            // TaxMatrixRowNumber.
            taxMatrixTb.Columns.Add("RowNumber", typeof(int));
        }
        /// <summary>
        /// Walks the matrices in list order, writing one row per matrix and then its calcs and
        /// rules into the other two tables. For example, matrix A with calcs c1 and c2 and matrix B
        /// with calc c3 give calc rows (TaxMatrixRowNumber, RowNumber) of (1,1), (1,2) and (2,3);
        /// rules are numbered the same way with their own counter.
        /// </summary>
        private void TaxMatrixAddRows(List<TaxMatrix> taxMatrixList, DataTable taxMatrixTb, ref DataTable taxCalcTb, ref DataTable taxMatrixRulesTb)
        {
            // The three counters are independent and 1-based; the two child counters run across
            // all matrices and are never reset.
            int taxMatrixRowNumber = 1;
            int taxCalcRowNumber = 1;
            int taxMatrixRulesRowNumber = 1;
            if (taxMatrixList != null && taxMatrixList.Count > 0)
            {
                foreach (var item in taxMatrixList)
                {
                    // The post-increment keeps this matrix's number for its children while moving
                    // the counter on for the next matrix.
                    var currentTaxMatrixRowNumber = taxMatrixRowNumber++;
                    // Every row gets the same InstallID, and the values must stay in the column
                    // order of TaxMatrixAddColumns, ending with this matrix's row number.
                    taxMatrixTb.Rows.Add(installAttributes.ClientId,
                        item.TaxRegimeID,
                        item.TransactionNatureID,
                        item.TaxMatrixName,
                        item.InNfe,
                        item.InCTe,
                        item.InNFCe,
                        item.InActive,
                        item.TaxCfopID,
                        item.InII,
                        item.IIAliquote,
                        item.PisCstID,
                        item.PisAliquote,
                        item.COFINSCstID,
                        item.COFINSAliquote,
                        item.IPICstID,
                        item.IPIAliquote,
                        item.ICMSCstID,
                        item.ICMSAliquote,
                        item.InNotPayer,
                        item.InCfopST,
                        item.FcpAliquote,
                        item.ReductionPercentual,
                        item.TaxIcmsModeID,
                        item.TaxIcmsSTModeID,
                        item.SubstitutionAliquote,
                        item.ModeAliquote, 
                        item.AliquoteCredIcms,
                        item.AliquotModality,
                        item.FixedPrice,
                        item.PricePreviouslyRetained,
                        item.BenefitCode,
                        item.EffectiveReductionPercentual,
                        item.EffectiveTaxAliquote,
                        item.SubstituteTax,
                        item.ExemptionAliquote,
                        item.TaxExemptionValue,
                        item.ExemptionCode,
                        item.SubstReductionPercentual,
                        item.DeferralAliquote,
                        item.InHomologation,
                        currentTaxMatrixRowNumber);
                    // This matrix's calcs come from item.GroupedTaxCalc. A null or empty list adds
                    // no calc rows, but the matrix row and its number are still written.
                    taxCalcTb = AddTaxCalcRows(taxCalcTb, item.GroupedTaxCalc, currentTaxMatrixRowNumber, ref taxCalcRowNumber);
                    // Rules come from item.TaxMatrixRuleList; like the calcs, each rule row points
                    // back through currentTaxMatrixRowNumber.
                    taxMatrixRulesTb = AddTaxMatrixRulesRows(taxMatrixRulesTb, item.TaxMatrixRuleList, currentTaxMatrixRowNumber, ref taxMatrixRulesRowNumber);
            }
            }
        }
        #endregion
    }
}
