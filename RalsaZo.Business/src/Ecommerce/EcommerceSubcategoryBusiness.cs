/*
 * Handles online-store subcategories by forwarding list, get, save and delete to a data-access
 * object made fresh for each call. Save picks insert or update from the ID.
 */
using RalsaZo.DataAccess.Ecommerce;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Common;
using RalsaZo.Models.Ecommerce;
using System.Collections.Generic;

namespace RalsaZo.Business.Ecommerce
{
    /// <summary>
    /// Thin pass-through to subcategory data access.
    /// </summary>
    public class EcommerceSubcategoryBusiness
    {
        #region Constructors

        public EcommerceSubcategoryBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        #endregion

        #region Methods

        public List<EcommerceSubcategory> List()
        {
            return new EcommerceSubcategoryDataAccess(installAttributes, logger).List();
        }

        public EcommerceSubcategory Get(int ecommerceSubcategoryID)
        {
            return new EcommerceSubcategoryDataAccess(installAttributes, logger).Get(ecommerceSubcategoryID);
        }

        public EcommerceSubcategory Save(EcommerceSubcategory ecommerceSubcategory)
        {
            // An ID of 0 means a new record. Any other value updates that id. After Insert, the
            // returned object is the same instance passed in.
            if (ecommerceSubcategory.EcommerceSubcategoryID == 0)
            {
                new EcommerceSubcategoryDataAccess(installAttributes, logger).Insert(ecommerceSubcategory);
            }
            else
            {
                // A nonzero ID goes to Update as it is. Nothing here checks that a record with
                // that ID exists.
                new EcommerceSubcategoryDataAccess(installAttributes, logger).Update(ecommerceSubcategory);
            }

            return ecommerceSubcategory;
        }

        public void Delete(int ecommerceSubcategoryID)
        {
            // This class runs no dependency check before deleting and offers no
            // GetRecordDependency like the bar-tab reasons do.
            new EcommerceSubcategoryDataAccess(installAttributes, logger).Delete(ecommerceSubcategoryID);
        }

        #region Fields

        /// <summary>
        /// Both fields are fixed at construction and passed unchanged to every
        /// EcommerceSubcategoryDataAccess created above.
        /// </summary>
        readonly InstallAttributes installAttributes;
        readonly ILogger logger;

        #endregion

        #endregion
    }
}
