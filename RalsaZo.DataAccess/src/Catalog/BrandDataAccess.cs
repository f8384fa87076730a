/*
 * Reads and writes brand records for one install through named database commands, each built from
 * a fresh set of Dapper parameters that always starts with the install's client ID as installID.
 * Callers can fetch one brand, list them all, page them with an optional name filter, or list a
 * brand's dependency items. Changes go through insert, update, delete and image URL update. Calls
 * share no state beyond the install attributes and logger given at construction.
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
    public class BrandDataAccess
    {
        /// <summary>
        /// Supplies the ClientId that every method sends as installID, so each command is scoped to
        /// this one install.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        #region Constructors

        public BrandDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }


        #endregion Constructors

        public Brand Get(int brandID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("brandID", brandID);
            return Database.QuerySingleOrDefault<Brand>("BrandGet", parameters, logger);
        }

        public List<Brand> List()
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            return Database.Query<Brand>("BrandList", parameters, logger);
        }

        /// <summary>
        /// page and pageSize go into the command's parameters and are also passed to
        /// ExecutePagedList, so both see the same values; with the defaults, page 1 of 20 brands is
        /// requested.
        /// </summary>
        public PagedList<Brand> GetPagedList(int page = 1, int pageSize = 20, string name = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("page", page);
            parameters.Add("pageSize", pageSize);
            // A null or empty name leaves the name parameter out entirely, so no name filter is
            // sent.
            if (!string.IsNullOrEmpty(name)) parameters.Add("name", name);

            return Database.ExecutePagedList<Brand>("BrandPagedList", page, pageSize, parameters, logger);
        }

        public void Insert(Brand brand)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("name", brand.Name);

            // The scalar result is written back onto the caller's Brand, so after Insert that same
            // object carries its new ID.
            brand.BrandID = Database.ExecuteScalar("BrandInsert", parameters, logger);
        }

        public void Update(Brand brand)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("brandID", brand.BrandID);
            parameters.Add("name", brand.Name);

            Database.Execute("BrandUpdate", parameters, logger, 180);
        }

        public void Delete(int brandID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("brandID", brandID);

            Database.Execute("BrandDelete", parameters, logger, 180);
        }

        public List<RecordDependencyItem> ListDependencies(int brandID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("brandID", brandID);
            // Each brand-specific call sends both installID and brandID, so a brand ID is only
            // looked up within the current install.
            return Database.Query<RecordDependencyItem>("BrandListDependencies", parameters, logger);
        }
        public void UpdateBrandImageUrl(int brandID, string imageUrl)
        {
            var parameters = new DynamicParameters();

            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("brandID", brandID);
            parameters.Add("imageUrl", imageUrl);

            Database.Execute("BrandUpdateImageUrl", parameters, logger, 180);
        }
    }
}
