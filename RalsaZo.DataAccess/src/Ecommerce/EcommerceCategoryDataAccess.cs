/*
 * Reads and writes the current install's e-commerce categories through stored procedures. Every
 * call sends the install's ClientId as installID. List keeps the category list in Redis under a
 * per-install key for 60 minutes. Insert, Update, Delete and SaveListOrder delete that key before
 * writing, so the next List call reloads from the database. Get and EcommerceCategoryProducts do
 * not use the cache. SaveListOrder builds a two-column DataTable with
 * CreateCategoryOrderListParameter and sends it as a table-valued parameter.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;

namespace RalsaZo.DataAccess.Ecommerce
{
    public class EcommerceCategoryDataAccess
    {
        /// <summary>
        /// Supplies the ClientId that scopes every procedure call and forms the suffix of the list
        /// cache key.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public EcommerceCategoryDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public EcommerceCategory Get(int categoryID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ecommerceCategoryID", categoryID);

            return Database.QuerySingleOrDefault<EcommerceCategory>("EcommerceCategoryGet", parameters, logger);
        }

        public List<EcommerceCategory> List()
        {
            // For ClientId 42 this gives "dbcache-ecommercecategorylist-42". Insert, Update,
            // Delete and SaveListOrder rebuild the same string, so a change to the format must be
            // made in all five places or the writers will stop clearing this cache.
            string cacheKey = $"dbcache-ecommercecategorylist-{installAttributes.ClientId.ToString()}";

            List<EcommerceCategory> categoryList = null;
            categoryList = RedisHelper.GetCache<List<EcommerceCategory>>(logger, cacheKey);
            // A non-null cache result is returned without touching the database. Otherwise the
            // list is loaded and cached below.
            if (categoryList != null)
            {
                return categoryList;
            }

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            categoryList = Database.Query<EcommerceCategory>("EcommerceCategoryList", parameters, logger);

            // The entry lives for 60 minutes unless a write method in this class removes it
            // sooner.
            RedisHelper.SetCache<List<EcommerceCategory>>(logger, cacheKey, categoryList, TimeSpan.FromMinutes(60));

            return categoryList;
        }

        public void Insert(EcommerceCategory ecommerceCategory)
        {
            string cacheKey = $"dbcache-ecommercecategorylist-{installAttributes.ClientId.ToString()}";
            // Deleting the list key makes the next List call read the new row from the database
            // instead of the cached list.
            RedisHelper.DeleteCache(logger, cacheKey);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("name", ecommerceCategory.Name);
            parameters.Add("order", ecommerceCategory.Order);

            // The ID returned by the procedure is written back onto the passed object, so after
            // the call the caller's instance carries the new ID.
            ecommerceCategory.EcommerceCategoryID = Database.ExecuteScalar("EcommerceCategoryInsert", parameters, logger);
        }

        public void Update(EcommerceCategory ecommerceCategory)
        {
            string cacheKey = $"dbcache-ecommercecategorylist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("categoryID", ecommerceCategory.EcommerceCategoryID);
            parameters.Add("name", ecommerceCategory.Name);
            // Order is not sent here; a category's position changes only through SaveListOrder.
            parameters.Add("visible", ecommerceCategory.Visible);

            Database.Execute("EcommerceCategoryUpdate", parameters, logger);
        }

        public List<Item> EcommerceCategoryProducts(int ecommerceCategoryID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("categoryID", ecommerceCategoryID);

            // Read straight from the database on every call; nothing here is cached.
            return Database.Query<Item>("EcommerceCategoryProducts", parameters, logger);
        }

        public void Delete(int categoryID)
        {
            string cacheKey = $"dbcache-ecommercecategorylist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("categoryID", categoryID);

            Database.Execute("EcommerceCategoryDelete", parameters, logger);
        }

        public List<EcommerceCategory> SaveListOrder(List<EcommerceCategory> ecommerceCategoryList)
        {
            string cacheKey = $"dbcache-ecommercecategorylist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, cacheKey);

            DataTable parameter = CreateCategoryOrderListParameter(ecommerceCategoryList);

            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            // With an empty list the table parameter is left out, and the procedure is called with
            // installID alone.
            if (ecommerceCategoryList.Count != 0)
            {
                // The table type's columns must line up with the two columns built in
                // CreateCategoryOrderListParameter, because rows are added by position.
                parameters.Add("ecommerceCategoryOrderList", Database.GetTableValueParameter(parameter, "dbo.EcommerceCategoryOrderTableType"));
            }

            Database.Execute("EcommerceCategoryUpdateOrder", parameters, logger);

            // Returns the same list instance that was passed in, unchanged.
            return ecommerceCategoryList;
        }

        private DataTable CreateCategoryOrderListParameter(List<EcommerceCategory> ecommerceCategoryList)
        {
            // Column order matters because rows are added by position. For example, category 7
            // with Order 2 becomes the row (7, 2).
            DataTable dtgCategory = new DataTable();
            dtgCategory.Columns.Add("ecommerceCategoryID", typeof(int));
            dtgCategory.Columns.Add("orderID", typeof(int));

            // A null or empty list yields a table that has both columns but no rows.
            if (ecommerceCategoryList != null && ecommerceCategoryList.Count > 0)
            {
                foreach (var item in ecommerceCategoryList)
                {
                    dtgCategory.Rows.Add(
                        item.EcommerceCategoryID,
                        item.Order
                    );
                }
            }
           
            return dtgCategory;
        }
    }
}
