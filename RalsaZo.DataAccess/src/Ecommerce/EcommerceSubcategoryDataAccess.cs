/*
 * Manages ecommerce subcategories for one install, keeping the full list in Redis under a key
 * built from the ClientId. List reads that key first and falls back to the list procedure when
 * nothing is found, storing the result for 60 minutes. An optional category list then narrows the
 * result to subcategories in those categories. Insert, Update and Delete each remove the key
 * before running their procedure, so the next List call reloads from the database. Get always goes
 * to the database.
 */
using Dapper;
using RalsaZo.Erp;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using EcommerceCategory = RalsaZo.Models.Catalog.EcommerceCategory;
using EcommerceSubcategory = RalsaZo.Models.Catalog.EcommerceSubcategory;

namespace RalsaZo.DataAccess.Ecommerce
{
    public class EcommerceSubcategoryDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public EcommerceSubcategoryDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Bypasses the cache; the nullable ID is passed through Database.ForeignKeyValue before it
        /// is bound.
        /// </summary>
        public EcommerceSubcategory Get(int? ecommerceSubcategoryID = null)
        {
            // Cria os parâmetros do Procedure
            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ecommerceSubcategoryID", Database.ForeignKeyValue(ecommerceSubcategoryID));

            return Database.QuerySingleOrDefault<EcommerceSubcategory>("EcommerceSubcategoryGet", parameters, logger);

        }

        public List<EcommerceSubcategory> List(List<EcommerceCategory> ecommerceCategoryList = null)
        {
            // The key must match the one built in Insert, Update and Delete; for example, ClientId
            // 42 gives dbcache-ecommercesubcategorylist-42.
            string key = $"dbcache-ecommercesubcategorylist-{installAttributes.ClientId.ToString()}";
            List<EcommerceSubcategory> ecommerceSubcategories = null;

            // Recupera as Subcategorias do Redis
            ecommerceSubcategories = RedisHelper.GetCache<List<EcommerceSubcategory>>(logger, key);

            // Verifica se encontrou
            if (ecommerceSubcategories != null)
            {
                // A null filter returns the whole list. An empty filter list returns no rows,
                // because Any is false for every subcategory.
                if (ecommerceCategoryList == null)
                    return ecommerceSubcategories;

                // Keeps each subcategory whose EcommerceCategoryID appears in the filter; the
                // filter list is scanned once per subcategory.
                return ecommerceSubcategories.Where(x => ecommerceCategoryList.Any(y => y.EcommerceCategoryID == x.EcommerceCategoryID)).ToList();
            }

            // Cria os parâmetros do Procedure
            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);

            // Executa o Procedure
            ecommerceSubcategories = Database.Query<EcommerceSubcategory>("EcommerceSubcategoryList", parameters, logger);

            // The unfiltered list is cached, so a filtered call still fills the cache for later
            // calls with any filter.
            RedisHelper.SetCache(logger, key, ecommerceSubcategories, TimeSpan.FromMinutes(60));

            // The same filtering applies to freshly loaded rows as to cached ones, so a caller
            // gets identical results whether or not the cache was hit.
            if (ecommerceCategoryList == null)
                return ecommerceSubcategories;


            return ecommerceSubcategories.Where(x => ecommerceCategoryList.Any(y => y.EcommerceCategoryID == x.EcommerceCategoryID)).ToList();

        }

        public void Insert(EcommerceSubcategory ecommerceSubcategory)
        {
            string key = $"dbcache-ecommercesubcategorylist-{installAttributes.ClientId.ToString()}";
            // Clears the cached list so that the new row appears on the next List call.
            RedisHelper.DeleteCache(logger, key);

            // Cria os parâmetros do Procedure
            DynamicParameters parameters = new DynamicParameters();

            // After the insert, the procedure's scalar result is written back into the passed
            // object's EcommerceSubcategoryID.
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ecommerceCategoryID", ecommerceSubcategory.EcommerceCategoryID);
            parameters.Add("name", ecommerceSubcategory.Name);

            // Executa o Procedure
            ecommerceSubcategory.EcommerceSubcategoryID = Database.ExecuteScalar("EcommerceSubcategoryInsert", parameters, logger);

        }

        public void Update(EcommerceSubcategory ecommerceSubcategory)
        {
            string key = $"dbcache-ecommercesubcategorylist-{installAttributes.ClientId.ToString()}";
            RedisHelper.DeleteCache(logger, key);
            // Cria os parâmetros do Procedure
            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            // Update sends the name and visibility only; the category ID is not passed, so this
            // call cannot move a subcategory to another category.
            parameters.Add("ecommerceSubcategoryID", ecommerceSubcategory.EcommerceSubcategoryID);
            parameters.Add("name", ecommerceSubcategory.Name);
            parameters.Add("visible", ecommerceSubcategory.Visible);

            // Executa o Procedure
            Database.Execute("EcommerceSubcategoryUpdate", parameters, logger);

        }

        public void Delete(int EcommerceSubcategoryID)
        {
            string key = $"dbcache-ecommercesubcategorylist-{installAttributes.ClientId.ToString()}";
            // Clears the cache first, in the same way as Insert and Update, so that the deleted
            // row drops out of later List results.
            RedisHelper.DeleteCache(logger, key);

            // Cria os parâmetros do Procedure
            DynamicParameters parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("ecommerceSubcategoryID", EcommerceSubcategoryID);

            // Executa o Procedure
            Database.Execute("EcommerceSubcategoryDelete", parameters, logger);

        }

        /// <summary>
        /// Builds a table with a single Int32 column, EcommerceCategoryID, holding one row per
        /// category in list order, with duplicates kept.
        /// </summary>
        private DataTable CreateCategoryListParameter(List<EcommerceCategory> ecommerceCategoryList)
        {
            DataTable dataTable = new DataTable();
            dataTable.Columns.Add("EcommerceCategoryID", typeof(Int32));

            // A null or empty list yields a table that has the column but no rows.
            if (ecommerceCategoryList != null && ecommerceCategoryList.Count > 0)
            {
                foreach (EcommerceCategory ecommerceCategory in ecommerceCategoryList)
                    dataTable.Rows.Add(ecommerceCategory.EcommerceCategoryID);

            }

            return dataTable;
        }

    }
}
