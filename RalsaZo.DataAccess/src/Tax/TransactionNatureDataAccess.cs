/*
 * Reads and writes transaction natures, their CFOP links and their per-item CFOP assignments
 * through named stored procedures. Each call builds a Dapper parameter set that starts with the
 * installation's client ID. Read methods that return CFOP links or items then call
 * TaxCfopDataAccess, and in one case ItemDataAccess, to attach the full CFOP or item object to
 * each row. Write methods pass the model's fields one by one and return whatever scalar the
 * procedure yields, or nothing. Apart from the injected install attributes and logger, no state is
 * kept between calls, so the methods need no particular call order.
 */
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Tax;
using System.Collections.Generic;
using System.Data;
using Dapper;
using System.Linq;
using RalsaZo.DataAccess.Catalog;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.Tax
{
    public class TransactionNatureDataAccess
    {
        /// <summary>
        /// Supplies ClientId, which each public method sends as "installID" so every procedure
        /// works within one installation. It is also passed to the nested data-access objects so
        /// their lookups use the same installation.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public TransactionNatureDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Each filter is added only when it carries a value. An empty string is treated like null
        /// and not sent, so the procedure sees that filter as absent rather than as a match on "".
        /// For example, Export(code: "", isActive: true) sends only installID and IsActive.
        /// </summary>
        public List<TransactionNatureExport> Export(
            string searchTerm = null,
            string code = null,
            string description = null,
            int? operationTypeID = null,
            bool? isActive = null)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);

            if (!string.IsNullOrEmpty(searchTerm))
                parameter.Add("SearchTerm", searchTerm);
            if (!string.IsNullOrEmpty(code))
                parameter.Add("Code", code);
            if (!string.IsNullOrEmpty(description))
                parameter.Add("Description", description);
            if (operationTypeID != null)
                parameter.Add("OperationTypeID", operationTypeID);
            if (isActive != null)
                parameter.Add("IsActive", isActive);

            return Database.Query<TransactionNatureExport>("TransactionNatureExport", parameter, logger);
        }
        
        /// <summary>
        /// Runs one procedure that returns two result sets. The first holds the nature row and the
        /// second holds its CFOP links, which are then joined in memory to the invoice CFOP
        /// catalogue.
        /// </summary>
        public TransactionNature Get(int transactionNatureID)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("TransactionNatureID", transactionNatureID);

            var returnParams = Database.QueryMultiple<TransactionNature, TransactionNatureCfop>("TransactionNatureGet", parameter, logger);
            // FirstOrDefault yields null when no record matches the ID for this installation, and
            // null is then returned to the caller.
            TransactionNature transactionNature = returnParams.Result1.FirstOrDefault();
            if (transactionNature == null)
                return null;
            // The links are attached before enrichment because the loop below fills in each link's
            // Cfop on these same objects.
            transactionNature.CfopList = returnParams.Result2;

            // ListForInvoice is fetched once per call, and each link is matched against it in
            // memory instead of querying per link.
            var taxCfopList = new TaxCfopDataAccess(installAttributes, logger).ListForInvoice();

            foreach (var it in transactionNature.CfopList)
            {
                // The match here uses only TaxCfopID, unlike TransactionNatureCfopList, which also
                // requires the nature ID to match. When no catalogue entry matches, the link's
                // Cfop keeps whatever value it came back with from the query.
                var res = taxCfopList.Where(x => x.TaxCfopID == it.TaxCfopID);
                if (res.Any())
                {
                    it.Cfop = res.First();
                }
            }

            return transactionNature;
        }


        /// <summary>
        /// Unlike Export, these parameter names are lower-case, and they must match the paged-list
        /// procedure's parameter names. Empty strings are again left out, so they act as no filter.
        /// </summary>
        public PagedList<TransactionNature> GetPagedList(int page = 1, int pageSize = 20,
            string code = null, string name = null, string description = null, int? operationTypeID = null, bool? isActive = null)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            if (!string.IsNullOrEmpty(code))
                parameter.Add("code", code);
            if (!string.IsNullOrEmpty(name))
                parameter.Add("name", name);
            if (!string.IsNullOrEmpty(description))
                parameter.Add("description", description);
            if (operationTypeID != null)
                parameter.Add("operationTypeID", operationTypeID);
            if (isActive != null)
                parameter.Add("isActive", isActive);
            // Page and pageSize go both into the procedure parameters and directly to
            // ExecutePagedList, so the two must stay consistent.
            parameter.Add("page", page);
            parameter.Add("pageSize", pageSize);

            return Database.ExecutePagedList<TransactionNature>("TransactionNaturePagedList", page, pageSize, parameter, logger);
        }

        /// <summary>
        /// After paging, each row is enriched with its item, through one ItemDataAccess.Get call
        /// per row, and with its CFOP from the full CFOP list.
        /// </summary>
        public PagedList<TransactionNatureCfopItem> GetCfopItemPagedList(int transactionNatureId, int page, int pageSize)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("transactionNatureId", transactionNatureId);
            parameter.Add("page", page);
            parameter.Add("pageSize", pageSize);

            var result = Database.ExecutePagedList<TransactionNatureCfopItem>("TransactionNatureCfopItemPagedList", page, pageSize, parameter, logger);

            ItemDataAccess itemData = new ItemDataAccess(installAttributes, logger);
            var taxCfopList = new TaxCfopDataAccess(installAttributes, logger).List();

            // The loop walks a ToList copy because it removes entries from result.Items. Removing
            // from the collection being enumerated would throw.
            foreach (var currentCfopItem in result.Items.ToList())
            {
                // Rows with an ItemID of zero or less are dropped after paging. A page of 20 rows
                // with 3 such rows therefore comes back with 17 items.
                if (currentCfopItem.ItemID <= 0)
                {
                    result.Items.Remove(currentCfopItem);
                    continue;
                }
                else
                    currentCfopItem.Item = itemData.Get(currentCfopItem.ItemID);
                // FirstOrDefault leaves Cfop null when the TaxCfopID is not in the list. This
                // lookup uses List(), not the invoice-specific ListForInvoice used by Get.
                currentCfopItem.Cfop = taxCfopList.Where(cfop => cfop.TaxCfopID == currentCfopItem.TaxCfopID).FirstOrDefault();
            }

            return result;
        }

        /// <summary>
        /// Sends every editable field plus the record ID. The changeStatus flag is passed through
        /// as given, null included.
        /// </summary>
        public int Update(TransactionNature transactionNature, bool? changeStatus)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("transactionNatureID", transactionNature.TransactionNatureID);
            parameter.Add("code", transactionNature.Code);
            parameter.Add("name", transactionNature.Name);
            parameter.Add("description", transactionNature.Description);
            parameter.Add("operationTypeID", transactionNature.OperationTypeID);
            parameter.Add("isActive", transactionNature.IsActive);
            parameter.Add("isWithinState", transactionNature.IsWithinState);
            parameter.Add("isOwnEmitter", transactionNature.IsOwnEmitter);
            // Null is a valid value here, since the parameter is a nullable bool and is added
            // unconditionally.
            parameter.Add("changeStatus", changeStatus);
            parameter.Add("isStockMovement", transactionNature.IsStockMovement);

            return Database.ExecuteScalar("TransactionNatureUpdate", parameter, logger);
        }

        /// <summary>
        /// The record ID is not sent; the scalar returned by the insert procedure is handed back to
        /// the caller unchanged.
        /// </summary>
        public int Insert(TransactionNature transactionNature, bool? changeStatus)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("code", transactionNature.Code);
            parameter.Add("name", transactionNature.Name);
            parameter.Add("description", transactionNature.Description);
            parameter.Add("operationTypeID", transactionNature.OperationTypeID);
            parameter.Add("isActive", transactionNature.IsActive);
            parameter.Add("isWithinState", transactionNature.IsWithinState);
            parameter.Add("isOwnEmitter", transactionNature.IsOwnEmitter);
            parameter.Add("isStockMovement", transactionNature.IsStockMovement);

            return Database.ExecuteScalar("TransactionNatureInsert", parameter, logger);
        }

        public void Delete(int transactionNatureID)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("transactionNatureID", transactionNatureID);

            Database.Execute("TransactionNatureDelete", parameter, logger);
        }

        /// <summary>
        /// The snake_case parameter names of the CFOP-link procedures differ from the camelCase
        /// names used for the nature itself. Each must match its own procedure.
        /// </summary>
        public int CfopAdd(TransactionNatureCfop transactionNatureCfop)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("id_tax_cfop", transactionNatureCfop.TaxCfopID);
            parameter.Add("id_transaction_nature", transactionNatureCfop.TransactionNatureID);
            parameter.Add("in_main", transactionNatureCfop.IsMain);

            return Database.ExecuteScalar("TransactionNatureCfopInsert", parameter, logger);
        }

        /// <summary>
        /// Only the link ID, the nature ID and the main flag are sent. The linked CFOP ID is not
        /// sent here, so this call cannot change it.
        /// </summary>
        public void CfopEdit(TransactionNatureCfop transactionNatureCfop)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("id_transaction_nature_tax_cfop", transactionNatureCfop.TransactionNatureCfopID);
            parameter.Add("id_transaction_nature", transactionNatureCfop.TransactionNatureID);
            parameter.Add("in_main", transactionNatureCfop.IsMain);

            Database.Execute("TransactionNatureCfopUpdate", parameter, logger);
        }

        /// <summary>
        /// Identifies the link by its own ID alone and returns the procedure's scalar result.
        /// </summary>
        public int CfopDelete(int transactionNatureTaxCfopId)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("id_transaction_nature_tax_cfop", transactionNatureTaxCfopId);

            return Database.ExecuteScalar("TransactionNatureCfopDelete", parameter, logger);
        }

        /// <summary>
        /// Takes the item ID from the ItemID property, whereas CfopItemEdit reads it from the
        /// nested Item object.
        /// </summary>
        public int CfopItemAdd(TransactionNatureCfopItem transactionNatureCfopItem)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("id_transaction_nature", transactionNatureCfopItem.TransactionNatureID);
            parameter.Add("id_tax_cfop", transactionNatureCfopItem.TaxCfopID);
            parameter.Add("id_item", transactionNatureCfopItem.ItemID);

            return Database.ExecuteScalar("TransactionNatureCfopItemInsert", parameter, logger);
        }
        /// <summary>
        /// Reads Item.ItemID, so the Item property must be set before calling. A null Item throws a
        /// NullReferenceException here.
        /// </summary>
        public int CfopItemEdit(TransactionNatureCfopItem transactionNatureCfopItem)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("id_transaction_nature_tax_cfop_item", transactionNatureCfopItem.TransactionNatureCfopItemID);
            parameter.Add("id_tax_cfop", transactionNatureCfopItem.TaxCfopID);
            parameter.Add("id_item", transactionNatureCfopItem.Item.ItemID);

            return Database.ExecuteScalar("TransactionNatureCfopItemUpdate", parameter, logger);
        }

        /// <summary>
        /// Identifies the assignment by nature, CFOP and item IDs instead of by its own ID. Whether
        /// a row is inserted or updated is left to the procedure.
        /// </summary>
        public int CfopItemInsertUpdate(TransactionNatureCfopItem transactionNatureCfopItem)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("transactionNatureID", transactionNatureCfopItem.TransactionNatureID);
            parameter.Add("taxCfopID", transactionNatureCfopItem.TaxCfopID);
            parameter.Add("itemID", transactionNatureCfopItem.ItemID);

            return Database.ExecuteScalar("TransactionNatureCfopItemInsertUpdate", parameter, logger);
        }

        public void CfopItemDelete(int transactionNatureTaxCfopItemId)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("id_transaction_nature_tax_cfop_item", transactionNatureTaxCfopItemId);

            Database.Execute("TransactionNatureCfopItemDelete", parameter, logger);
        }

        /// <summary>
        /// Builds an in-memory table with one row per CFOP item. Column order must match the value
        /// order in Rows.Add. Every row gets the given transactionNatureID and installID, not the
        /// values stored on the item.
        /// </summary>
        private DataTable CreateCfopItemListParameter(List<TransactionNatureCfopItem> cfopItemList, int transactionNatureID, int installID)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("id_transaction_nature_tax_cfop_item", typeof(int));
            dataTable.Columns.Add("id_item", typeof(int));
            dataTable.Columns.Add("id_tax_cfop", typeof(int));
            dataTable.Columns.Add("id_transaction_nature", typeof(int));
            dataTable.Columns.Add("id_omega", typeof(int));

            // A null list yields a table with its columns but no rows, rather than null.
            if (cfopItemList != null)
            {
                foreach (TransactionNatureCfopItem cfopItem in cfopItemList)
                {
                    dataTable.Rows.Add(
                        cfopItem.TransactionNatureCfopItemID,
                        cfopItem.ItemID,
                        cfopItem.TaxCfopID,
                        transactionNatureID,
                        installID
                        );
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Builds a table of CFOP links in the same way, including the IsSystem flag, which the
        /// single-link methods above do not send.
        /// </summary>
        private DataTable CreateCfopListParameter(List<TransactionNatureCfop> cfopList, int transactionNatureID, int installID)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("id_transaction_nature_tax_cfop", typeof(int));
            dataTable.Columns.Add("id_tax_cfop", typeof(int));
            dataTable.Columns.Add("id_transaction_nature", typeof(int));
            dataTable.Columns.Add("in_main", typeof(bool));
            dataTable.Columns.Add("in_system", typeof(bool));
            dataTable.Columns.Add("id_omega", typeof(int));

            // As with the item table, a null list produces an empty table with its columns
            // defined.
            if (cfopList != null)
            {
                foreach (TransactionNatureCfop cfop in cfopList)
                {
                    dataTable.Rows.Add(
                        cfop.TransactionNatureCfopID,
                        cfop.TaxCfopID,
                        transactionNatureID,
                        cfop.IsMain,
                        cfop.IsSystem,
                        installID
                        );
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Checks by nature ID and item ID only; the CFOP ID is not part of the check.
        /// </summary>
        public int CfopItemExists(TransactionNatureCfopItem cfopItem)
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            parameter.Add("TransactionNatureID", cfopItem.TransactionNatureID);
            parameter.Add("ItemID", cfopItem.ItemID);

            return Database.ExecuteScalar("TransactionNatureCfopItemExists", parameter, logger);
        }
        public List<TransactionNature> List()
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);

            return Database.Query<TransactionNature>("TransactionNatureList", parameter, logger);
        }

        /// <summary>
        /// Loads all item assignments for the installation, then fetches the CFOP list once and
        /// attaches each assignment's CFOP by TaxCfopID.
        /// </summary>
        public List<TransactionNatureCfopItem> GetCfopItemList()
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            var list = Database.Query<TransactionNatureCfopItem>("CfopItemList", parameter, logger);

            var taxCfopList = new TaxCfopDataAccess(installAttributes, logger).List();

            foreach (var tncfop in list)
            {
                // FirstOrDefault leaves Cfop null when no CFOP in the list has a matching
                // TaxCfopID.
                tncfop.Cfop = taxCfopList.FirstOrDefault(x => x.TaxCfopID == tncfop.TaxCfopID);
            }

            return list;
        }

        /// <summary>
        /// Loads every CFOP link for the installation and attaches the matching invoice CFOP to
        /// each.
        /// </summary>
        public List<TransactionNatureCfop> TransactionNatureCfopList()
        {
            DynamicParameters parameter = new DynamicParameters();
            parameter.Add("installID", installAttributes.ClientId);
            var list = Database.Query<TransactionNatureCfop>("TransactionNatureCfopList", parameter, logger);

            var taxCfopList = new TaxCfopDataAccess(installAttributes, logger).ListForInvoice();

            foreach (var tncfop in list)
            {
                // A match needs both IDs to agree. For example, a link with TaxCfopID 5 and
                // TransactionNatureID 2 takes only a catalogue entry with those same two values,
                // and is left null otherwise.
                tncfop.Cfop = taxCfopList.FirstOrDefault(x => x.TaxCfopID == tncfop.TaxCfopID && x.TransactionNatureID == tncfop.TransactionNatureID);
            }

            return list;
        }


    }
}
