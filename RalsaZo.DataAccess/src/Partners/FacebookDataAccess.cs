/*
 * Reads and writes Facebook catalogue data through stored procedures: categories with nested
 * subcategories, items eligible for the catalogue and their Facebook settings, and batch update
 * payloads. Batch handle strings are stored in bulk, and each handle can later be updated with
 * per-item errors. Both of these writes go through table-valued parameters built from DataTables.
 * Every public method sends the injected ClientId as InstallID.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Partners.Facebook;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Data;

namespace RalsaZo.DataAccess.Partners
{
    public class FacebookDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly Erp.Interfaces.Logging.ILogger logger;

        public FacebookDataAccess(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// One procedure returns two result sets, categories then subcategories. Each category
        /// receives the subcategories with a matching FacebookCategoryID; a category with none gets
        /// an empty list, and a subcategory whose category is absent from the first set is dropped.
        /// </summary>
        public List<FacebookCategory> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            var result = Database.QueryMultiple<FacebookCategory, FacebookSubcategory>("FacebookCategoryList", parameters,logger, 180);
            var categoryList = result.Result1;
            var subcategoryList = result.Result2;
            categoryList.ForEach(c => { c.Subcategories = subcategoryList.FindAll(s => s.FacebookCategoryID == c.FacebookCategoryID); });
            return categoryList;
        }

        /// <summary>
        /// Sends the install's Domain as well as ClientId, the same pair GetBatchRequest sends.
        /// </summary>
        public List<Item> AvailableItemList()
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("InstallDomain", installAttributes.Domain);
            return Database.Query<Item>("FacebookAvailableItemList", parameters,logger);
        }

        public void UpdateItemData(Item item)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("ItemID", item.ItemID);
            parameters.Add("FacebookIsFacebookActive", item.FacebookIsFacebookActive);
            parameters.Add("FacebookIsInstagramActive", item.FacebookIsInstagramActive);
            // Category and subcategory are added only when set, so a null leaves the parameter out
            // of the call instead of sending a database null.
            if (item.FacebookCategoryID != null) { parameters.Add("FacebookCategoryID", item.FacebookCategoryID.Value); }
            if (item.FacebookSubcategoryID != null) { parameters.Add("FacebookSubcategoryID", item.FacebookSubcategoryID.Value); }
            parameters.Add("FacebookConditionID", item.FacebookConditionID);

            Database.Execute("FacebookItemUpdate", parameters,logger, 180);
        }

        /// <summary>
        /// With itemID the payload is narrowed to that item; without it, every row the procedure
        /// returns is included. Each row becomes an UPDATE request keyed by retailer_id as a
        /// string. Its data is a new Data that copies only the listed fields, so any other Data
        /// property read from the database is not carried over.
        /// </summary>
        public FacebookBatchRequest GetBatchRequest(int? itemID = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("InstallDomain", installAttributes.Domain);

            if (itemID != null)
            {
                parameters.Add("ItemID", itemID.Value);
            }

            var items = Database.Query<Data>("FacebookBatchItemList", parameters,logger);
            
            var request = new FacebookBatchRequest();
            items.ForEach(it =>
            {
                request.requests.Add(new Request
                {
                    method = "UPDATE",
                    retailer_id = it.retailer_id.ToString(),
                    data = new Data
                    {
                        availability = it.availability,
                        category = it.category,
                        condition = it.condition,
                        currency = it.currency,
                        description = it.description,
                        image_url = it.image_url,
                        name = it.name,
                        price = it.price,
                        url = it.url,
                        gtin = it.gtin
                    }
                });

            });
            return request;
        }

        public void FacebookBatchHandleInsert(List<string> facebookBatchHandles)
        {
            // The single column of the DataTable must line up with
            // dbo.FacebookBatchHandleTableType for the table-valued parameter to bind.
            DataTable facebookBatchHandlesParameter = CreateFacebookBatchHandlesParameter(facebookBatchHandles);

            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("FacebookBatchHandles", Database.GetTableValueParameter(facebookBatchHandlesParameter, "dbo.FacebookBatchHandleTableType"));
            Database.Execute("FacebookBatchHandleInsert", parameters,logger, 180);
        }
        /// <summary>
        /// Records the errors for one batch handle; an empty error list is sent as a zero-row
        /// table.
        /// </summary>
        public void FacebookBatchHandleUpdate(string facebookBatchHandle, List<FacebookHandleError> facebookBatchHandleErrors)
        {
            DataTable facebookBatchHandleErrorsParameter = CreateFacebookBatchHandleErrorsParameter(facebookBatchHandleErrors);

            var parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("FacebookBatchHandle", facebookBatchHandle);
            parameters.Add("FacebookBatchHandleErrors", Database.GetTableValueParameter(facebookBatchHandleErrorsParameter, "dbo.FacebookBatchHandleErrorsTableType"));
            Database.Execute("FacebookBatchHandleUpdate", parameters,logger, 180);
        }

        /// <summary>
        /// Builds one row per handle in list order; duplicates are kept as separate rows.
        /// </summary>
        private DataTable CreateFacebookBatchHandlesParameter(List<string> facebookBatchHandles)
        {

            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("FacebookBatchHandle", typeof(string));

            foreach (string id in facebookBatchHandles)
            {
                dataTable.Rows.Add(id);
            }

            return dataTable;
        }

        /// <summary>
        /// Item ID as int, then error text, is the column layout
        /// dbo.FacebookBatchHandleErrorsTableType receives; each error becomes one row.
        /// </summary>
        private DataTable CreateFacebookBatchHandleErrorsParameter(List<FacebookHandleError> facebookBatchHandleErrors)
        {

            DataTable dataTable = new DataTable();

            dataTable.Columns.Add("FacebookBatchItemID", typeof(int));
            dataTable.Columns.Add("FacebookBatchHandleError", typeof(string));

            foreach (FacebookHandleError item in facebookBatchHandleErrors)
            {
                dataTable.Rows.Add(item.FacebookBatchItemID, item.FacebookBatchHandleError);
            }

            return dataTable;
        }
    }
}
