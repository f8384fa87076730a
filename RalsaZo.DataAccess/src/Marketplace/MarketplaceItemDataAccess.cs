/*
 * Reads and writes marketplace items through named database procedures, and every method sends
 * installAttributes.ClientId as installID so each call is scoped to the current install. Each
 * method builds a Dapper DynamicParameters set, either from its arguments or from a
 * MarketplaceItem, and hands it with the logger to the Database helper. GetPagedList adds only the
 * filters the caller supplied. Insert and Update send the full item and copy the returned scalar
 * back into ItemID. GetItem combines an item with its images from two result sets, and
 * UpdateItemMarketPlacePublished changes only the published flag.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Marketplace;
using RalsaZo.Utils;
using System.Linq;

using RalsaZo.Models.Catalog;

namespace RalsaZo.DataAccess.Marketplace
{
    public class MarketplaceItemDataAccess
    {
        /// <summary>
        /// Supplies ClientId, sent as installID on every call; it is fixed for the lifetime of this
        /// object.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        private readonly ILogger logger;

        public MarketplaceItemDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns one page of items that match the optional filters. page and pageSize go into the
        /// parameter set and are also passed directly to ExecutePagedList. A filter that is null,
        /// or an empty string for searchTerm and barcode, is not added at all, so the procedure
        /// receives no value for it rather than a null. For example, active: false adds
        /// active=false, while active: null adds nothing.
        /// </summary>
        public PagedList<MarketplaceItem> GetPagedList(int page, int pageSize, string searchTerm = null,  bool? active = null, bool? marketplaceActive = null, int ? marketplaceSubcategoryID = null, string barcode = null, bool? marketplacePublished = null, bool? marketplaceApproved = null)
        {
            var dapperParameters = new DynamicParameters();
            dapperParameters.Add("installID", installAttributes.ClientId);
            dapperParameters.Add("page", page);
            dapperParameters.Add("pageSize", pageSize);
            

            if (!string.IsNullOrEmpty(searchTerm))
            {
                dapperParameters.Add("searchTerm", searchTerm);
            }

            if (active != null)
            {
                dapperParameters.Add("active", active);
            }

            if (marketplaceActive != null)
            {
                dapperParameters.Add("marketplaceActive", marketplaceActive);
            }

            if (marketplaceSubcategoryID != null)
            {
                dapperParameters.Add("marketplaceSubcategoryID", marketplaceSubcategoryID);
            }

            // An empty barcode is treated like a missing one, so "" cannot be used to search for
            // items without a barcode.
            if (!string.IsNullOrEmpty(barcode))
            {
                dapperParameters.Add("barcode", barcode);
            }

            if (marketplacePublished != null)
            {
                dapperParameters.Add("marketplacePublished", marketplacePublished);
            }

            if (marketplaceApproved != null)
            {
                dapperParameters.Add("marketplaceApproved", marketplaceApproved);
            }

            return Database.ExecutePagedList<MarketplaceItem>("MarketplaceItemPagedList", page, pageSize, dapperParameters, logger);

        }

        /// <summary>
        /// Sends every editable field of the item but no itemID and no published flag. The scalar
        /// the procedure returns is then written into marketplaceItem.ItemID, so the caller's
        /// object carries the returned ID after the call.
        /// </summary>
        public void Insert(MarketplaceItem marketplaceItem)
        {
            var dapperParameters = new DynamicParameters();
            dapperParameters.Add("installID", installAttributes.ClientId);
            dapperParameters.Add("name", marketplaceItem.Name);
            dapperParameters.Add("model", marketplaceItem.Model);
            dapperParameters.Add("barcode", marketplaceItem.Barcode);
            dapperParameters.Add("brandID", marketplaceItem.BrandID);
            dapperParameters.Add("itemUnitID", marketplaceItem.ItemUnitID);
            dapperParameters.Add("value", marketplaceItem.Value);
            dapperParameters.Add("active", marketplaceItem.Active);
            dapperParameters.Add("stockMovementEnabled", marketplaceItem.StockMovementEnabled);
            dapperParameters.Add("grossWeight", marketplaceItem.GrossWeight);
            dapperParameters.Add("netWeight", marketplaceItem.NetWeight);
            dapperParameters.Add("height", marketplaceItem.Height);
            dapperParameters.Add("width", marketplaceItem.Width);
            dapperParameters.Add("length", marketplaceItem.Length);
            dapperParameters.Add("siteName", marketplaceItem.SiteName);
            dapperParameters.Add("siteDescription", marketplaceItem.SiteDescription);
            dapperParameters.Add("siteWarranty", marketplaceItem.SiteWarranty);
            dapperParameters.Add("siteSpecification", marketplaceItem.SiteSpecification);
            dapperParameters.Add("marketplaceActive", marketplaceItem.MarketplaceActive);
            dapperParameters.Add("marketplacePrice", marketplaceItem.MarketplacePrice);
            dapperParameters.Add("marketplaceSubcategoryID", marketplaceItem.MarketplaceSubcategoryID);

            var insertReturn = Database.ExecuteScalar("MarketplaceItemInsert", dapperParameters, logger);

            marketplaceItem.ItemID = insertReturn;
        }

        /// <summary>
        /// Sends the same fields as Insert, plus itemID to select the row and MarketplacePublished.
        /// That parameter name starts with a capital letter, the same spelling
        /// UpdateItemMarketPlacePublished uses.
        /// </summary>
        public void Update(MarketplaceItem marketplaceItem)
        {
            var dapperParameters = new DynamicParameters();
            dapperParameters.Add("installID", installAttributes.ClientId);
            dapperParameters.Add("itemID", marketplaceItem.ItemID);
            dapperParameters.Add("name", marketplaceItem.Name);
            dapperParameters.Add("model", marketplaceItem.Model);
            dapperParameters.Add("barcode", marketplaceItem.Barcode);
            dapperParameters.Add("brandID", marketplaceItem.BrandID);
            dapperParameters.Add("itemUnitID", marketplaceItem.ItemUnitID);
            dapperParameters.Add("value", marketplaceItem.Value);
            dapperParameters.Add("active", marketplaceItem.Active);
            dapperParameters.Add("stockMovementEnabled", marketplaceItem.StockMovementEnabled);
            dapperParameters.Add("grossWeight", marketplaceItem.GrossWeight);
            dapperParameters.Add("netWeight", marketplaceItem.NetWeight);
            dapperParameters.Add("height", marketplaceItem.Height);
            dapperParameters.Add("width", marketplaceItem.Width);
            dapperParameters.Add("length", marketplaceItem.Length);
            dapperParameters.Add("siteName", marketplaceItem.SiteName);
            dapperParameters.Add("siteDescription", marketplaceItem.SiteDescription);
            dapperParameters.Add("siteWarranty", marketplaceItem.SiteWarranty);
            dapperParameters.Add("siteSpecification", marketplaceItem.SiteSpecification);
            dapperParameters.Add("marketplaceActive", marketplaceItem.MarketplaceActive);
            dapperParameters.Add("marketplacePrice", marketplaceItem.MarketplacePrice);
            dapperParameters.Add("marketplaceSubcategoryID", marketplaceItem.MarketplaceSubcategoryID);
            dapperParameters.Add("MarketplacePublished", marketplaceItem.MarketplacePublished);

            var insertReturn = Database.ExecuteScalar("MarketplaceItemUpdate", dapperParameters, logger);

            // ItemID is overwritten with whatever scalar the update procedure returns, not kept
            // from the item that was passed in.
            marketplaceItem.ItemID = insertReturn;
        }

        /// <summary>
        /// Reads two result sets from one call: the first holds the item and the second its images.
        /// Only the first row of the first set is used. If that set is empty the method returns
        /// null and the images are dropped; otherwise the image list is attached to imageLink.
        /// </summary>
        public MarketplaceItem GetItem(int itemID)
        {
            var dapperParameters = new DynamicParameters();
            dapperParameters.Add("installID", installAttributes.ClientId);
            dapperParameters.Add("itemID", itemID);

            // The timeout of 180 is passed for this call alone; the other methods leave the
            // helper's default in place.
            var queryResult = Database.QueryMultiple<MarketplaceItem, ItemImage>("MarketplaceItemGet", dapperParameters, logger, commandTimeout: 180);

            var marketplaceItem = queryResult.Result1.FirstOrDefault();

            if (marketplaceItem != null)
                marketplaceItem.imageLink = queryResult.Result2;

            return marketplaceItem;
        }

        /// <summary>
        /// Sets only the published flag of one item. The scalar the procedure returns is stored in
        /// queryResult but never read, so callers get nothing back.
        /// </summary>
        public void UpdateItemMarketPlacePublished(int itemID, bool itemPublished)
        {
            var dapperParameters = new DynamicParameters();
            dapperParameters.Add("installID", installAttributes.ClientId);
            dapperParameters.Add("itemID", itemID);
            dapperParameters.Add("MarketplacePublished", itemPublished);

            var queryResult = Database.ExecuteScalar("MarketplaceItemUpdatePublished", dapperParameters, logger);
        }
    }
}
