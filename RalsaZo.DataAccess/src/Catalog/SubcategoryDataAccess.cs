/*
 * Handles subcategory records for the current install through stored procedures, using the Sync
 * model types aliased as Category and Subcategory. List caches the complete, unfiltered
 * subcategory list in Redis for an hour and applies any category filter in memory afterwards, so
 * one cache entry serves every filter. Insert, Update and Delete drop that cache entry before
 * writing, which makes the next List call reload from the database. Get and SubcategoryProducts
 * always go straight to the database.
 */
using Dapper;
using RalsaZo.Common;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Category = RalsaZo.Models.Sync.Category;
using Subcategory = RalsaZo.Models.Sync.SubCategory;

namespace RalsaZo.DataAccess.Catalog
{
    public class SubcategoryDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;


        public SubcategoryDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #region Select
        /// <summary>
        /// Obtiene un registro basado en una clave primaria.
        /// </summary>
        /// <param name="subcategoryID">Identificador único del registro.</param>
        /// <returns>El registro que corresponde a la clave solicitada o null si no existe.</returns>
        public Subcategory Get(int? subcategoryID = null)
        {
            var sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            // subcategoryID defaults to null when Get is called without an argument, and it passes
            // through Database.ForeignKeyValue before reaching SubcategoryGet.
            sqlParameters.Add("subcategoryID", Database.ForeignKeyValue(subcategoryID));

            return Database.QuerySingleOrDefault<Subcategory>("SubcategoryGet", sqlParameters, this.logger);
        }

        /// <summary>
        /// Obtiene un listado de todos los registros.
        /// </summary>
        /// <returns>Listado con todos los registros.</returns>
        public List<Subcategory> List(List<Category> listCategory = null)
        {
            // Same key pattern as the size list but with subcategorylist. Insert, Update and
            // Delete rebuild it as cacheKey2, so all four must stay in step.
            var cacheKey = $"dbcache-subcategorylist-{installAttributes.ClientId.ToString()}";
            
            List<Subcategory> value = null;

	   value = RedisHelper.GetCache<List<Subcategory>>(logger, cacheKey);
            if (value != null)
            {
                // The filter keeps subcategories whose CategoryID matches any category passed in.
                // For example, cached CategoryIDs 1, 2, 2 and 5 with a filter of categories 2 and
                // 7 return the two rows with CategoryID 2. A non-null empty filter returns an
                // empty list, while null returns the whole cached list.
                if (listCategory == null)
                    return value;
                else
                    return value.Where(x => listCategory.Any(y => y.CategoryID == x.CategoryID)).ToList();
            }
            
            DynamicParameters sqlParameters = new DynamicParameters();
            sqlParameters.Add("installID", installAttributes.ClientId);
            value = Database.Query<Subcategory>("SubcategoryList", sqlParameters, logger);
            // The unfiltered list is cached before filtering, so a later call with a different
            // filter, or none, can be served from the same entry.
            Utils.RedisHelper.SetCache<List<Subcategory>>(logger, cacheKey, value, TimeSpan.FromMinutes(60));
            // Same filter as the cache-hit branch; both branches must change together to keep
            // cached and uncached results identical.
            if (listCategory == null)
                return value;
            else
                return value.Where(x => listCategory.Any(y => y.CategoryID == x.CategoryID)).ToList();
        }

        
        #endregion

        #region Insert
        public void Insert(Subcategory subcategory)
        {
            var cacheKey2 = $"dbcache-subcategorylist-{installAttributes.ClientId.ToString()}";
            Utils.RedisHelper.DeleteCache(logger, cacheKey2);

            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("categoryID", subcategory.CategoryID);
            sqlParameters.Add("name", subcategory.Name);

            // The scalar from SubcategoryInsert is stored in subcategory.SubcategoryID, giving the
            // caller the new key.
            subcategory.SubcategoryID = Database.ExecuteScalar("SubcategoryInsert", sqlParameters, logger);
        }

        
        #endregion

        #region Update

        public void Update(Subcategory subcategory)
        {
            var cacheKey2 = $"dbcache-subcategorylist-{installAttributes.ClientId.ToString()}";
            Utils.RedisHelper.DeleteCache(logger, cacheKey2);

            var sqlParameters = new DynamicParameters();

            // Update sends name and visible but not categoryID, so this method cannot move a
            // subcategory to another category.
            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("subcategoryID", subcategory.SubcategoryID);
            sqlParameters.Add("name", subcategory.Name);
            sqlParameters.Add("visible", subcategory.Visible);

            Database.Execute("SubcategoryUpdate", sqlParameters, logger, 180);
        }
        #endregion

        #region Delete
        public void Delete(int SubcategoryID)
        {
            var cacheKey2 = $"dbcache-subcategorylist-{installAttributes.ClientId.ToString()}";
            Utils.RedisHelper.DeleteCache(logger, cacheKey2);

            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("installID", installAttributes.ClientId);
            sqlParameters.Add("subcategoryID", SubcategoryID);

            Database.Execute("SubcategoryDelete", sqlParameters, logger, 180);
        }
        #endregion

        private DataTable CreateCategoryListParameter(List<Category> listCategory)
        {
            var parameter = new DataTable();
            parameter.Columns.Add("CategoryID", typeof(int));
            if (listCategory != null && listCategory.Count > 0)
            {
                foreach (var category in listCategory)
                {
                    parameter.Rows.Add(category.CategoryID);
                }
            }
            return parameter;
        }

        /// <summary>
        /// Returns the Item rows that SubcategoryProducts yields for one subcategory; it neither
        /// reads nor clears the list cache.
        /// </summary>
        public List<Item> SubcategoryProducts(int subcategoryID)
        {
            var sqlParameters = new DynamicParameters();

            sqlParameters.Add("installID", installAttributes.ClientId);

            sqlParameters.Add("subcategoryID", subcategoryID);

            return Database.Query<Item>("SubcategoryProducts", sqlParameters, this.logger);
        }
    }
}
