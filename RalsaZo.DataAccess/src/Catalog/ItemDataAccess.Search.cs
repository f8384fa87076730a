/*
 * Builds Dapper parameter sets for item searches and hands each one, with a command name and the
 * class logger, to the shared Database helper. Every method scopes its query to
 * installAttributes.ClientId, so results follow the current install. Optional filters are added
 * only when a value is supplied, so an omitted filter is left out of the call entirely rather than
 * sent as null. Most methods return a plain list. GetPagedList returns a PagedList sized by page
 * and pageSize. The two list-based lookups send all their codes at once as a table-valued
 * parameter.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.General;
using RalsaZo.Utils;
using System.Collections.Generic;

namespace RalsaZo.DataAccess.Catalog
{
    public partial class ItemDataAccess
    {
        /// <summary>
        /// Search term and origin are always sent, and origin goes as its integer enum value.
        /// isService and isActive are tri-state: null leaves the parameter out, while true or false
        /// is sent as given.
        /// </summary>
        public List<Item> Autocomplete(string searchTerm, ItemAutocompleteOriginEnum origin, bool? isService, bool? isActive)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SearchTerm", searchTerm);
            parameters.Add("Origin", (int)origin);

            if (isService != null)
            {
                parameters.Add("IsService", isService);
            }

            if (isActive != null)
            {
                parameters.Add("IsActive", isActive);
            }

            // Rows come back mapped to Item. An empty match yields whatever the helper returns for
            // no rows.
            return Database.Query<Item>("ItemAutocomplete", parameters, logger);
        }

        /// <summary>
        /// All filters are optional, so a call with no arguments sends only the install ID. Strings
        /// are skipped when null or empty, so name "" adds no filter. Nullable bools are skipped
        /// only when null, so false is still sent.
        /// </summary>
        public List<Item> ListAutoComplete(string name = null, string barCode = null, bool? hasSaleValue = null, bool? inComposite = null, bool? showGridInformation = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            if (!string.IsNullOrEmpty(name))
            {
                parameters.Add("name", name);
            }

            if (!string.IsNullOrEmpty(barCode))
            {
                parameters.Add("barCode", barCode);
            }

            if (hasSaleValue != null)
            {
                parameters.Add("hasSaleValue", hasSaleValue);
            }

            if (inComposite != null)
            {
                parameters.Add("inComposite", inComposite);
            }

            if (showGridInformation != null)
            {
                parameters.Add("showGridInformation", showGridInformation);
            }

            return Database.Query<Item>("ItemListAutoComplete", parameters, logger);
        }

        /// <summary>
        /// Each From/To pair is independent: supplying only costFrom = 10 sends costFrom and no
        /// costTo.
        /// </summary>
        public PagedList<Item> GetPagedList(
            int page = 1, 
            int pageSize = 20, 
            string name = null, 
            string barcode = null, 
            int? categoryID = null, 
            int? subcategoryID = null,
            int? active = null,
            int? ncmStatus = null,
            int? cestStatus = null,
            decimal? costFrom = null,
            decimal? costTo = null,
            decimal? saleValueFrom = null,
            decimal? saleValueTo = null,
            decimal? wholesaleValueFrom = null,
            decimal? wholesaleValueTo = null,
            bool? hasWholesale = null,
            bool? isGrid = null,
            bool? stockMoves = null,
            bool? hasComposite = null,
            string balanceCode = null,
            bool? hasBalanceCode = null)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);

            // An empty name or barcode is treated the same as null and adds no filter.
            if (!string.IsNullOrEmpty(name))
            {
                parameters.Add("name", name);
            }

            if (!string.IsNullOrEmpty(barcode))
            {
                parameters.Add("barcode", barcode);
            }

            // Nullable numbers are added through .Value, so zero is still a filter: categoryID = 0
            // or costFrom = 0 is sent, and only null omits them.
            if (categoryID != null)
            {
                parameters.Add("categoryID", categoryID.Value);
            }

            if (subcategoryID != null)
            {
                parameters.Add("subcategoryID", subcategoryID.Value);
            }

            if (active != null)
            {
                parameters.Add("active", active.Value);
            }

            if (ncmStatus != null)
            {
                parameters.Add("ncmStatus", ncmStatus.Value);
            }

            if (cestStatus != null)
            {
                parameters.Add("cestStatus", cestStatus.Value);
            }

            if (costFrom != null)
            {
                parameters.Add("costFrom", costFrom.Value);
            }

            if (costTo != null)
            {
                parameters.Add("costTo", costTo.Value);
            }

            if (saleValueFrom != null)
            {
                parameters.Add("saleValueFrom", saleValueFrom.Value);
            }

            if (saleValueTo != null)
            {
                parameters.Add("saleValueTo", saleValueTo.Value);
            }

            if (wholesaleValueFrom != null)
            {
                parameters.Add("wholesaleValueFrom", wholesaleValueFrom.Value);
            }

            if (wholesaleValueTo != null)
            {
                parameters.Add("wholesaleValueTo", wholesaleValueTo.Value);
            }

            if (hasWholesale != null)
            {
                parameters.Add("hasWholesale", hasWholesale.Value);
            }

            if (isGrid != null)
            {
                parameters.Add("isGrid", isGrid.Value);
            }

            if (stockMoves != null)
            {
                parameters.Add("stockMoves", stockMoves.Value);
            }

            // Unlike the other bool filters, hasComposite is sent only when true; both null and
            // false leave it out. The nullable is added as is, and here it always holds true.
            if (hasComposite != null && hasComposite.Value)
            {
                parameters.Add("hasComposite", hasComposite);
            }

            if (!string.IsNullOrEmpty(balanceCode))
            {
                parameters.Add("balanceCode", balanceCode);
            }

            // hasBalanceCode follows the same rule as hasComposite: only true is sent.
            if (hasBalanceCode != null && hasBalanceCode.Value)
            {
                parameters.Add("hasBalanceCode", hasBalanceCode);
            }


            // Page and pageSize reach the helper twice, inside the parameter set and as direct
            // arguments. For page 2 with pageSize 20, both places carry 2 and 20.
            return Database.ExecutePagedList<Item>("ItemPagedList", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Returns ItemBarcode rows rather than Item. The barcode is added unconditionally, so null
        /// or empty is passed through as given.
        /// </summary>
        public List<ItemBarcode> ListByBarcode(string barcode)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("barcode", barcode);

            return Database.Query<ItemBarcode>("ItemListByBarcode", parameters, logger);
        }

        public List<Item> ListByBarcodeList(List<string> barcodeList)
        {
            // The codes are turned into a table and wrapped as a table-valued parameter of the
            // named SQL type, so the whole list goes in a single call.
            var dataTable = CreateItemBarcodeListParameter(barcodeList);

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ItemBarCodeList", Database.GetTableValueParameter(dataTable, "dbo.ItemBarCodeListTableType"));

            return Database.Query<Item>("ItemGetByBarCodeList", parameters, logger);
        }

        public List<Item> ListByInternalCodeList(List<string> internalCodeList)
        {
            // Same pattern as ListByBarcodeList, with internal codes and their own table type and
            // command.
            var dataTable = CreateItemInternalCodeListParameter(internalCodeList);

            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ItemInternalCodeList", Database.GetTableValueParameter(dataTable, "dbo.ItemInternalCodeListTableType"));

            return Database.Query<Item>("ItemGetByInternalCodeList", parameters, logger);
        }

        /// <summary>
        /// Unlike GetPagedList, where an empty balanceCode is omitted, the balance code here is
        /// always sent, even when null or empty.
        /// </summary>
        public List<Item> ListByBalanceCode(string balanceCode)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("BalanceCOde", balanceCode);

            return Database.Query<Item>("ItemListByBalanceCode", parameters, logger);
        }
    }
}
