/*
 * Reads and writes catalog categories for one client install by calling named stored procedures
 * through the Database helper. Every call passes the install's ClientId as installID, so each call
 * is scoped to that client. The full category list is cached in Redis under a per-client key for
 * 60 minutes, and every write method deletes that key before touching the database, so the next
 * List call reloads. The Complete methods also carry subcategories: inserts and updates send them
 * as a table-valued parameter, clear the subcategory list cache too, and then reload the saved
 * category through CompleteGet. Order changes are sent the same way, as a two-column table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using Category = RalsaZo.Models.Sync.Category;
using Subcategory = RalsaZo.Models.Sync.SubCategory;

namespace RalsaZo.DataAccess.Catalog
{
    public class CategoryDataAccess
    {
        private readonly InstallAttributes installAttributes;

        private readonly ILogger logger;

        public CategoryDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Category Get(int categoryID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("categoryID", categoryID);

            var category = Database.QuerySingleOrDefault<Category>("CategoryGet", parameters, logger);
            
            return category;
        }

        public List<Category> List()
        {
            // The key is per client; for example, ClientId 7 gives "dbcache-categorylist-7".
            // Insert, Update, Delete, SaveListOrder and the Complete methods build the same string
            // to clear it, so any change to the format must be made in all of them.
            string cacheKey = string.Format("dbcache-categorylist-{0}", installAttributes.ClientId.ToString());
            var categoryList = RedisHelper.GetCache<List<Category>>(logger, cacheKey);
            // A cache hit returns without querying the database; only a null from the cache falls
            // through to the stored procedure.
            if (categoryList != null) return categoryList;

            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            categoryList = Database.Query<Category>("CategoryList", parameters, logger);
            // The loaded list is kept for 60 minutes unless one of this class's write methods
            // deletes the key first.
            RedisHelper.SetCache(logger, cacheKey, categoryList, TimeSpan.FromMinutes(60));

            return categoryList;
        }

        public void Insert(Category category)
        {
            string cacheKey = string.Format("dbcache-categorylist-{0}", installAttributes.ClientId.ToString());
            // Clearing the list cache before the insert makes the next List call query the
            // database, instead of returning a list without the new category.
            RedisHelper.DeleteCache(logger, cacheKey);

            var parameters = new DynamicParameters();
            
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("name", category.Name);
            parameters.Add("order", category.Order);

            // The scalar returned by CategoryInsert is written back into the passed object as its
            // CategoryID, so the caller sees the new ID on the same instance.
            category.CategoryID = Database.ExecuteScalar("CategoryInsert", parameters, logger);
        }

        public void Update(Category category)
        {
            string cacheKey = string.Format("dbcache-categorylist-{0}", installAttributes.ClientId.ToString());
            RedisHelper.DeleteCache(logger, cacheKey);

            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("categoryID", category.CategoryID);
            parameters.Add("name", category.Name);
            // Visible is sent here but Order is not; ordering changes go through SaveListOrder.
            parameters.Add("visible", category.Visible);

            Database.Execute("CategoryUpdate", parameters, logger);
        }

        public List<Item> CategoryProducts(int categoryID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("categoryID", categoryID);
            // Product rows are queried on every call and are not cached, unlike List.
            return Database.Query<Item>("CategoryProducts", parameters, logger);
        }

        public void Delete(int categoryID)
        {
            string cacheKey = string.Format("dbcache-categorylist-{0}", installAttributes.ClientId.ToString());
            // The key is deleted before the procedure runs, so the cache is cleared even when
            // categoryID matches no row.
            RedisHelper.DeleteCache(logger, cacheKey);

            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("categoryID", categoryID);

            Database.Execute("CategoryDelete", parameters, logger);
        }

        /// <summary>
        /// The cached category list is cleared here, so the next list read picks up the new
        /// order.
        /// </summary>
        public List<Category> SaveListOrder(List<Category> categoryList)
        {
            string cacheKey = string.Format("dbcache-categorylist-{0}", installAttributes.ClientId.ToString());
            RedisHelper.DeleteCache(logger, cacheKey);

            // The table is always built, but it is attached only when the list has entries; with
            // zero categories, CategoryUpdateOrder runs with installID alone. categoryList must
            // not be null here, because Count is read below.
            var categoryOrderTypes = CreateCategoryOrderListParameter(categoryList);
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            if (categoryList.Count > 0)
            {
                parameters.Add("categoryOrderList",Database.GetTableValueParameter(categoryOrderTypes,
                    "dbo.CategoryOrderTableType"));
            }

            Database.Execute("CategoryUpdateOrder", parameters, logger);
            // The same list instance is returned unchanged; no IDs or orders are reloaded from the
            // database.
            return categoryList;
        }
        
        /// <summary>
        /// Builds one (categoryID, orderID) row per category, in list order. For example,
        /// categories {ID 3, Order 1} and {ID 5, Order 2} give the rows (3,1) and (5,2). Null or
        /// empty input gives a table with both columns and no rows.
        /// </summary>
        private DataTable CreateCategoryOrderListParameter(List< Category > categoryList)
        {
            DataTable categoryOrder = new DataTable();
            categoryOrder.Columns.Add("categoryID", typeof(Int32));
            categoryOrder.Columns.Add("orderID", typeof(Int32));
            if (categoryList != null && categoryList.Count > 0)
            {
                foreach (var category in categoryList)
                {
                    categoryOrder.Rows.Add(category.CategoryID, category.Order);
                }
            }

            return categoryOrder;
        }

        //Get Category with subcategory details
        public Category CompleteGet(int categoryID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("categoryID", categoryID);

            // CategoryCompleteGet yields two result sets: the first holds the category and the
            // second holds its subcategories.
            var result = Database.QueryMultiple<Category, Subcategory>("CategoryCompleteGet", parameters, logger);
            var category = result.Result1.FirstOrDefault();
            // When no category matches, null is returned and the subcategory set is ignored.
            if (category != null)
                category.SubcategoryList = result.Result2.ToList();

            return category;
        }

        public PagedList<Category> GetPagedList(int page = 1, int pageSize = 20, string SearchTerm = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            // The search term is added only when it is non-empty, so a null or "" term leaves the
            // parameter out entirely.
            if (!String.IsNullOrEmpty(SearchTerm))
            {
                parameters.Add("SearchTerm", SearchTerm);
            }

            // page and pageSize go both into the procedure parameters and directly to
            // ExecutePagedList.
            return Database.ExecutePagedList<Category>("CategoryPagedList", page, pageSize, parameters, logger);
        }

        //Insert Category with subcategory details
        public Category CompleteInsert(Category category)
        {
            var cacheKey = $"dbcache-categorylist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);
            // The subcategory list cache is cleared as well, because this call also writes
            // subcategories.
            cacheKey = $"dbcache-subcategorylist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            // category.SubcategoryList must not be null, because CreateSubcategoryListParameter
            // iterates it directly.
            var subcategoryListParam = CreateSubcategoryListParameter(category.SubcategoryList);
            var parameters = new DynamicParameters();
            parameters.Add("installID",installAttributes.ClientId);
            parameters.Add("Name", category.Name);
            parameters.Add("SubcategoryList", Database.GetTableValueParameter(subcategoryListParam, "dbo.SubcategoryTableType"));

            var categoryID = Database.ExecuteScalar("CategoryCompleteInsert", parameters, logger);
            // The result is re-read through CompleteGet using the ID the procedure returns, so the
            // caller gets the stored state, including subcategory IDs, rather than the object
            // passed in.
            return CompleteGet(categoryID);
        }

        //Update Category with subcategory details
        public Category CompleteUpdate(Category category)
        {
            var cacheKey = $"dbcache-categorylist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);
            cacheKey = $"dbcache-subcategorylist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            var subcategoryListParam = CreateSubcategoryListParameter(category.SubcategoryList);
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("categoryID", category.CategoryID);
            parameters.Add("Name", category.Name);
            parameters.Add("SubcategoryList", Database.GetTableValueParameter(subcategoryListParam, "dbo.SubcategoryTableType"));

            // The ID used for the reload comes from CategoryCompleteUpdate's result, not from
            // category.CategoryID.
            int categoryID = Database.ExecuteScalar("CategoryCompleteUpdate", parameters, logger);
            return CompleteGet(categoryID);
        }

        /// <summary>
        /// Produces one row per subcategory with the columns SubcategoryID, CategoryID and Name. An
        /// empty list gives an empty table, which the Complete methods still attach.
        /// </summary>
        private DataTable CreateSubcategoryListParameter(List<Subcategory> SubcategoryList) {
            DataTable subcategories = new DataTable();
            subcategories.Columns.Add("SubcategoryID", typeof(Int32));
            subcategories.Columns.Add("CategoryID", typeof(Int32));
            subcategories.Columns.Add("Name", typeof(string));

            foreach (Subcategory row in SubcategoryList){
                subcategories.Rows.Add(row.SubcategoryID, row.CategoryID, row.Name);
            }

            return subcategories;
        }
    }
}
