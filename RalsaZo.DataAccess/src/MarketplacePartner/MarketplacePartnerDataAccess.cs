/*
 * Reads and writes marketplace partners and their subcategory codes in the Marketplace database.
 * Each method is a single stored-procedure call through the shared Database helper with
 * DatabaseEnum.Marketplace. Partners are only read here, while partner subcategories get get,
 * list, insert, update and delete. None of these methods sends an install ID.
 */
using System.Collections.Generic;
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using RalsaZo.Utils;

namespace RalsaZo.DataAccess.MarketplacePartner
{
    /// <summary>
    /// Marketplace partners and the partner codes of their subcategories, kept in the Marketplace
    /// database and shared by every install, like the marketplace subcategories.
    /// </summary>
    public class MarketplacePartnerDataAccess
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public MarketplacePartnerDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Looks up one partner by its ID through MarketplacePartnerGet and takes the first row
        /// returned.
        /// </summary>
        public Models.MarketplacePartner.MarketplacePartner MarketplacePartnerGet(int marketplacePartnerID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("MarketplacePartnerID", marketplacePartnerID);

            return Database.QueryFirstOrDefault<Models.MarketplacePartner.MarketplacePartner>(DatabaseEnum.Marketplace, "MarketplacePartnerGet", parameters, logger);
        }

        /// <summary>
        /// Passes an empty parameter set rather than null, so the procedure is called with no
        /// arguments.
        /// </summary>
        public List<Models.MarketplacePartner.MarketplacePartner> MarketplacePartnerList()
        {
            return Database.Query<Models.MarketplacePartner.MarketplacePartner>(DatabaseEnum.Marketplace, "MarketplacePartnerList", new DynamicParameters(), logger);
        }

        /// <summary>
        /// Makes the same no-argument call as MarketplacePartnerList, but through
        /// MarketplacePartnerDevApiList, and maps the rows to MarketplacePartnerDevApi.
        /// </summary>
        public List<MarketplacePartnerDevApi> MarketplacePartnerDevApi()
        {
            return Database.Query<MarketplacePartnerDevApi>(DatabaseEnum.Marketplace, "MarketplacePartnerDevApiList", new DynamicParameters(), logger);
        }

        /// <summary>
        /// Looks up a subcategory row by its own ID, not by the partner's ID.
        /// </summary>
        public Models.MarketplacePartner.MarketplacePartnerSubcategory MarketplacePartnerSubcategoryGet(int marketplacePartnerSubcategoryID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("MarketplacePartnerSubcategoryID", marketplacePartnerSubcategoryID);

            return Database.QueryFirstOrDefault<Models.MarketplacePartner.MarketplacePartnerSubcategory>(DatabaseEnum.Marketplace, "MarketplacePartnerSubcategoryGet", parameters, logger);
        }

        /// <summary>
        /// A null partner ID is not sent, so every partner's subcategories are listed.
        /// </summary>
        public List<Models.MarketplacePartner.MarketplacePartnerSubcategory> MarketplacePartnerSubcategoryList(int? marketplacePartnerID = null)
        {
            var parameters = new DynamicParameters();
            // Only null is skipped, so an ID of 0 is still sent as a filter.
            if (marketplacePartnerID != null)
            {
                parameters.Add("MarketplacePartnerID", marketplacePartnerID);
            }

            return Database.Query<Models.MarketplacePartner.MarketplacePartnerSubcategory>(DatabaseEnum.Marketplace, "MarketplacePartnerSubcategoryList", parameters, logger);
        }

        /// <summary>
        /// The new ID is written back into the given object, which is returned.
        /// </summary>
        public Models.MarketplacePartner.MarketplacePartnerSubcategory MarketplacePartnerSubcategoryInsert(Models.MarketplacePartner.MarketplacePartnerSubcategory marketplacePartnerSubcategory)
        {
            // MarketplacePartnerSubcategoryID is not sent, because the procedure's scalar result
            // becomes that ID. Example: inserting partner 3, subcategory 7 and code "A1" sends
            // those three values, and a returned 42 is stored on the same object, which is then
            // returned.
            var parameters = new DynamicParameters();
            parameters.Add("MarketplacePartnerID", marketplacePartnerSubcategory.MarketplacePartnerID);
            parameters.Add("SubcategoryID", marketplacePartnerSubcategory.SubcategoryID);
            parameters.Add("PartnerCode", marketplacePartnerSubcategory.PartnerCode);

            marketplacePartnerSubcategory.MarketplacePartnerSubcategoryID = Database.ExecuteScalar(DatabaseEnum.Marketplace, "MarketplacePartnerSubcategoryInsert", parameters, logger);

            return marketplacePartnerSubcategory;
        }

        /// <summary>
        /// Sends all four fields, keyed by MarketplacePartnerSubcategoryID. It returns the object
        /// it received unchanged, since nothing is read back from the database.
        /// </summary>
        public Models.MarketplacePartner.MarketplacePartnerSubcategory MarketplacePartnerSubcategoryUpdate(Models.MarketplacePartner.MarketplacePartnerSubcategory marketplacePartnerSubcategory)
        {
            var parameters = new DynamicParameters();
            parameters.Add("MarketplacePartnerSubcategoryID", marketplacePartnerSubcategory.MarketplacePartnerSubcategoryID);
            parameters.Add("MarketplacePartnerID", marketplacePartnerSubcategory.MarketplacePartnerID);
            parameters.Add("SubcategoryID", marketplacePartnerSubcategory.SubcategoryID);
            parameters.Add("PartnerCode", marketplacePartnerSubcategory.PartnerCode);

            Database.Execute(DatabaseEnum.Marketplace, "MarketplacePartnerSubcategoryUpdate", parameters, logger);

            return marketplacePartnerSubcategory;
        }

        /// <summary>
        /// Deletes by the subcategory row's ID alone; no partner ID is sent.
        /// </summary>
        public void MarketplacePartnerSubcategoryDelete(int marketplacePartnerSubcategoryID)
        {
            var parameters = new DynamicParameters();
            parameters.Add("MarketplacePartnerSubcategoryID", marketplacePartnerSubcategoryID);

            Database.Execute(DatabaseEnum.Marketplace, "MarketplacePartnerSubcategoryDelete", parameters, logger);
        }
    }
}
