/*
 * Runs paged content searches over six business areas for the current install and hands back typed
 * record pages. Each method builds a DynamicParameters set from the install ID, the search term,
 * ordering and paging values, plus the permission flags for its area, then passes it to a Database
 * paged-list helper together with page and pageSize. Search is the combined entry point: it sends
 * every flag to a single ContentSearch command and fills just one property of a ContentSearch
 * model, chosen by its contentSearch argument. The six Search<Area> methods each call their own
 * command, send only that area's flags, and return the page directly.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.ContentSearch;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess
{
    public class ContentSearchDataAccess
    {
        /// <summary>
        /// Its ClientId is added as installID to every query in this class, so results are confined
        /// to the install these attributes describe; it is set once by the constructor and never
        /// replaced.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public ContentSearchDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// One signature covers all areas: the caller supplies every permission flag, and
        /// contentSearch (1 catalog, 2 sale, 3 purchase, 4 contact, 5 financial, 6 invoice, as the
        /// switch maps them) selects which result property gets loaded.
        /// </summary>
        public ContentSearch Search(
            string searchTerm
            , int orderByColumn
            , int orderByDirection
            , int page
            , int pageSize
            , bool productPermission
            , bool servicePermission
            , bool saleOrderPermission
            , bool saleBudgetPermission
            , bool posPermission
            , bool purchaseOrderPermission
            , bool purchaseBudgetPermission
            , bool clientPermission
            , bool supplierPermission
            , bool employeePermission
            , bool receivablePermission
            , bool payablePermission
            , bool invoicePermission
            , int contentSearch)
        {
            // All flags and the ContentSearch selector are sent whatever the area, so one
            // ContentSearch command receives the full set and can tell from ContentSearch which
            // area it is serving.
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SearchTerm", searchTerm);
            parameters.Add("OrderByColumn", orderByColumn);
            parameters.Add("OrderByDirection", orderByDirection);
            parameters.Add("Page", page);
            parameters.Add("PageSize", pageSize);
            parameters.Add("ProductPermission", productPermission);
            parameters.Add("ServicePermission", servicePermission);
            parameters.Add("SaleOrderPermission", saleOrderPermission);
            parameters.Add("SaleBudgetPermission", saleBudgetPermission);
            parameters.Add("PosPermission", posPermission);
            parameters.Add("PurchaseOrderPermission", purchaseOrderPermission);
            parameters.Add("PurchaseBudgetPermission", purchaseBudgetPermission);
            parameters.Add("ClientPermission", clientPermission);
            parameters.Add("SupplierPermission", supplierPermission);
            parameters.Add("EmployeePermission", employeePermission);
            parameters.Add("ReceivablePermission", receivablePermission);
            parameters.Add("PayablePermission", payablePermission);
            parameters.Add("InvoicePermission", invoicePermission);
            parameters.Add("ContentSearch", contentSearch);


            // A fresh model is built per call, and at most one of its result properties is
            // assigned here.
            ContentSearch contentSearchModel = new ContentSearch();
            // Example: contentSearch 3 queries PurchaseRecord rows and sets only Purchase; a value
            // such as 0 or 7 matches no case, no query runs, and the model comes back with none of
            // its result properties assigned by this method.
            switch (contentSearch)
            {
                case 1:
                    // Unlike the single-area methods, these calls use QueryPagedList and pass an
                    // extra argument of 180; page and pageSize reach the helper both inside
                    // parameters and as separate arguments.
                    contentSearchModel.Catalog = Database.QueryPagedList<CatalogRecord>("ContentSearch", page, pageSize, parameters, logger, 180);
                    break;
                case 2:
                    contentSearchModel.Sale = Database.QueryPagedList<SaleRecord>("ContentSearch", page, pageSize, parameters, logger, 180);
                    break;
                case 3:
                    contentSearchModel.Purchase = Database.QueryPagedList<PurchaseRecord>("ContentSearch", page, pageSize, parameters, logger, 180);
                    break;
                case 4:
                    contentSearchModel.Contact = Database.QueryPagedList<ContactRecord>("ContentSearch", page, pageSize, parameters, logger, 180);
                    break;
                case 5:
                    contentSearchModel.Financial = Database.QueryPagedList<FinancialRecord>("ContentSearch", page, pageSize, parameters, logger, 180);
                    break;
                case 6:
                    contentSearchModel.Invoice = Database.QueryPagedList<InvoiceRecord>("ContentSearch", page, pageSize, parameters, logger, 180);
                    break;
            }

            return contentSearchModel;
        }

        /// <summary>
        /// Catalog search on its own command, ContentSearchCatalog, with only the product and
        /// service flags; it does not go through the contentSearch switch.
        /// </summary>
        public PagedList<CatalogRecord> SearchCatalog(
            string searchTerm
            , int orderByColumn
            , int orderByDirection
            , int page
            , int pageSize
            , bool productPermission
            , bool servicePermission)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SearchTerm", searchTerm);
            parameters.Add("OrderByColumn", orderByColumn);
            parameters.Add("OrderByDirection", orderByDirection);
            parameters.Add("Page", page);
            parameters.Add("PageSize", pageSize);
            parameters.Add("ProductPermission", productPermission);
            parameters.Add("ServicePermission", servicePermission);


            // Page and pageSize are sent twice, once as command parameters and once as helper
            // arguments, so both must carry the same values.
            return Database.ExecutePagedList<CatalogRecord>("ContentSearchCatalog", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Sale search on ContentSearchSale, taking the sale order, sale budget and point-of-sale
        /// flags and returning SaleRecord pages.
        /// </summary>
        public PagedList<SaleRecord> SearchSale(
            string searchTerm
            , int orderByColumn
            , int orderByDirection
            , int page
            , int pageSize
            , bool saleOrderPermission
            , bool saleBudgetPermission
            , bool posPermission)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SearchTerm", searchTerm);
            parameters.Add("OrderByColumn", orderByColumn);
            parameters.Add("OrderByDirection", orderByDirection);
            parameters.Add("Page", page);
            parameters.Add("PageSize", pageSize);
            parameters.Add("SaleOrderPermission", saleOrderPermission);
            parameters.Add("SaleBudgetPermission", saleBudgetPermission);
            parameters.Add("PosPermission", posPermission);

            return Database.ExecutePagedList<SaleRecord>("ContentSearchSale", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Purchase search on ContentSearchPurchase, limited by the purchase order and purchase
        /// budget flags.
        /// </summary>
        public PagedList<PurchaseRecord> SearchPurchase(
            string searchTerm
            , int orderByColumn
            , int orderByDirection
            , int page
            , int pageSize
            , bool purchaseOrderPermission
            , bool purchaseBudgetPermission)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SearchTerm", searchTerm);
            parameters.Add("OrderByColumn", orderByColumn);
            parameters.Add("OrderByDirection", orderByDirection);
            parameters.Add("Page", page);
            parameters.Add("PageSize", pageSize);
            parameters.Add("PurchaseOrderPermission", purchaseOrderPermission);
            parameters.Add("PurchaseBudgetPermission", purchaseBudgetPermission);

            return Database.ExecutePagedList<PurchaseRecord>("ContentSearchPurchase", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Contact search on ContentSearchContact, where the client, supplier and employee flags
        /// are passed through for the command to apply.
        /// </summary>
        public PagedList<ContactRecord> SearchContact(
            string searchTerm
            , int orderByColumn
            , int orderByDirection
            , int page
            , int pageSize
            , bool clientPermission
            , bool supplierPermission
            , bool employeePermission)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SearchTerm", searchTerm);
            parameters.Add("OrderByColumn", orderByColumn);
            parameters.Add("OrderByDirection", orderByDirection);
            parameters.Add("Page", page);
            parameters.Add("PageSize", pageSize);
            parameters.Add("ClientPermission", clientPermission);
            parameters.Add("SupplierPermission", supplierPermission);
            parameters.Add("EmployeePermission", employeePermission);

            return Database.ExecutePagedList<ContactRecord>("ContentSearchContact", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Financial search on ContentSearchFinancial, using the receivable and payable flags only.
        /// </summary>
        public PagedList<FinancialRecord> SearchFinancial(
            string searchTerm
            , int orderByColumn
            , int orderByDirection
            , int page
            , int pageSize
            , bool receivablePermission
            , bool payablePermission)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SearchTerm", searchTerm);
            parameters.Add("OrderByColumn", orderByColumn);
            parameters.Add("OrderByDirection", orderByDirection);
            parameters.Add("Page", page);
            parameters.Add("PageSize", pageSize);
            parameters.Add("ReceivablePermission", receivablePermission);
            parameters.Add("PayablePermission", payablePermission);

            return Database.ExecutePagedList<FinancialRecord>("ContentSearchFinancial", page, pageSize, parameters, logger);
        }

        /// <summary>
        /// Invoice search on ContentSearchInvoice with a single invoice flag; like its siblings it
        /// has no area selector and returns the helper's page unchanged.
        /// </summary>
        public PagedList<InvoiceRecord> SearchInvoice(
            string searchTerm
            , int orderByColumn
            , int orderByDirection
            , int page
            , int pageSize
            , bool invoicePermission)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("SearchTerm", searchTerm);
            parameters.Add("OrderByColumn", orderByColumn);
            parameters.Add("OrderByDirection", orderByDirection);
            parameters.Add("Page", page);
            parameters.Add("PageSize", pageSize);
            parameters.Add("InvoicePermission", invoicePermission);

            return Database.ExecutePagedList<InvoiceRecord>("ContentSearchInvoice", page, pageSize, parameters, logger);
        }


    }
}
