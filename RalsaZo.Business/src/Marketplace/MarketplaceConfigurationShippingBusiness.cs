/*
 * Stores the shipping options of the marketplace configuration for the current install.
 * SaveMultiples makes the stored rows match a given list by inserting new entries, updating
 * changed ones and deleting those left out. Save and Delete handle a single row.
 */
using RalsaZo.DataAccess.Marketplace;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using System.Collections.Generic;
using System.Linq;

namespace RalsaZo.Business.Marketplace
{
    public class MarketplaceConfigurationShippingBusiness
    {
        #region Atributos
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;
        #endregion

        #region .:: Construtor ::.
        public MarketplaceConfigurationShippingBusiness(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }
        #endregion

        #region Métodos
        public List<MarketplaceConfigurationShipping> List()
        {
            return new MarketplaceConfigurationShippingDataAccess(installAttributes, logger).List();
        }

        /// <summary>
        /// The list must not be null. Each entry whose ID matches no stored row is inserted, so an
        /// ID of 0 is inserted unless a stored row has that ID. The same list object is returned.
        /// </summary>
        public List<MarketplaceConfigurationShipping> SaveMultiples(List<MarketplaceConfigurationShipping> list)
        {
            MarketplaceConfigurationShippingDataAccess dataAccess = new MarketplaceConfigurationShippingDataAccess(installAttributes, logger);

            List<MarketplaceConfigurationShipping> itemsDb = List();

            foreach (var item in list)
            {
                var itemDb = itemsDb.FirstOrDefault(a => a.MarketplaceConfigurationShippingID == item.MarketplaceConfigurationShippingID);
                if (itemDb == null)
                {
                    item.InstallID = installAttributes.ClientId;
                    dataAccess.Insert(item);
                }
                else
                {
                    item.InstallID = installAttributes.ClientId;
                    // InstallID is set before comparing, so a stored row with a different
                    // InstallID also counts as changed. CompareChildren false leaves nested
                    // objects out of the comparison, and an entry found equal is not written.
                    var judge = new KellermanSoftware.CompareNetObjects.CompareLogic { Config = { CompareChildren = false } };
                    var independentComparison = judge.Compare(itemDb, item);

                    if (!independentComparison.AreEqual)
                    {
                        dataAccess.Update(item);
                    }
                }
            }

            // Walks the rows read before the loop above, so rows inserted just now are never
            // deleted. Each stored row whose ID is absent from the list is removed, and an empty
            // list removes them all.
            foreach (var itemDb in itemsDb)
            {
                if (!list.Exists(a => a.MarketplaceConfigurationShippingID == itemDb.MarketplaceConfigurationShippingID))
                {
                    dataAccess.Delete(itemDb.MarketplaceConfigurationShippingID);
                }
            }

            return list;
        }

        public MarketplaceConfigurationShipping Save(MarketplaceConfigurationShipping marketplaceConfigurationShipping)
        {
            marketplaceConfigurationShipping.InstallID = installAttributes.ClientId;
            // An ID of 0 means a new row; any other ID goes to Update without checking that the
            // row exists.
            if (marketplaceConfigurationShipping.MarketplaceConfigurationShippingID == 0)
            {
                new MarketplaceConfigurationShippingDataAccess(installAttributes, logger).Insert(marketplaceConfigurationShipping);
            }
            else
            {
                new MarketplaceConfigurationShippingDataAccess(installAttributes, logger).Update(marketplaceConfigurationShipping);
            }

            return marketplaceConfigurationShipping;
        }

        public void Delete(int MarketplaceConfigurationShippingID)
        {
            new MarketplaceConfigurationShippingDataAccess(installAttributes, logger).Delete(MarketplaceConfigurationShippingID);
        }

        #endregion
    }
}
