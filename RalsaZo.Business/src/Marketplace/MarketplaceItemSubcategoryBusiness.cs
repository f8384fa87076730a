/*
 * Serves marketplace item subcategory lookups by handing each call to a new
 * MarketplaceItemSubcategoryDataAccess built from the install attributes and logger kept at
 * construction. Those two references are the only shared state, so calls need no particular order.
 */
using RalsaZo.DataAccess.Marketplace;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using System.Collections.Generic;

namespace RalsaZo.Business.Marketplace
{
    public class MarketplaceItemSubcategoryBusiness
    {

        #region CLASS ATTRIBUTES
        private InstallAttributes installAttributes;
        private readonly ILogger logger;
        #endregion

        #region CONSTRUCTORS
        public MarketplaceItemSubcategoryBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #endregion

        #region FUNCTIONS

        /// <summary>
        /// Returns whatever list the data-access List produces, unfiltered.
        /// </summary>
        public List<MarketplaceItemSubcategory> List()
        {
            return new MarketplaceItemSubcategoryDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// Forwards both the ID and the full name unchanged; the data-access Get decides how they
        /// select a subcategory.
        /// </summary>
        public MarketplaceItemSubcategory Get(int marketplaceItemSubcategoryID, string subcategoryFullName)
        {
            return new MarketplaceItemSubcategoryDataAccess(installAttributes, logger).Get(marketplaceItemSubcategoryID: marketplaceItemSubcategoryID, subcategoryFullName: subcategoryFullName);
        }
        #endregion
    }
}
