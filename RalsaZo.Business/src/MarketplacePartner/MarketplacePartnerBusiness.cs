/*
 * Exposes marketplace partners and their subcategories for an install. Each method builds a new
 * MarketplacePartnerDataAccess with the stored install attributes and logger and returns its
 * result unchanged. Only the subcategory save adds logic, choosing insert or update by the
 * record's ID.
 */
using System.Collections.Generic;
using RalsaZo.DataAccess.MarketplacePartner;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using RalsaZo.Models.MarketplacePartner;

namespace RalsaZo.Business.MarketplacePartner
{
    public class MarketplacePartnerBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public MarketplacePartnerBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        public Models.MarketplacePartner.MarketplacePartner MarketplacePartnerGet(int marketplacePartnerID)
        {
            return new MarketplacePartnerDataAccess(this.installAttributes, logger).MarketplacePartnerGet(marketplacePartnerID);
        }
        public List<Models.MarketplacePartner.MarketplacePartner> MarketplacePartnerList()
        {
            return new MarketplacePartnerDataAccess(this.installAttributes, logger).MarketplacePartnerList();
        }

        public List<MarketplacePartnerDevApi> MarketplacePartnerDevApi()
        {
            return new MarketplacePartnerDataAccess(this.installAttributes, logger).MarketplacePartnerDevApi();
        }

        public Models.MarketplacePartner.MarketplacePartnerSubcategory MarketplacePartnerSubcategoryGet(int marketplacePartnerSubcategoryID)
        {
            return new MarketplacePartnerDataAccess(this.installAttributes, logger).MarketplacePartnerSubcategoryGet(marketplacePartnerSubcategoryID);
        }
        /// <summary>
        /// A null marketplacePartnerID is passed through as is; the data access decides what an
        /// unfiltered call returns.
        /// </summary>
        public List<Models.MarketplacePartner.MarketplacePartnerSubcategory> MarketplacePartnerSubcategoryList(int? marketplacePartnerID = null)
        {
            return new MarketplacePartnerDataAccess(this.installAttributes, logger).MarketplacePartnerSubcategoryList(marketplacePartnerID);
        }

        /// <summary>
        /// An ID of 0 marks a new subcategory and goes to insert; any other ID, negatives included,
        /// goes to update. Either way callers receive the data access's returned record, not their
        /// own argument.
        /// </summary>
        public Models.MarketplacePartner.MarketplacePartnerSubcategory MarketplacePartnerSubcategorySave(Models.MarketplacePartner.MarketplacePartnerSubcategory marketplacePartnerSubcategory)
        {
            if (marketplacePartnerSubcategory.MarketplacePartnerSubcategoryID == 0)
                return new MarketplacePartnerDataAccess(this.installAttributes, logger).MarketplacePartnerSubcategoryInsert(marketplacePartnerSubcategory);
            else
                return new MarketplacePartnerDataAccess(this.installAttributes, logger).MarketplacePartnerSubcategoryUpdate(marketplacePartnerSubcategory);
        }
        /// <summary>
        /// Deletes by ID through the data access; nothing is checked or returned here.
        /// </summary>
        public void MarketplacePartnerSubcategoryDelete(int marketplacePartnerSubcategoryID)
        {
            new MarketplacePartnerDataAccess(this.installAttributes, logger).MarketplacePartnerSubcategoryDelete(marketplacePartnerSubcategoryID);
        }
    }
}
