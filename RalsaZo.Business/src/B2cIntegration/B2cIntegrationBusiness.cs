using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

using RalsaZo.Business.Financial;
using RalsaZo.Business.Person;
using RalsaZo.Business.Sale;
using RalsaZo.DataAccess;
using Tag = RalsaZo.Models.Sync.Tag;
using RalsaZo.Models.B2cIntegration;
using RalsaZo.Models.Common;
using RalsaZo.Models.Carrier;
using RalsaZo.Models.Catalog;
using RalsaZo.Models.Financial;
using RalsaZo.Models.RalsaZoQueue;
using RalsaZo.Models.Person;
using RalsaZo.Models.Queue;
using RalsaZo.Models.Sale;
using RalsaZo.Utils;

namespace RalsaZo.Business.B2cIntegration
{
    /// <summary>
    /// An instance is tied to one B2cConfiguration at a time; the constructor builds the platform
    /// object and the data access from it, and ProcessUserQueue can fill the configuration and
    /// platform object later when the constructor received a null configuration.
    /// </summary>
    public class B2cIntegrationBusiness
    {
        private readonly InstallAttributes installAttributes;
        private readonly Erp.Interfaces.Logging.ILogger logger;

        #region Private Attributes
        /// <summary>
        /// Not readonly because ProcessUserQueue assigns it when the constructor was given null.
        /// </summary>
        private B2cConfiguration _b2cConfiguration;
        /// <summary>
        /// Stays null when the constructor gets neither a configuration nor a platform object;
        /// ProcessUserQueue resolves it from the configuration it loads before using it.
        /// </summary>
        private PlatformBusiness _platformBusiness;
        /// <summary>
        /// Reassigned with the current configuration by SaleOrderStatusPrepare and by the product
        /// branch of ProcessUserQueue, so those paths read through a data access object built from
        /// that configuration.
        /// </summary>
        private B2cIntegrationDataAccess _b2cIntegrationDataAccess;
        #endregion

        #region Constructor
        /// <summary>
        /// A caller may pass an existing PlatformBusiness so the same platform object is shared;
        /// when it is null, one is chosen from the configuration's platform ID.
        /// </summary>
        public B2cIntegrationBusiness(InstallAttributes installAttributes, Erp.Interfaces.Logging.ILogger logger, B2cConfiguration b2cConfiguration, PlatformBusiness platformBusiness = null)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;

            this._b2cConfiguration = b2cConfiguration;
            // The configuration must be assigned before this call, because PlatformBusinessGet
            // reads _b2cConfiguration to pick the platform class.
            this._platformBusiness = platformBusiness ?? this.PlatformBusinessGet();
            // Built after the configuration is set, so with a null configuration the data access
            // also holds null until a method rebuilds it.
            this._b2cIntegrationDataAccess = new B2cIntegrationDataAccess(this.installAttributes, this.logger, this._b2cConfiguration);
        }

        /// <summary>
        /// Maps B2cPlatformID to its concrete PlatformBusiness subclass. A null configuration gives
        /// null instead of throwing, so an instance can be created first and its platform resolved
        /// later. An ID without a case throws NotImplementedException, which propagates out of the
        /// constructor.
        /// </summary>
        private PlatformBusiness PlatformBusinessGet()
        {
            if (this._b2cConfiguration == null)
                return null;

            switch (this._b2cConfiguration.B2cPlatformID)
            {
                case B2cPlatformEnum.XtechCommerce:
                    return new XtechBusiness(this.installAttributes, this.logger, this._b2cConfiguration, true);
                case B2cPlatformEnum.Calindra:
                    return new CalindraBusiness(this.installAttributes, this.logger, this._b2cConfiguration);
                case B2cPlatformEnum.LojaIntegrada:
                    return new LojaIntegradaBusiness(this.installAttributes, this.logger, this._b2cConfiguration);
                case B2cPlatformEnum.CalindraDALVONEX:
                    return new CalindraDALVONEXBusiness(this.installAttributes, this.logger, this._b2cConfiguration);
                case B2cPlatformEnum.OpenCart:
                    return new OpenCartBusiness(this.installAttributes, this.logger, this._b2cConfiguration);
                default:
                    throw new NotImplementedException();
            }
        }
        #endregion

        /// <summary>
        /// Pushes catalog products to the store: each insert entry gets its full catalog item
        /// loaded, is sent, and then has its link saved. Each delete entry is only removed
        /// remotely, and no B2C row is touched for it here. Null or empty lists are skipped. An
        /// exception on any item stops the loop, and items handled before it stay sent and saved.
        /// </summary>
        public void ItemSyncFromRalsaZo(List<B2cItem> insertList, List<B2cItem> deleteList)
        {
            if(insertList != null && insertList.Count > 0)
            {
                insertList.ForEach(item => {
                    // Each entry must carry an ItemID; casting a null int? to int throws
                    // InvalidOperationException.
                    item.Item = new Catalog.ItemBusiness(this.installAttributes, this.logger).Get((int)item.ItemID);
                    this._platformBusiness.ItemSendToECommerce(item);
                    // ItemSave runs after the send on the same B2cItem object, so whatever the
                    // platform call set on it is written together with the link.
                    ItemSave(item);
                });
            }

            if(deleteList != null && deleteList.Count > 0)
            {
                deleteList.ForEach(item => {
                    item.Item = new Catalog.ItemBusiness(this.installAttributes, this.logger).Get((int)item.ItemID);
                    this._platformBusiness.ItemDeleteToEcommerce(item);
                });
            }
        }

        /// <summary>
        /// Reloads the catalog item for every entry before saving, so each link is written from the
        /// current catalog data rather than from whatever Item the caller attached.
        /// </summary>
        public void ItemSave(List<B2cItem> b2cItemList)
        {
            if(b2cItemList != null && b2cItemList.Count > 0)
            {
                b2cItemList.ForEach(item => {
                    item.Item = new Catalog.ItemBusiness(this.installAttributes, this.logger).Get((int)item.ItemID);
                    this.ItemSave(item);
                });
            }
        }

        /// <summary>
        /// Merges the store's product list into the stored B2C items and saves the result. Example:
        /// stored refs "10" and "11", remote refs "11" and "12": "11" is refreshed from the remote
        /// data, "12" is appended as new, "10" is kept unchanged, and all three are written.
        /// Afterwards every item gets its B2cItemID and its matching catalog Item, and the whole
        /// merged list is returned.
        /// </summary>
        public B2cData ItemListSync()
        {
            try
            {
                var b2cItemLocalList = new List<B2cItem>();

                // For the two platform IDs tested here, the stored list is not loaded. Every
                // remote item then counts as new and is written as received.
                if (this._b2cConfiguration.B2cPlatformID != B2cPlatformEnum.Calindra
                    && this._b2cConfiguration.B2cPlatformID != B2cPlatformEnum.CalindraDALVONEX)
                {
                    b2cItemLocalList = this.B2cItemLocalList();
                }

                // Called with null here, whereas ItemImportFromECommerce passes a single refId and
                // takes the first result.
                var b2cItemECommerceList = this._platformBusiness.ItemListFromECommerceAndPrepare(null);

                foreach (var item in b2cItemLocalList)
                {
                    // Items are paired by B2cItemRefId using an exact, case-sensitive string
                    // comparison.
                    var b2cItemECommerce = b2cItemECommerceList.FirstOrDefault(x => x.B2cItemRefId.Equals(item.B2cItemRefId));

                    if (b2cItemECommerce != null)
                    {
                        // Update de dados do item, caso sejam diferentes dos dados salvos
                        if (!String.IsNullOrEmpty(b2cItemECommerce.ItemB2cName) && !b2cItemECommerce.ItemB2cName.Equals(item.ItemB2cName))
                        {
                            item.ItemB2cName = b2cItemECommerce.ItemB2cName;
                        }

                        // The remote grid flag wins, so a product that gained or lost variations
                        // on the store is flagged accordingly before the grids are merged.
                        if (b2cItemECommerce.HasGrid != item.HasGrid)
                        {
                            item.HasGrid = b2cItemECommerce.HasGrid;
                        }

                        // Grids are merged only when the remote item has a grid list. Local grids
                        // whose remote counterpart has disappeared are kept as they are.
                        if (item.HasGrid && b2cItemECommerce.B2cItemGridList != null)
                        {
                            // B2cItemLocalList sets the list to null for items without stored
                            // grids, so an item that just gained variations needs an empty list
                            // before the merge can add to it.
                            if (item.B2cItemGridList == null)
                                item.B2cItemGridList = new List<B2cItemGrid>();

                            foreach (var grid in item.B2cItemGridList)
                            {
                                // Variations are paired by B2cItemGridRefId. Only the two name
                                // fields are refreshed, and only with non-empty remote values.
                                var b2cItemGridECommerce = b2cItemECommerce.B2cItemGridList.FirstOrDefault(x => x.B2cItemGridRefId.Equals(grid.B2cItemGridRefId));

                                if (b2cItemGridECommerce != null)
                                {
                                    // Update dos dados da grade, caso sejam diferentes dos dados salvos
                                    if (!String.IsNullOrEmpty(b2cItemGridECommerce.ItemGridB2cName)
                                        && !b2cItemGridECommerce.ItemGridB2cName.Equals(grid.ItemGridB2cName))
                                    {
                                        grid.ItemGridB2cName = b2cItemGridECommerce.ItemGridB2cName;
                                    }

                                    if (!String.IsNullOrEmpty(b2cItemGridECommerce.ItemGridName)
                                        && !b2cItemGridECommerce.ItemGridName.Equals(grid.ItemGridName))
                                    {
                                        grid.ItemGridName = b2cItemGridECommerce.ItemGridName;
                                    }
                                }
                            }

                            // New variations are the remote ones whose ref ID is not yet in the
                            // local list. They are computed after the loop above so they are not
                            // refreshed twice.
                            var newItemGridList = b2cItemECommerce.B2cItemGridList
                                .Where(r => !item.B2cItemGridList.Any(i => i.B2cItemGridRefId.Equals(r.B2cItemGridRefId))).ToList();

                            if (newItemGridList != null && newItemGridList.Count > 0)
                            {
                                // Select is used only for its side effect. ToList forces it to
                                // run, so every new variation gets its parent's B2cItemID before
                                // it is added. For a new parent, that ID is still 0 or less at
                                // this point.
                                newItemGridList.Select(n =>
                                {
                                    n.B2cItemID = item.B2cItemID;
                                    return n;
                                }).ToList();
                                item.B2cItemGridList.AddRange(newItemGridList);
                            }
                        }
                    }
                }

                // Remote items with no stored counterpart; for the two platforms that skip the
                // local list, this is every remote item.
                var newB2cItemList = b2cItemECommerceList 
                    .Where(r => !b2cItemLocalList.Any(i => i.B2cItemRefId.Equals(r.B2cItemRefId))).ToList();

                if (newB2cItemList != null && newB2cItemList.Count > 0)
                    b2cItemLocalList.AddRange(newB2cItemList);

                // Saved before the lookups below so that newly inserted items exist in the
                // database and can be read back by ref ID.
                this.B2cItemInsertUpdateList(b2cItemLocalList);

                // The simple catalog list is loaded once and searched in memory for every item,
                // instead of querying per item.
                var itemList = new Catalog.ItemBusiness(this.installAttributes, this.logger).SimpleList();

                foreach (var item in b2cItemLocalList)
                {
                    // Items appended as new have no ID yet. The ID is read back from the row the
                    // insert above wrote, using its ref ID.
                    if (item.B2cItemID <= 0)
                        item.B2cItemID = this.B2cItemGet(item.B2cItemRefId).B2cItemID;

                    // An unlinked item is matched to the first catalog item with the same barcode
                    // (only when the item has a barcode) or the same name. Example: barcode "789"
                    // matches a catalog item with BarCode "789", and so does another one named
                    // exactly like the store product. With an empty barcode, only the name counts.
                    // The match fills Item but does not set ItemID.
                    if (!item.ItemID.HasValue)
                    {
                        item.Item = itemList.FirstOrDefault(x =>
                            (!string.IsNullOrEmpty(item.ItemB2cBarCode) && x.BarCode == item.ItemB2cBarCode)
                            || x.Name == item.ItemB2cName);
                    }
                    else
                    {
                        // A linked item gets its catalog item by ID; it stays null when that ID is
                        // not in the simple list.
                        item.Item = itemList.FirstOrDefault(x => x.ItemID == item.ItemID);
                    }

                    if (item.HasGrid)
                    {
                        // Variations are loaded only for items that carry an ItemID, so items
                        // matched by barcode or name above get no ItemGridList.
                        if (item.ItemID.HasValue && item.Item != null)
                            item.Item.ItemGridList = new Catalog.ItemBusiness(this.installAttributes, this.logger).ListItemGrid((int)item.ItemID);
                    }
                }

                // The response holds the full merged list: refreshed stored items, untouched
                // stored items and new remote items.
                var response = new B2cData()
                {
                    B2cItemList = b2cItemLocalList
                };

                return response;
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception carrying only the original message.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Builds stored B2C items with their grids attached in memory: all grids are loaded once
        /// and each item takes those with its B2cItemID. HasGrid is recomputed from whether any
        /// stored grids exist, replacing whatever flag was loaded. Null results from the data
        /// access become empty lists, so an empty database gives an empty list.
        /// </summary>
        public List<B2cItem> B2cItemLocalList()
        {
            List<B2cItem> itemList = this.B2cItemList();
            if (itemList == null) { itemList = new List<B2cItem>(); }

            List<B2cItemGrid> itemGridList = this.B2cItemGridList();
            if (itemGridList == null) { itemGridList = new List<B2cItemGrid>(); }

            foreach (B2cItem it in itemList)
            {
                it.B2cItemGridList = itemGridList.Where(x => x.B2cItemID == it.B2cItemID).ToList();
                it.HasGrid = (it.B2cItemGridList != null && it.B2cItemGridList.Count > 0);

                if (!it.HasGrid)
                {
                    // Items without grids get null rather than an empty list; ItemListSync checks
                    // for that null before merging new variations.
                    it.B2cItemGridList = null;
                }
            }

            return itemList;
        }

        /// <summary>
        /// Returns the stored link for a ref ID, or null when there is none. For a linked item, the
        /// catalog item is attached, and its variations too when the link has grids and the catalog
        /// item has a non-zero ID.
        /// </summary>
        internal B2cItem B2cItemGet(string b2cItemRefId)
        {
            B2cItem b2cItem = this._b2cIntegrationDataAccess.B2cItemGet(b2cItemRefId);
            if (b2cItem != null)
            {
                if (b2cItem.ItemID.HasValue)
                {
                    b2cItem.Item = new Catalog.ItemBusiness(this.installAttributes, this.logger).Get((int)b2cItem.ItemID);

                    if (b2cItem.HasGrid && b2cItem.Item.ItemID != 0)
                        b2cItem.Item.ItemGridList = new Catalog.ItemBusiness(this.installAttributes, this.logger).ListItemGrid(b2cItem.Item.ItemID);
                }
            }

            return b2cItem;
        }

        /// <summary>
        /// Sends the stored record as read, without attaching the catalog item the way B2cItemGet
        /// does.
        /// </summary>
        public void B2cItemSendReview(string b2cItemRefId)
        {
            B2cItem item = this._b2cIntegrationDataAccess.B2cItemGet(b2cItemRefId);
            this._platformBusiness.ItemSendReviewToECommerce(item);
        }

        internal void B2cItemInsertUpdateList(List<B2cItem> b2cItemList)
        {
            this._b2cIntegrationDataAccess.B2cItemInsertUpdateList(b2cItemList);
        }

        internal List<B2cItem> B2cItemList()
        {
            return this._b2cIntegrationDataAccess.B2cItemList();
        }

        internal List<B2cItemGrid> B2cItemGridList()
        {
            return this._b2cIntegrationDataAccess.B2cItemGridList();
        }

        internal List<B2cItemGift> B2cItemGiftList(string origin, DateTime orderDate)
        {
            return this._b2cIntegrationDataAccess.B2cItemGiftList(origin, orderDate);
        }

        /// <summary>
        /// Returns every link stored for a catalog item; callers in this class use only the first.
        /// </summary>
        public List<B2cItem> B2cItemGetByItemId(int ItemId)
        {
            return this._b2cIntegrationDataAccess.B2cItemGetByItemId(ItemId);
        }

        /// <summary>
        /// Saves a link change, with three cases. A null item throws. Without a grid argument, the
        /// item is saved, and an item that has grids but no product first has every variation link
        /// cleared. With a grid argument, only that grid is saved, and the item's grid list is
        /// reloaded from the database. The returned item always has its B2C stock values zeroed.
        /// </summary>
        public B2cItem B2cItemLinkUnlink(B2cItem b2cItem, B2cItemGrid b2cItemGrid)
        {
            if (b2cItem == null)
            {
                throw new InvalidOperationException("Item não pode ser nulo");
            }
            else if(b2cItemGrid == null)
            {
                // When a parent with variations has no product (ItemID null), each of its grids
                // that still points to a variation is cleared and saved first, so no variation
                // stays tied to a product the item no longer references.
                if(b2cItem.HasGrid && b2cItem.ItemID == null)
                {
                    List<B2cItemGrid> b2cItemGridList = b2cItem.B2cItemGridList.Where(aa => aa.ItemGridID != null).ToList();

                    if(b2cItemGridList.Count > 0)
                    {
                        foreach (B2cItemGrid b2cItemGridFor in b2cItemGridList)
                        {
                            // Desassocia produto
                            b2cItemGridFor.ItemGridID = null;
                            this._b2cIntegrationDataAccess.B2cItemGridSave(b2cItemGridFor);
                        }
                    }
                }

                this._b2cIntegrationDataAccess.B2cItemSave(b2cItem);

                // Needs b2cItem.Item to be set whenever the item has grids, because the variations
                // are reloaded through it.
                if (b2cItem.HasGrid && b2cItem.Item.ItemID != 0)
                    b2cItem.Item.ItemGridList = new Catalog.ItemBusiness(this.installAttributes, this.logger).ListItemGrid(b2cItem.Item.ItemID);
            }
            else
            {
                this._b2cIntegrationDataAccess.B2cItemGridSave(b2cItemGrid);
                // Reloads every stored grid and keeps those of this grid's parent, so the returned
                // list shows what the database now holds.
                b2cItem.B2cItemGridList = _b2cIntegrationDataAccess.B2cItemGridList().Where(x => x.B2cItemID == b2cItemGrid.B2cItemID).ToList();
            }

            if (b2cItem != null)
            {
                // The zeroing happens after all saves and only on the returned object, so the
                // stored stock values are not changed by this step.
                b2cItem.ItemB2cCurrentStock = 0;
                b2cItem.B2cItemGridList?.ForEach(grid => grid.ItemGridB2cCurrentStock = 0);
            }

            return b2cItem;
        }

        /// <summary>
        /// Imports one store product by ref ID: the first prepared result is saved to the catalog
        /// and linked. An empty refId throws before the store is called.
        /// </summary>
        public B2cItem ItemImportFromECommerce(string refId)
        {
            if (String.IsNullOrEmpty(refId))
            {
                throw new InvalidOperationException("Id do produto e-Commerce não informado.");
            }

            B2cItem b2cItem = this._platformBusiness.ItemListFromECommerceAndPrepare(refId).FirstOrDefault();
            // An empty remote result reaches ItemSave as null, and ItemSave throws "Dados do
            // produto devem ser informados."
            this.ItemSave(b2cItem);

            return b2cItem;
        }

        /// <summary>
        /// Saves the catalog item first so it and its variations have database IDs. Then each B2C
        /// grid is pointed at the saved variation with the same size and color, and the link is
        /// written with the saved item's ID. A missing Item, or a null b2cItem, throws before
        /// anything is saved.
        /// </summary>
        internal void ItemSave(B2cItem b2cItem)
        {
            if (b2cItem?.Item == null)
            {
                throw new Exception("Dados do produto devem ser informados.");
            }

            var item = new Catalog.ItemBusiness(this.installAttributes, this.logger).Save(b2cItem.Item);
            logger.WriteMessage("Foram salvas as informações do produto.", $"Id: [{b2cItem.B2cItemRefId}]", MethodBase.GetCurrentMethod());

            if (b2cItem.HasGrid && b2cItem.B2cItemGridList != null && b2cItem.B2cItemGridList.Count() > 0)
            {
                // Ajusta a foreign key para a tabela de relacionamento (grade RalsaZo x e-Commerce)
                foreach (var b2cItemGrid in b2cItem.B2cItemGridList)
                {
                    // Example: a B2C grid with SizeId 3 and ColorId 5 takes the ItemGridID of the
                    // saved variation with SizeID 3 and ColorID 5. With no such variation,
                    // ItemGridID becomes null and that grid stays unlinked.
                    b2cItemGrid.ItemGridID = item.ItemGridList.FirstOrDefault(aa => aa.SizeID == b2cItemGrid.SizeId
                        && aa.ColorID == b2cItemGrid.ColorId)?.ItemGridID;
                }
            }

            // The saved item's ID is used, so a product that was new to the catalog links with its
            // freshly assigned ID.
            b2cItem.ItemID = item.ItemID;
            b2cItem.Item = item;
            this.B2cItemInsertUpdateList(new List<B2cItem> { b2cItem });
            logger.WriteMessage("O produto teve o vínculo efetuado nas tabelas B2C.", $"Id: [{b2cItem.B2cItemRefId}]", MethodBase.GetCurrentMethod());
        }

        public List<B2cItem> ItemStatusFromEcommerceAndPrepare(List<B2cItem> items)
        {
            return this._platformBusiness.ItemStatusFromEcommerceAndPrepare(items);
        }

        public List<B2cCategory> CategoryListFromECommerce()
        {
            return this._platformBusiness.CategoryListFromECommerce();
        }

        /// <summary>
        /// Builds a price update for a linked product: the price is the catalog SaleValue. The
        /// B2cItem travels with it so ProcessUserQueue can store the sent price after a successful
        /// send. A product with no link throws.
        /// </summary>
        internal B2cItemPrice ItemPricePrepare(int itemId)
        {
            B2cItem b2cItem = this.B2cItemGetByItemId(itemId).FirstOrDefault();
            if (b2cItem == null)
            {
                throw new Exception($"Produto id [{itemId}] não foi enviado ao e-Commerce.");
            }

            Item item = new Catalog.ItemBusiness(this.installAttributes, this.logger).Get(itemId);

            return new B2cItemPrice()
            {
                ItemId = itemId,
                SalePrice = item.SaleValue,
                B2cItem = b2cItem
            };
        }

        /// <summary>
        /// Builds a stock update for a linked product, using available stock at the configured
        /// StockLocationID. The product quantity is always filled. A single variation quantity is
        /// added only when the link has grids and itemGridId is positive. Example: a Stock queue
        /// entry passes itemGridId 0, so only the product quantity is sent. A SubProduct entry
        /// passes the variation ID, so both are sent.
        /// </summary>
        internal B2cItemStock ItemStockPrepare(int itemId, int itemGridId)
        {
            B2cItem b2cItem = this.B2cItemGetByItemId(itemId).FirstOrDefault();
            if (b2cItem == null)
            {
                throw new Exception($"Produto id [{itemId}] não foi enviado ao e-Commerce.");
            }

            var stockBusiness = new Stock.StockRoomBusiness(installAttributes, logger);
            B2cItemStock b2cItemStock = new B2cItemStock();
            B2cItemGridStock b2cItemGridStock = null;

            // Casting the nullable ItemID requires the link to have a product; a null value
            // throws.
            b2cItemStock.ItemID = (int)b2cItem.ItemID;
            b2cItemStock.B2cItemID = b2cItem.B2cItemID;
            b2cItemStock.B2cItemRefId = b2cItem.B2cItemRefId;
            // Passing null for the variation asks for the product's stock at the configured
            // location.
            b2cItemStock.StockQuantity = stockBusiness.GetItemAvailableStockByLocation((int)b2cItem.ItemID, null, this._b2cConfiguration.StockLocationID);
            b2cItemStock.B2cItem = b2cItem;

            if (b2cItem.HasGrid && itemGridId > 0)
            {
                // The variation is searched among the link's B2C grids by the ERP variation ID.
                var itemGrid = b2cItem.B2cItemGridList.FirstOrDefault(grid => grid.ItemGridID == itemGridId);
                b2cItemGridStock = new B2cItemGridStock();
                b2cItemGridStock.B2cItemGridID = itemGrid.B2cItemGridID;
                b2cItemGridStock.ItemID = (int)b2cItem.ItemID;
                b2cItemGridStock.ItemGridID = (int)itemGrid.ItemGridID;
                b2cItemGridStock.B2cItemGridRefId = itemGrid.B2cItemGridRefId;
                b2cItemGridStock.StockQuantity = stockBusiness.GetItemAvailableStockByLocation((int)b2cItem.ItemID, itemGrid.ItemGridID, this._b2cConfiguration.StockLocationID);
            }

            // The list holds at most one entry, for the requested variation.
            if (b2cItemGridStock != null)
                b2cItemStock.B2cItemGridStockList = new List<B2cItemGridStock> { b2cItemGridStock };

            return b2cItemStock;
        }

        /// <summary>
        /// Re-checks one page of stored B2C orders and then imports new store orders. Each stored
        /// order whose ERP order is missing is imported again from the store by its e-commerce ID.
        /// Open orders are asked for their store status, and a store-side cancellation cancels them
        /// in the ERP. New orders are appended to the same page's Items, so Items can hold more
        /// than pageSize entries.
        /// </summary>
        public PagedList<B2cSaleOrder> SaleOrderSync(int page, int pageSize)
        {
            var saleOrderBusiness = new SaleOrderBusiness(this.installAttributes, this.logger);

            var response = B2cSaleOrderPagedList(page, pageSize);

            foreach (B2cSaleOrder item in response.Items)
            {
                // Looked up by the ERP order ID recorded on the B2C row.
                SaleOrder saleOrder = saleOrderBusiness.Get(item.OrderAppID);
                if(saleOrder == null)
                {
                    // Salva pedido que não exista no banco de dados, e chama SaleOrderStatusSend
                    saleOrder = this.SaleOrderFromECommerce(item.OrderEcommerceID);
                }

                item.SaleOrder = saleOrder;

                // Finished and canceled orders are not checked again on the store, nor an order
                // whose import just failed (null): the next sync tries it again.
                if (saleOrder != null
                    && saleOrder.Status != SaleOrderStatusEnum.Finalizado
                    && saleOrder.Status != SaleOrderStatusEnum.Cancelado)
                {
                    // The store status is requested with the e-commerce ID converted to text.
                    var b2cSaleOrderStatus = this._platformBusiness.SaleOrderStatusFromECommerceAndPrepare(item.OrderEcommerceID.ToString());

                    if (b2cSaleOrderStatus != null)
                    {
                        b2cSaleOrderStatus.OrderAppId = item.OrderAppID;
                        // Filled before the cancellation check so the status object carries the
                        // ERP view of the order.
                        b2cSaleOrderStatus.CurrentSaleOrderStatus = this.SaleOrderCurrentStatus(saleOrder);

                        // Only a store cancellation is acted on here. SaleOrderCancel throws on
                        // failure, and that exception ends the whole sync.
                        if (b2cSaleOrderStatus.B2cSaleOrderStatusEnum == B2cSaleOrderStatusEnum.Cancelado)
                            this.SaleOrderCancel(b2cSaleOrderStatus);
                    }
                }
            }

            // Fetches and imports orders not yet seen; per-order failures are recorded on each
            // returned entry instead of being thrown.
            var b2cSaleOrderList = this.SaleOrderFromECommerce();
            response.Items.AddRange(b2cSaleOrderList);

            return response;
        }

        /// <summary>
        /// Retries orders stored with an error flag: each is prepared again from its stored
        /// JsonRequest, saved, and its status sent. On success, the stored record's Error is
        /// cleared and updated. On failure, Error and Message are set on the newly prepared object,
        /// so the returned records still show their stored state for failed retries.
        /// </summary>
        public List<B2cSaleOrder> ReprocessSaleOrder()
        {
            var b2cSaleOrderErrorList = B2cSaleOrderList(true);

            // Refaz processamento da venda B2c
            foreach (B2cSaleOrder b2cSaleOrderError in b2cSaleOrderErrorList)
            {
                var b2cSaleOrder = this._platformBusiness.SaleOrderFromECommerceAndPrepare(b2cSaleOrderError.JsonRequest);
                // A request the platform cannot prepare returns null and is skipped; its record
                // stays flagged.
                if (b2cSaleOrder != null)
                {
                    try
                    {
                        // Salva o(s) pedido(s) e envie o status de aprovado
                        this.SaleOrderSave(b2cSaleOrder);
                        this.SaleOrderStatusSend(b2cSaleOrder);
                        logger.WriteMessage(
                            $"Atualiza o pedido com erro [{b2cSaleOrderError.OrderEcommerceID}]",
                            $"Atualiza B2cSaleOrder com erro",
                            MethodBase.GetCurrentMethod());

                        // The update is made on the record read from the database, not on the
                        // freshly prepared order.
                        b2cSaleOrderError.Error = false;
                        B2cSaleOrderUpdate(b2cSaleOrderError);
                    }
                    catch (Exception ex)
                    {
                        b2cSaleOrder.Error = true;
                        b2cSaleOrder.Message = ex.Message;
                    }
                }
            }

            return b2cSaleOrderErrorList;
        }
        
        /// <summary>
        /// Prepares the store's orders, optionally from a given request text, then saves each one
        /// and sends its status. Entries the platform already flagged with Error are skipped. A
        /// failure is stored on the entry as Error and Message, and the loop moves on. The returned
        /// list contains both successful and failed entries.
        /// </summary>
        public List<B2cSaleOrder> SaleOrderFromECommerce(string stringRequest = null)
        {
            var b2cSaleOrderList = this._platformBusiness.SaleOrderListFromECommerceAndPrepare(stringRequest);

            foreach (B2cSaleOrder b2cSaleOrder in b2cSaleOrderList.Where(x => x.Error == false))
            {
                try
                {
                    // Salva o(s) pedido(s) e envie o status de aprovado
                    this.SaleOrderSave(b2cSaleOrder);
                    this.SaleOrderStatusSend(b2cSaleOrder);
                }
                catch (Exception ex)
                {
                    b2cSaleOrder.Error = true;
                    b2cSaleOrder.Message = ex.Message;
                }
            }
            return b2cSaleOrderList;
        }

        /// <summary>
        /// Imports one store order by its ID and returns the ERP order, or null when saving or
        /// sending the status fails. In that case the error details stay on the prepared object,
        /// which is not returned. Exceptions from the platform call itself are outside the try and
        /// reach the caller.
        /// </summary>
        public SaleOrder SaleOrderFromECommerce(int eCommerceId)
        {
            var b2cSaleOrder = this._platformBusiness.SaleOrderFromECommerceAndPrepare(eCommerceId);

            var saleOrderBusiness = new SaleOrderBusiness(this.installAttributes, this.logger);
            SaleOrder saleOrder = null;
            try
            {
                // Salva o pedido e envie o status de aprovado
                this.SaleOrderSave(b2cSaleOrder);
                this.SaleOrderStatusSend(b2cSaleOrder);

                // Reloaded after the save so the returned order reflects billing and receiving
                // done by SaleOrderSave.
                saleOrder = saleOrderBusiness.Get(b2cSaleOrder.OrderAppID);
            }
            catch (Exception ex)
            {
                b2cSaleOrder.Error = true;
                b2cSaleOrder.Message = ex.Message;
            }

            return saleOrder;
        }

        /// <summary>
        /// Imports one prepared store order. The client is saved and its addresses resolved, the
        /// B2C client is registered once, and the order is saved. The first time this store ID is
        /// seen, the B2C order, items, addresses and payments are written. Then awaiting orders are
        /// billed and accepted orders have their payment received. Any failure is logged and
        /// rethrown as an Exception prefixed with "Erro ao salvar pedido".
        /// </summary>
        internal void SaleOrderSave(B2cSaleOrder b2cSaleOrder)
        {
            // The platform prepares the header fields on the nested SaleOrder.B2cSaleOrder. They
            // are copied to the outer object because everything after this point, including
            // SaleOrderStatusSend and the callers, reads them from there.
            b2cSaleOrder.B2cSaleOrderID = b2cSaleOrder.SaleOrder.B2cSaleOrder.B2cSaleOrderID;
            b2cSaleOrder.OrderEcommerceID = b2cSaleOrder.SaleOrder.B2cSaleOrder.OrderEcommerceID;
            b2cSaleOrder.OrderNumber = b2cSaleOrder.SaleOrder.B2cSaleOrder.OrderNumber;
            b2cSaleOrder.CarrierPersonId = b2cSaleOrder.SaleOrder.B2cSaleOrder.CarrierPersonId;
            b2cSaleOrder.OrderAppID = b2cSaleOrder.SaleOrder.B2cSaleOrder.OrderAppID;
            b2cSaleOrder.JsonRequest = b2cSaleOrder.SaleOrder.B2cSaleOrder.JsonRequest;
            b2cSaleOrder.JsonResponse = b2cSaleOrder.SaleOrder.B2cSaleOrder.JsonResponse;

            string logMessage = $"Salvar pedido [{b2cSaleOrder.OrderEcommerceID}] via integração [{this._b2cConfiguration.B2cPlatformID}]";
            MethodBase mb = MethodBase.GetCurrentMethod();

            try
            {
                // Preparar dados do cliente para inclusão / alteração
                this.logger.WriteMessage($"{logMessage} - Cliente", $"Preparar dados do cliente id [{b2cSaleOrder.SaleOrder.Client.ClientID}] para inclusão / alteração", mb);
                // Save returns the stored client with its ID and address list, which the address
                // matching below depends on.
                Client client = new Person.ClientBusiness(this.installAttributes, this.logger).Save(b2cSaleOrder.SaleOrder.Client);
                // The B2C client payload is taken before Client is replaced by the saved instance;
                // otherwise it would be lost.
                B2cClient b2cClient = b2cSaleOrder.SaleOrder.Client.B2cClient ?? new B2cClient();
                b2cSaleOrder.SaleOrder.Client = client;
                b2cSaleOrder.SaleOrder.ClientID = (int)client.ClientID;
                b2cSaleOrder.SaleOrder.Client.B2cClient = b2cClient;

                // The B2C address payload is held before BillingAddress is replaced by the saved
                // client address, and is put back on it right after.
                B2cSaleOrderAddress billingAddress = b2cSaleOrder.SaleOrder.BillingAddress.B2cSaleOrderAddress;
                // The saved address is found by zipcode, number and complement together. Example:
                // an order with zip "01001000", number "10" and no complement matches only a saved
                // address with exactly those three values. No match leaves BillingAddress null,
                // and the AddressID read below then fails, which aborts the save.
                b2cSaleOrder.SaleOrder.BillingAddress = client.ClientAddressList
                    .FirstOrDefault(aa => aa.Zipcode == b2cSaleOrder.SaleOrder.BillingAddress.Zipcode
                        && aa.Number == b2cSaleOrder.SaleOrder.BillingAddress.Number
                        && aa.Complement == b2cSaleOrder.SaleOrder.BillingAddress.Complement);
                b2cSaleOrder.SaleOrder.BillingAddressID = (int)b2cSaleOrder.SaleOrder.BillingAddress.AddressID;
                b2cSaleOrder.SaleOrder.BillingAddress.B2cSaleOrderAddress = billingAddress;

                B2cSaleOrderAddress deliveryAddress = b2cSaleOrder.SaleOrder.DeliveryAddress.B2cSaleOrderAddress;
                b2cSaleOrder.SaleOrder.DeliveryAddress = client.ClientAddressList
                    .FirstOrDefault(aa => aa.Zipcode == b2cSaleOrder.SaleOrder.DeliveryAddress.Zipcode
                        && aa.Number == b2cSaleOrder.SaleOrder.DeliveryAddress.Number
                        && aa.Complement == b2cSaleOrder.SaleOrder.DeliveryAddress.Complement);
                b2cSaleOrder.SaleOrder.DeliveryAddressID = (int)b2cSaleOrder.SaleOrder.DeliveryAddress.AddressID;
                b2cSaleOrder.SaleOrder.DeliveryAddress.B2cSaleOrderAddress = deliveryAddress;

                this.logger.WriteMessage($"{logMessage} - Cliente", $"Cliente id [{client.ClientID}] salvo com sucesso", mb);

                // The ClientID read here is the one from the saved client.
                b2cClient.ClientAppID = b2cSaleOrder.SaleOrder.Client.ClientID.Value;

                // Preparar dados do cliente para tabelas B2C
                this.logger.WriteMessage($"{logMessage} - Cliente B2C", $"Preparar dados do cliente id [{b2cClient.ClientAppID}] para tabela B2C", mb);

                // The B2C client row is inserted only the first time an ERP client is seen, so
                // repeat customers reuse their existing row.
                B2cClient b2cClientCheck = this.B2cClientGetByClientId(b2cClient.ClientAppID);

                if (b2cClientCheck == null)
                {
                    this.B2cClientSave(b2cClient);
                    this.logger.WriteMessage($"{logMessage} - Cliente B2C", $"Cliente id [{b2cClient.ClientAppID}] salvo na tabela B2C [{b2cClient.B2cClientID}] com sucesso", mb);
                }
                else
                {
                    this.logger.WriteMessage($"{logMessage} - Cliente B2C", $"Cliente id [{b2cClient.ClientAppID}] já existente na tabela B2C id [{b2cClientCheck.B2cClientID}]", mb);
                }

                // Preparar dados do pedido para inclusão / alteração
                this.logger.WriteMessage($"{logMessage} - Pedido", $"Preparar dados do pedido B2C [{b2cSaleOrder.OrderEcommerceID}] para salvar", mb);
                SaleOrderBusiness saleOrderBusiness = new SaleOrderBusiness(this.installAttributes, this.logger);
                // The returned order carries the saved item and installment IDs that the B2C rows
                // below are linked to.
                SaleOrder saleOrder = saleOrderBusiness.Save(b2cSaleOrder.SaleOrder);
                this.logger.WriteMessage($"{logMessage} - Pedido", $"Pedido id [{saleOrder.SaleOrderID}] salvo com sucesso", mb);
                b2cSaleOrder.OrderAppID = b2cSaleOrder.SaleOrder.SaleOrderID;

                // Preparar dados do pedido para tabelas B2C
                this.logger.WriteMessage($"{logMessage} - Pedido B2C", $"Preparar dados do pedido id [{b2cSaleOrder.OrderAppID}] para tabelas B2C", mb);
                // This lookup is the duplicate guard. When a B2C row already exists for this store
                // ID, none of the B2C rows are written again, but billing and receiving below are
                // still evaluated.
                B2cSaleOrder b2cSaleOrderCheck = this.B2cSaleOrderGetByB2cID(b2cSaleOrder.OrderEcommerceID);
                if (b2cSaleOrderCheck == null)
                {
                    // Carrier lookup failures do not abort the import. The order is flagged with
                    // Error and a message that says it was created, and this happens before
                    // B2cSaleOrderSave is called.
                    try
                    {
                        string carrierName = b2cSaleOrder.SaleOrder.EcommerceShippingMethod?.Name;
                     
                        this.logger.WriteMessage($"{logMessage} - Transportadora", 
                            $"Preparar dados do pedido B2C [{b2cSaleOrder.OrderEcommerceID}] para adicionar transportadora {carrierName}", mb);

                        if (!string.IsNullOrEmpty(carrierName))
                        {
                            // CarrierPersonId is set only when the shipping method name matches a
                            // carrier configuration and that carrier's CNPJ matches a supplier.
                            // Any missing step is only logged.
                            CarrierGlobalConfig carrierGlobalConfig = new Business.Carrier.CarrierBusiness(this.installAttributes, this.logger).GetCarrierConfigByName(carrierName);

                            if (carrierGlobalConfig == null)
                            {
                                this.logger.WriteMessage($"{logMessage} - Transportadora", $"Pedido id [{saleOrder.SaleOrderID}] - Transportadora [{carrierName}] não possui cadastro associado (partner)", mb);
                            }
                            else
                            {
                                Supplier supplier = new SupplierBusiness(this.installAttributes, this.logger).CheckExists(0, 2, null, carrierGlobalConfig.CNPJ);
                                if (supplier == null)
                                {
                                    this.logger.WriteMessage($"{logMessage} - Transportadora", $"Pedido id [{saleOrder.SaleOrderID}] - Transportadora [{carrierName}] não possui cadastro como fornecedor", mb);
                                } 
                                else
                                {
                                    b2cSaleOrder.CarrierPersonId = supplier.SupplierID;
                                }
                            }
                        } 
                        else
                        {
                            this.logger.WriteMessage($"{logMessage} - Transportadora", $"Pedido id [{saleOrder.SaleOrderID}] sem transportadora informada", mb);
                        }
                    } 
                    catch (Exception ex)
                    {
                        string errorMessage = $"Erro ao adicionar transportadora: {ex.Message}";
                        this.logger.WriteError(ex, logMessage, errorMessage, mb);
                        b2cSaleOrder.Error = true;
                        b2cSaleOrder.Message = $"Pedido {saleOrder.SaleOrderID} criado - {errorMessage}";
                    }

                    // Preparar dados do pedido para tabelas B2C
                    this.logger.WriteMessage($"{logMessage} - Pedido B2C", $"Preparar dados do pedido id [{b2cSaleOrder.OrderAppID}] para tabela B2C", mb);
                    // Must run before the item, address and payment rows, which all take the
                    // B2cSaleOrderID this insert produces.
                    this.B2cSaleOrderSave(b2cSaleOrder);
                    this.logger.WriteMessage($"{logMessage} - Pedido B2C", $"Pedido id [{b2cSaleOrder.OrderAppID}] salvo na tabela B2C [{b2cSaleOrder.B2cSaleOrderID}] com sucesso", mb);

                    // Preparar dados dos itens para tabelas B2C
                    this.logger.WriteMessage($"{logMessage} - Produto B2C", $"Preparar dados dos produtos do pedido id [{b2cSaleOrder.OrderAppID}] para tabela B2C", mb);
                    foreach (SaleOrderItem saleOrderItem in b2cSaleOrder.SaleOrder.Items)
                    {
                        if (saleOrderItem.B2cSaleOrderItem != null)
                        {
                            saleOrderItem.B2cSaleOrderItem.B2cSaleOrderID = b2cSaleOrder.B2cSaleOrderID;
                            // Each B2C order line is linked to the first saved line with the same
                            // ItemID and ItemGridID, so two lines for the same product and
                            // variation both point at the same saved line.
                            saleOrderItem.B2cSaleOrderItem.SaleOrderItemId = saleOrder.Items
                                .FirstOrDefault(aa => aa.ItemID == saleOrderItem.ItemID
                                    && aa.ItemGridID == saleOrderItem.ItemGridID)
                                .SaleOrderItemID;
                            this.B2cSaleOrderItemSave(saleOrderItem.B2cSaleOrderItem);
                            this.logger.WriteMessage($"{logMessage} - Produto B2C", $"Produto id [{saleOrderItem.B2cSaleOrderItem.SaleOrderItemId}] do pedido id [{b2cSaleOrder.OrderAppID}] salvo na tabela B2C [{saleOrderItem.B2cSaleOrderItem.B2cSaleOrderItemID}] com sucesso", mb);
                        }
                    }

                    // Preparar dados do endereço de cobrança, para tabelas B2C
                    this.logger.WriteMessage($"{logMessage} - Endereço B2C", $"Preparar dados do endereço de cobrança do pedido id [{b2cSaleOrder.OrderAppID}] para tabela B2C", mb);
                    // The billing address payload restored earlier is now linked to the B2C order
                    // and to the saved order's billing address ID.
                    B2cSaleOrderAddress bsoa = b2cSaleOrder.SaleOrder.BillingAddress.B2cSaleOrderAddress;
                    bsoa.B2cSaleOrderID = b2cSaleOrder.B2cSaleOrderID;
                    bsoa.B2cAppSaleOrderAddressID = saleOrder.BillingAddressID;
                    this.B2cSaleOrderAddressSave(bsoa);
                    this.logger.WriteMessage($"{logMessage} - Endereço B2C", $"Endereço de cobrança do pedido [{b2cSaleOrder.OrderAppID}] salvo na tabela B2CSaleOrderAddress [{bsoa.B2cSaleOrderAddressID}] com sucesso", mb);

                    // Preparar dados do endereço de entrega, para tabelas B2C
                    this.logger.WriteMessage($"{logMessage} - Endereço B2C", $"Preparar dados do endereço de entrega do pedido id [{b2cSaleOrder.OrderAppID}] para tabela B2C", mb);
                    B2cSaleOrderAddress bsoad = b2cSaleOrder.SaleOrder.DeliveryAddress.B2cSaleOrderAddress;
                    bsoad.B2cSaleOrderID = b2cSaleOrder.B2cSaleOrderID;
                    bsoad.B2cAppSaleOrderAddressID = saleOrder.DeliveryAddressID;
                    this.B2cSaleOrderAddressSave(bsoad);
                    this.logger.WriteMessage($"{logMessage} - Endereço B2C", $"Endereço de entrega do pedido [{b2cSaleOrder.OrderAppID}] salvo na tabela B2CSaleOrderAddress [{bsoad.B2cSaleOrderAddressID}] com sucesso", mb);

                    // Preparar dados do(s) pagamento(s) para tabelas B2C
                    this.logger.WriteMessage($"{logMessage} - Pagamento B2C", $"Preparar dados do pagamento do pedido id [{b2cSaleOrder.OrderAppID}] para tabela B2C", mb);
                    // Each prepared installment is paired with a saved one by payment type and by
                    // value rounded to two decimals. Example: a prepared value of 33.333 is
                    // compared as 33.33. With no pair, the save throws after the order and the
                    // earlier B2C rows have already been written.
                    foreach (SaleOrderInstallment saleOrderInstallment in b2cSaleOrder.SaleOrder.Installments)
                    {
                        saleOrderInstallment.B2cSaleOrderPayment.B2cSaleOrderID = b2cSaleOrder.B2cSaleOrderID;

                        SaleOrderInstallment installment = saleOrder.Installments.FirstOrDefault(installmentSaved 
                            => installmentSaved.PaymentTypeID == saleOrderInstallment.PaymentTypeID
                            && installmentSaved.Value == Math.Round(saleOrderInstallment.Value, 2));

                        if(installment == null)
                        {
                            throw new Exception($"Erro no bloco de dados de Pagamento do pedido {b2cSaleOrder.OrderEcommerceID}");
                        }

                        saleOrderInstallment.B2cSaleOrderPayment.B2cAppSaleOrderPaymentID = installment.SaleOrderInstallmentID;
                        this.B2cSaleOrderPaymentSave(saleOrderInstallment.B2cSaleOrderPayment);
                        this.logger.WriteMessage($"{logMessage} - Pagamento B2C", $"Pagamento id [{saleOrderInstallment.B2cSaleOrderPayment.B2cAppSaleOrderPaymentID}] do pedido id [{b2cSaleOrder.OrderAppID}] salvo na tabela B2C [{saleOrderInstallment.B2cSaleOrderPayment.B2cSaleOrderPaymentID}] com sucesso", mb);
                    }
                }
                else
                {
                    this.logger.WriteMessage($"{logMessage} - Pedido B2C", $"Pedido B2C {b2cSaleOrderCheck.OrderEcommerceID} já importado anteriormente no ERP com id {b2cSaleOrderCheck.OrderAppID}", mb);
                }

                #region Processos de aprovação do pedido (completar / faturar)
                // Only orders still Awaiting are billed, and platform IDs 6 and 7 are excluded.
                // The billed order replaces saleOrder, so the receiving step sees its post-billing
                // state.
                if (saleOrder.Status == SaleOrderStatusEnum.Awaiting && b2cSaleOrder.b2cPlatformID != 6 && b2cSaleOrder.b2cPlatformID != 7)
                {
                    this.logger.WriteMessage($"{logMessage} - Faturar pedido", $"Preparar dados do pedido B2C [{b2cSaleOrder.OrderEcommerceID}] para salvar", mb);
                    saleOrder = saleOrderBusiness.Bill(saleOrder.SaleOrderID, null);
                    this.logger.WriteMessage($"{logMessage} - Faturar pedido", $"Pedido id [{saleOrder.SaleOrderID}] concluído (faturado) com sucesso", mb);
                }

                // The status tested here comes from the prepared order, not the saved one.
                // SaleOrderReceivePayment throws unless saleOrder, as saved or billed above, is
                // Finalizado.
                if (b2cSaleOrder.SaleOrder.Status == SaleOrderStatusEnum.Accepted && b2cSaleOrder.b2cPlatformID != (int)B2cPlatformEnum.OpenCart)
                {
                    this.logger.WriteMessage($"{logMessage} - Receber pedido", $"Preparar dados do pedido B2C [{b2cSaleOrder.OrderEcommerceID}] para receber", mb);
                    // Attached so SaleOrderReceivePayment can put the e-commerce ID into its log
                    // text.
                    saleOrder.B2cSaleOrder = b2cSaleOrder;
                    string error = this.SaleOrderReceivePayment(saleOrder);
                    if (!string.IsNullOrEmpty(error))
                    {
                        // Any installment that could not be received fails the import with the
                        // collected messages.
                        throw new Exception($"Erro ao efetuar o recebimento [{error.TrimEnd(new char[] { '|', ' ' })}]");
                    }
                    this.logger.WriteMessage($"{logMessage} - Receber pedido", $"Pedido id [{saleOrder.SaleOrderID}] recebido com sucesso", mb);
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Every failure in the steps above, including ones that already wrapped their own
                // message, is logged once more and rethrown with this prefix.
                string errorMessage = $"Erro ao salvar pedido - [{ex.Message}]";
                logger.WriteError(ex, errorMessage, logMessage, mb);
                throw new Exception(errorMessage);
            }
        }

        /// <summary>
        /// Reports the ERP status as the enum name, except that a Finalizado order with at least
        /// one line whose Delivered equals its Amount reports "Entregue". Example: lines delivered
        /// 2 of 2 and 0 of 1 give "Entregue", since one fully delivered line is enough.
        /// </summary>
        internal string SaleOrderCurrentStatus(SaleOrder saleOrder)
        {
            string saleOrderStatus = saleOrder.Status.ToString();

            if (saleOrder.Status == SaleOrderStatusEnum.Finalizado)
            {
                if (saleOrder.Items.FirstOrDefault(aa => aa.Delivered == aa.Amount) != null)
                {
                    saleOrderStatus = "Entregue";
                }
            }

            return saleOrderStatus;
        }

        internal B2cClient B2cClientGetByClientId(int clientId)
        {
            return this._b2cIntegrationDataAccess.B2cClientGetByClientId(clientId);
        }

        /// <summary>
        /// Inserts only; SaleOrderSave calls it after checking that the ERP client has no B2C row.
        /// </summary>
        internal void B2cClientSave(B2cClient b2cClient)
        {
            if (b2cClient == null)
            {
                throw new InvalidOperationException("Client não pode ser nulo");
            }
            this._b2cIntegrationDataAccess.B2cClientInsert(b2cClient);
        }
        
        /// <summary>
        /// Used by SaleOrderSave as the duplicate guard for store orders.
        /// </summary>
        public B2cSaleOrder B2cSaleOrderGetByB2cID(int orderEcommerceID)
        {
            return this._b2cIntegrationDataAccess.B2cSaleOrderGetByB2cID(orderEcommerceID);
        }

        public B2cSaleOrder B2cSaleOrderGetByOrderNumber(string orderNumber)
        {
            return this._b2cIntegrationDataAccess.B2cSaleOrderGetByOrderNumber(orderNumber);
        }

        /// <summary>
        /// With isError true it lists the orders flagged with errors, which ReprocessSaleOrder
        /// retries.
        /// </summary>
        internal List<B2cSaleOrder> B2cSaleOrderList(bool isError = false)
        {
            return this._b2cIntegrationDataAccess.B2cSaleOrderList(isError);
        }

        internal PagedList<B2cSaleOrder> B2cSaleOrderPagedList(int page, int pageSize)
        {
            return this._b2cIntegrationDataAccess.B2cSaleOrderPagedList(page, pageSize);
        }

        /// <summary>
        /// Inserts only; callers rely on the duplicate check in SaleOrderSave to avoid a second row
        /// for the same store order.
        /// </summary>
        internal void B2cSaleOrderSave(B2cSaleOrder b2cSaleOrder)
        {
            if (b2cSaleOrder == null)
            {
                throw new InvalidOperationException("SaleOrder não pode ser nulo");
            }
            this._b2cIntegrationDataAccess.B2cSaleOrderInsert(b2cSaleOrder);
        }

        internal void B2cSaleOrderUpdate(B2cSaleOrder b2cSaleOrder)
        {
            this._b2cIntegrationDataAccess.B2cSaleOrderUpdate(b2cSaleOrder);
        }

        internal void B2cSaleOrderItemSave(B2cSaleOrderItem b2cSaleOrderItem)
        {
            if (b2cSaleOrderItem == null)
            {
                throw new InvalidOperationException("SaleOrderItem não pode ser nulo");
            }
            this._b2cIntegrationDataAccess.B2cSaleOrderItemInsert(b2cSaleOrderItem);
        }

        internal void B2cSaleOrderAddressSave(B2cSaleOrderAddress b2cSaleOrderAddress)
        {
            if (b2cSaleOrderAddress == null)
            {
                throw new InvalidOperationException("SaleOrderAddress não pode ser nulo");
            }
            this._b2cIntegrationDataAccess.B2cSaleOrderAddressInsert(b2cSaleOrderAddress);
        }

        internal void B2cSaleOrderPaymentSave(B2cSaleOrderPayment b2cSaleOrderPayment)
        {
            if (b2cSaleOrderPayment == null)
            {
                throw new InvalidOperationException("SaleOrderPayment não pode ser nulo");
            }
            this._b2cIntegrationDataAccess.B2cSaleOrderPaymentInsert(b2cSaleOrderPayment);
        }

        /// <summary>
        /// Sends the ERP status of an imported order to the store. The order is reloaded by
        /// OrderAppID, so SaleOrderSave must have set that ID first. A failed response throws with
        /// the response text, which the import methods store as the order's Message.
        /// </summary>
        internal void SaleOrderStatusSend(B2cSaleOrder b2cSaleOrder)
        {
            b2cSaleOrder.SaleOrder = new Sale.SaleOrderBusiness(this.installAttributes, this.logger).Get(b2cSaleOrder.OrderAppID);

            B2cSaleOrderStatus b2cSaleOrderStatus = new B2cSaleOrderStatus
            {
                OrderAppId = b2cSaleOrder.OrderAppID,
                OrderNumber = b2cSaleOrder.OrderNumber,
                OrderEcommerceId = b2cSaleOrder.OrderEcommerceID,
                CurrentSaleOrderStatus = SaleOrderCurrentStatus(b2cSaleOrder.SaleOrder)
            };

            UserQueueDataIntegration response = this._platformBusiness.SaleOrderStatusSendToECommerce(b2cSaleOrderStatus);
            if (!response.IsSuccess)
            {
                throw new Exception(response.DataResponse);
            }
        }

        /// <summary>
        /// Returns null unless the store reports the order as cancelled. In that case the order is
        /// cancelled in the ERP and a response with a message is returned. The ID is parsed with
        /// int.Parse, so non-numeric text throws. When no B2C row exists, OrderAppId keeps whatever
        /// the platform status carried. A failed cancellation throws, so no response is returned.
        /// </summary>
        public B2cSaleOrderAllowProcessing ValidateOrderProcessingAllow(string ecommerceId)
        {
            B2cSaleOrderAllowProcessing response = null;
            B2cSaleOrderStatus b2cSaleOrderStatus = this._platformBusiness.SaleOrderStatusFromECommerceAndPrepare(ecommerceId);

            if (b2cSaleOrderStatus != null && b2cSaleOrderStatus.B2cSaleOrderStatusEnum == B2cSaleOrderStatusEnum.Cancelado)
            {
                var b2cSaleOrder = this._b2cIntegrationDataAccess.B2cSaleOrderGetByB2cID(int.Parse(ecommerceId));

                if (b2cSaleOrder != null)
                {
                    b2cSaleOrderStatus.OrderAppId = b2cSaleOrder.OrderAppID;
                }

                response = new B2cSaleOrderAllowProcessing
                {
                    Message = "Pedido cancelado no e-Commerce"
                };

                this.SaleOrderCancel(b2cSaleOrderStatus);
            }

            return response;
        }

        /// <summary>
        /// Settles the receivable of every installment of a finished order. Each one must have an
        /// untouched credit financial event, which is zeroed and given one entry for the full
        /// installment value. Failures are collected per installment instead of stopping the loop.
        /// The return value is null when all succeed, or the joined error messages otherwise.
        /// </summary>
        internal string SaleOrderReceivePayment(SaleOrder saleOrder)
        {
            // Variáveis para o log
            MethodBase mb = MethodBase.GetCurrentMethod();
            string logMessage = $"Atualização do pedido B2C [{this._b2cConfiguration.B2cPlatformID}] [{saleOrder.B2cSaleOrder.OrderEcommerceID}] - Recebimento / pagamento";
            this.logger.WriteMessage(logMessage, $"Efetuar o recebimento / baixa do pedido [{saleOrder.SaleOrderID}]", mb);

            if (saleOrder.Status != SaleOrderStatusEnum.Finalizado)
            {
                throw new Exception($"Pedido não está apto para pagamento / recebimento - Status atual [{saleOrder.Status}]");
            }

            FinancialEventBusiness feb = new FinancialEventBusiness(this.installAttributes, this.logger);
            // Only credit events of the order are considered, and each one is found through the
            // installment that originated it.
            List<FinancialEvent> financialEvents = feb.GetBySaleOrderID(saleOrder.SaleOrderID).Where(aa => aa.IsCredit).ToList();

            string installment = null, errorMessages = null;
            double value = 0;
            B2cPaymentTypesEnum paymentType = 0;

            foreach (SaleOrderInstallment saleOrderInstallment in saleOrder.Installments)
            {
                try
                {
                    // Filled first so the catch block can name the installment. Example: the third
                    // of four installments appears as "3/4".
                    installment = $"{saleOrderInstallment.InstallmentNumber}/{saleOrderInstallment.InstallmentCount}";
                    paymentType = (B2cPaymentTypesEnum)saleOrderInstallment.PaymentTypeID;
                    value = (double)saleOrderInstallment.Value;

                    // Receber
                    FinancialEvent financialEvent = financialEvents.Where(aa => aa.OriginInstallment == saleOrderInstallment.SaleOrderInstallmentID).FirstOrDefault();
                    // A balance that differs from the value means the installment was already
                    // partly or fully received. Example: value 100 with balance 40 throws, and
                    // nothing is booked for it.
                    if (financialEvent.Balance != financialEvent.Value)
                    {
                        throw new Exception($"Pagamento já efetuado anteriormente. Total: R$ {financialEvent.Value}. Saldo: R$ {financialEvent.Balance}");
                    }

                    // The event is marked fully paid. The entry below books the installment's own
                    // value, not the event's value.
                    financialEvent.Balance = 0;
                    financialEvent.ManagementAccountID = 53; // Venda
                    financialEvent.OriginID = 10; // Receivable
                    financialEvent.EntryEvents = new List<FinancialEntryEvent>() {
                        new FinancialEntryEvent()
                        {
                            EventID = financialEvent.EventID,
                            Balance = value,
                            Amortized = value,
                            Value = value,
                            TotalValue = 0,
                            Single = true,
                            Entry = new FinancialEntry()
                            {
                                AccountID = 1,
                                Date = saleOrderInstallment.Date,
                                PaymentTypeID = saleOrderInstallment.PaymentTypeID,
                                IsCredit = true,
                                Observation = saleOrderInstallment.Description
                            }
                        }
                    };
                    feb.SaveReceivable(financialEvent, 0, true);
                    this.logger.WriteMessage(logMessage, $"Recebimento [{installment} {paymentType} R$ {value}] do pedido [{saleOrder.SaleOrderID}] efetuado com sucesso", mb);
                }
                catch (Exception ex)
                {
                    string ErrorMessage = $"{installment} {paymentType} R$ {value}: {ex.Message}";
                    errorMessages += $"{ErrorMessage} | ";
                    this.logger.WriteError(ex, $"Recebimento {ErrorMessage}", logMessage, mb);
                }
            }

            // Messages are joined with " | ", and the trailing separator is trimmed here. Example:
            // "1/2 ... : x | " becomes "1/2 ... : x". Null stays null when every installment
            // succeeded.
            return errorMessages?.Trim(new char[] { '|', ' ' });
        }

        /// <summary>
        /// Builds the invoice data for an imported order from its first invoice that is neither
        /// cancelled nor denied. Unlike the check in SaleOrderCancel, no Issued test is applied.
        /// Throws when the order has no B2C row or no such invoice.
        /// </summary>
        internal B2cSaleOrderInvoice SaleOrderInvoicePrepare(int saleOrderId)
        {
            // Busca NFe atualizada
            B2cSaleOrder b2cSaleOrder = this._b2cIntegrationDataAccess.B2cSaleOrderGetByAppId(saleOrderId);
            if (b2cSaleOrder == null)
            {
                throw new Exception($"Pedido [{saleOrderId}] não integrado anteriormente");
            }

            var invoiceIssue = new Fiscal.InvoiceIssuerBusiness(this.installAttributes, this.logger).GetInvoiceIssueSummaryList(Models.Fiscal.InvoiceSourceEnum.SaleOrder, saleOrderId)
                .FirstOrDefault(aa => !aa.Canceled && !aa.Denied);

            if (invoiceIssue == null)
            {
                throw new Exception($"NF não encontrada para o pedido [{saleOrderId}]");
            }

            return new B2cSaleOrderInvoice()
            {
                OrderEcommerceId = b2cSaleOrder.OrderEcommerceID,
                OrderNumber = b2cSaleOrder.OrderNumber,
                OrderAppId = b2cSaleOrder.OrderAppID,
                SaleOrderInvoiceNumber = invoiceIssue.InvoiceNumber.ToString(),
                SaleOrderInvoiceSerie = invoiceIssue.InvoiceSerie.ToString(),
                SaleOrderInvoiceDANFE = invoiceIssue.Danfe,
                SaleOrderInvoiceIssueDate = invoiceIssue.IssueDate
            };
        }

        /// <summary>
        /// Cancels the ERP order behind a store status, but refuses while an issued invoice that is
        /// neither cancelled nor denied exists. The store's StatusDate is passed to the cancel
        /// call. Every failure is logged and rethrown with the order ID in the message.
        /// </summary>
        internal void SaleOrderCancel(B2cSaleOrderStatus b2cSaleOrderStatus)
        {
            // Variáveis para o log
            MethodBase mb = MethodBase.GetCurrentMethod();

            string logMessage = $"Atualização do pedido id [{b2cSaleOrderStatus.OrderAppId}] via integração [{this._b2cConfiguration.B2cPlatformID}] id [{b2cSaleOrderStatus.OrderEcommerceId}] - Cancelamento";
            this.logger.WriteMessage(logMessage, $"Efetuar o cancelamento do pedido [{b2cSaleOrderStatus.OrderAppId}]", mb);

            try
            {
                this.logger.WriteMessage(logMessage, $"Preparando cancelamento do pedido [{b2cSaleOrderStatus.OrderAppId}] no ERP", mb);

                var invoiceIssue = new Fiscal.InvoiceIssuerBusiness(this.installAttributes, this.logger).GetInvoiceIssueSummaryList(Models.Fiscal.InvoiceSourceEnum.SaleOrder, b2cSaleOrderStatus.OrderAppId)
                .FirstOrDefault(aa => aa.Issued && !aa.Canceled && !aa.Denied);

                if (invoiceIssue != null)
                {
                    throw new Exception("Existem documentos fiscais não cancelados para este pedido. Cancele cada documento fiscal relacionado a este pedido, e tente novamente.");
                }

                new SaleOrderBusiness(this.installAttributes, this.logger).Cancel(b2cSaleOrderStatus.OrderAppId, null, true, null, null, b2cSaleOrderStatus.StatusDate, false);
                this.logger.WriteMessage(logMessage, $"Cancelamento do pedido [{b2cSaleOrderStatus.OrderAppId}] efetuado com sucesso", mb);
            }
            catch (Exception ex)
            {
                string message = $"Erro ao cancelar o pedido [{b2cSaleOrderStatus.OrderAppId}]: {ex.Message}";
                this.logger.WriteError(ex, message, logMessage, mb);
                throw new Exception(message);
            }
        }

        /// <summary>
        /// Builds the cancellation data sent to the store. The ERP order must exist, and it must
        /// carry a CancelDate, because casting a null DateTime? throws.
        /// </summary>
        internal B2cSaleOrderCancel SaleOrderCancelPrepare(int saleOrderId)
        {
            // Busca pedido atualizado
            B2cSaleOrder b2cSaleOrder = this._b2cIntegrationDataAccess.B2cSaleOrderGetByAppId(saleOrderId);
            if (b2cSaleOrder == null)
            {
                throw new Exception($"Pedido [{saleOrderId}] não integrado anteriormente");
            }

            SaleOrder saleOrder = new SaleOrderBusiness(this.installAttributes, this.logger).Get(saleOrderId);
            if (saleOrder == null)
            {
                throw new Exception($"Pedido [{saleOrderId}] não encontrado");
            }

            return new B2cSaleOrderCancel()
            {
                OrderEcommerceId = b2cSaleOrder.OrderEcommerceID,
                OrderNumber = b2cSaleOrder.OrderNumber,
                OrderAppId = b2cSaleOrder.OrderAppID,
                CancelDate = (DateTime)saleOrder.CancelDate
            };
        }

        /// <summary>
        /// Builds the status message for an imported order. Only Delivered fills the status enum
        /// and the "ENTREGUE" text; any other status leaves both unset. The data access is rebuilt
        /// first so the lookup uses the current configuration.
        /// </summary>
        internal B2cSaleOrderStatus SaleOrderStatusPrepare(int saleOrderId, SaleOrderStatusEnum status)
        {
            // Busca pedido atualizado
            this._b2cIntegrationDataAccess = new B2cIntegrationDataAccess(this.installAttributes, this.logger, this._b2cConfiguration);
            B2cSaleOrder b2cSaleOrder = this._b2cIntegrationDataAccess.B2cSaleOrderGetByAppId(saleOrderId);
            if (b2cSaleOrder == null)
            {
                throw new Exception($"Pedido [{saleOrderId}] não integrado anteriormente");
            }

            SaleOrder saleOrder = new SaleOrderBusiness(this.installAttributes, this.logger).Get(saleOrderId);
            if (saleOrder == null)
            {
                throw new Exception($"Pedido [{saleOrderId}] não encontrado");
            }

            B2cSaleOrderStatus b2cSaleOrderStatus = new B2cSaleOrderStatus
            {
                OrderEcommerceId = b2cSaleOrder.OrderEcommerceID,
                OrderNumber = b2cSaleOrder.OrderNumber,
                OrderAppId = b2cSaleOrder.OrderAppID
            };

            if (status == SaleOrderStatusEnum.Delivered)
            {
                b2cSaleOrderStatus.B2cSaleOrderStatusEnum = B2cSaleOrderStatusEnum.Delivered;
                b2cSaleOrderStatus.CurrentSaleOrderStatus = "ENTREGUE";
            }

            return b2cSaleOrderStatus;
        }

        /// <summary>
        /// Creates a low-priority e-commerce queue entry and returns its ticket, or null when the
        /// source is not linked to the store. Stock and price need a stored product link,
        /// SubProduct needs a stored variation link, and invoice, cancel and ready events need an
        /// order that came from the store. Other sources are queued without a check.
        /// </summary>
        public string QueueInsertToB2C(UserQueueSourceEnum queueSource, int sourceId, string sourceDescription, List<Tag> tagList)
        {
            string LogMessage = $"Fila para integração e-Commerce (B2C) [{this._b2cConfiguration.B2cPlatformID}]";
            MethodBase mb = MethodBase.GetCurrentMethod();

            // Verifica se o produto possui a tag necessária para o envio ao e-Commerce
            if (this._b2cConfiguration.B2cPlatformID == B2cPlatformEnum.Calindra && tagList != null && tagList.Count > 0)
            {
                var lorlatixTag = new CalindraBusiness(this.installAttributes, this.logger, this._b2cConfiguration).LorlatixTagGet(tagList);

                if (lorlatixTag == null)
                {
                    this.logger.WriteMessage(LogMessage, $"Produto [{sourceId} - {sourceDescription}] não possui a(s) tag(s) obrigatória(s) para o e-Commerce. Fila de integração não foi criada", mb);
                    return null;
                }
            }

            if (queueSource == UserQueueSourceEnum.Stock || queueSource == UserQueueSourceEnum.Price)
            {
                B2cItem b2cItem = this.B2cItemGetByItemId(sourceId).FirstOrDefault();
                if (b2cItem == null)
                {
                    this.logger.WriteMessage(LogMessage, $"Produto [{sourceId} - {sourceDescription}] não foi enviado ao e-Commerce [{this._b2cConfiguration.B2cPlatformID}]. Fila de integração não foi criada", mb);
                    return null;
                }
            }
            else if (queueSource == UserQueueSourceEnum.SubProduct)
            {
                B2cItemGrid b2cItemGrid = this._b2cIntegrationDataAccess.B2cItemGridGetByItemGridId(sourceId);
                if (b2cItemGrid == null)
                {
                    this.logger.WriteMessage(LogMessage, $"Variação [{sourceId} - {sourceDescription}] não foi enviada ao e-Commerce [{this._b2cConfiguration.B2cPlatformID}]. Fila de integração não foi criada", mb);
                    return null;
                }
            }
            else if (queueSource == UserQueueSourceEnum.Invoice || queueSource == UserQueueSourceEnum.CancelOrder || queueSource == UserQueueSourceEnum.Ready)
            {
                B2cSaleOrder b2cSaleOrder = this._b2cIntegrationDataAccess.B2cSaleOrderGetByAppId(sourceId);
                if (b2cSaleOrder == null)
                {
                    this.logger.WriteMessage(LogMessage, $"Pedido [{sourceId}] não foi originado no e-Commerce [{this._b2cConfiguration.B2cPlatformID}]. Fila de integração não foi criada", mb);
                    return null;
                }
            }

            UserQueueSourceData userQueueSourceData = new UserQueueSourceData()
            {
                B2cPlatformId = this._b2cConfiguration.B2cPlatformID,
                B2cConfigurationId = this._b2cConfiguration.B2cConfigurationID,
                QueueProcessTypeEnum = QueueBackgroundProcessTypeEnum.LowestPriority,
                QueueOperationEnum = QueueOperationTypes.IntegracaoECommerce,
                Source = queueSource,
                SourceId = sourceId,
                SourceDescription = sourceDescription
            };

            string operationTicket = new Business.Queue.UserQueueBusiness(this.installAttributes, this.logger).InsertUserQueue(userQueueSourceData);
            return operationTicket;
        }

        /// <summary>
        /// Runs one queue entry. The source data and the platform are resolved, the Source picks a
        /// branch that prepares data and calls the platform, and the outcome is turned into a
        /// response with the payload uploaded. A Source with no branch leaves the default
        /// integration object, which gives IsSuccess false and a message of " com erro". Exceptions
        /// from any branch reach the caller.
        /// </summary>
        public QueueProcessResponse ProcessUserQueue(UserQueue userQueue, CancellationTokenSource cancellationToken)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();

            // Must come first, since the log message and every branch read SourceData.
            if (userQueue.SourceData == null)
            {
                new Business.Queue.UserQueueBusiness(this.installAttributes, this.logger).FillUserQueueSourceData(userQueue);
            }

            string logSubMessage = null;
            string logMessage = $"Processar fila de integração e-Commerce (B2C) [{userQueue.SourceData.B2cPlatformId}] - Source [{userQueue.SourceData.Source.ToString()}] - SourceId [{userQueue.SourceData.SourceId}]";
            this.logger.WriteMessage(logMessage, $"UserQueueID: {userQueue.UserQueueID} - OperationTicket: {userQueue.OperationTicket}", mb);

            QueueProcessResponse queueProcessResponse = new QueueProcessResponse();
            UserQueueDataIntegration userQueueDataIntegration = new UserQueueDataIntegration();

            // Busca dados da plataforma para esta fila
            if (this._b2cConfiguration == null)
            {
                this._b2cConfiguration = new B2cConfigurationBusiness(this.installAttributes, this.logger).Get(userQueue.SourceData.B2cPlatformId);
            }

            if (this._platformBusiness == null)
                this._platformBusiness = this.PlatformBusinessGet();

            #region PRODUTO
            if (userQueue.SourceData.Source == UserQueueSourceEnum.Product)
            {
                Item item = new Catalog.ItemBusiness(this.installAttributes, this.logger).Get(userQueue.SourceData.SourceId);
                this.logger.WriteMessage(logMessage, $"Enviar dados do produto [{item.ItemID} - {item.Name}] para e-Commerce [{userQueue.SourceData.B2cPlatformId}]", mb);

                B2cItem b2cItem = this.B2cItemGetByItemId(item.ItemID).FirstOrDefault();
                // A product with no link yet is sent with a new, empty B2cItem.
                if (b2cItem == null)
                {
                    b2cItem = new B2cItem();
                }

                b2cItem.Item = item;

                userQueueDataIntegration = this._platformBusiness.ItemSendToECommerce(b2cItem);

                logSubMessage = $"Envio do produto [{item.ItemID} - {item.Name}] para o e-Commerce [{userQueue.SourceData.B2cPlatformId}]";

                if (userQueueDataIntegration.IsSuccess)
                {
                    this.logger.WriteMessage(logMessage, "Inserir / atualizar dados do produto na tabela B2C", mb);

                    // Rebuilt so the lookup uses the configuration resolved above, which may have
                    // been null at construction.
                    this._b2cIntegrationDataAccess = new B2cIntegrationDataAccess(this.installAttributes, this.logger
                        , this._b2cConfiguration);
                    // The lookup uses the ref ID as it stands on b2cItem after the send.
                    B2cItem b2cItemCurrent = this._b2cIntegrationDataAccess.B2cItemGet(b2cItem.B2cItemRefId);

                    // For an existing link, the existing B2C IDs are reused so the save updates
                    // rather than inserts. Variations are matched by ItemGridID; one with no
                    // stored match keeps its own ID.
                    if (b2cItemCurrent != null)
                    {
                        b2cItem.B2cItemID = b2cItemCurrent.B2cItemID;
                        this.logger.WriteMessage(logMessage, $"Atualizar dados do produto na tabela B2CItem [{b2cItem.B2cItemID}]", mb);

                        // Variation IDs are remapped only when both the sent item and the stored
                        // link have grids.
                        if (b2cItem.HasGrid && b2cItemCurrent.HasGrid)
                        {
                            foreach (var b2cItemGrid in b2cItem.B2cItemGridList)
                            {
                                b2cItemGrid.B2cItemGridID = b2cItemCurrent.B2cItemGridList
                                    .FirstOrDefault(aa => aa.ItemGridID == b2cItemGrid.ItemGridID)
                                    ?.B2cItemGridID ?? b2cItemGrid.B2cItemGridID;
                                this.logger.WriteMessage(logMessage, $"Atualizar dados da variação do produto na tabela B2CItemGrid [{b2cItemGrid.B2cItemGridID}]", mb);
                            }
                        }
                    }

                    this.B2cItemInsertUpdateList(new List<B2cItem> { b2cItem });
                    this.logger.WriteMessage(logMessage, $"Produto gravado na tabela B2C [{b2cItem.B2cItemID}]", mb);
                }
            }
            #endregion
            #region ESTOQUE
            else if (userQueue.SourceData.Source == UserQueueSourceEnum.Stock || userQueue.SourceData.Source == UserQueueSourceEnum.SubProduct)
            {
                // A Stock entry carries the product ID and keeps itemGridId at 0, so a
                // product-level update is sent. A SubProduct entry carries the variation ID, and
                // its product is found through the variation.
                int itemId = 0, itemGridId = 0;
                string description = userQueue.SourceData.SourceDescription;

                if (userQueue.SourceData.Source == UserQueueSourceEnum.Stock)
                {
                    itemId = userQueue.SourceData.SourceId;
                    this.logger.WriteMessage(logMessage, $"Enviar dados do estoque do produto [{itemId} - {description}] para e-Commerce [{userQueue.SourceData.B2cPlatformId}]", mb);
                }
                else if (userQueue.SourceData.Source == UserQueueSourceEnum.SubProduct)
                {
                    itemGridId = userQueue.SourceData.SourceId;
                    itemId = new Catalog.ItemBusiness(this.installAttributes, this.logger).GetItemGrid(itemGridId).ItemID;
                    this.logger.WriteMessage(logMessage, $"Enviar dados do estoque da variação [{itemId} - {itemGridId} - {description}] para e-Commerce [{userQueue.SourceData.B2cPlatformId}]", mb);
                }

                B2cItemStock b2cItemStock = this.ItemStockPrepare(itemId, itemGridId);
                userQueueDataIntegration = this._platformBusiness.ItemStockSendToECommerce(b2cItemStock);

                logSubMessage = $"Envio do estoque do produto [{itemId} - {itemGridId} - {description}] para o e-Commerce [{userQueue.SourceData.B2cPlatformId}]";

                if (userQueueDataIntegration.IsSuccess)
                {
                    this.logger.WriteMessage(logMessage, "Atualizar dados do estoque na tabela B2C", mb);

                    // The stored stock is the product-level quantity, including for variation
                    // sends.
                    b2cItemStock.B2cItem.ItemB2cCurrentStock = b2cItemStock.StockQuantity;

                    this.B2cItemInsertUpdateList(new List<B2cItem> { b2cItemStock.B2cItem });
                    this.logger.WriteMessage(logMessage, $"Estoque atualizado na tabela B2C [{b2cItemStock.B2cItemID}]", mb);
                }
            }
            #endregion
            #region FILA
            else if (userQueue.SourceData.Source == UserQueueSourceEnum.Queue)
            {
                // No remote call is made here. The entry's own stored request, response and status
                // become the result, and they are saved back at the end.
                this.logger.WriteMessage(logMessage, $"Atualizar status da fila [{userQueue.OperationTicket}] do pedido B2C [{userQueue.SourceData.SourceId}] para [{userQueue.Status}]", mb);
                userQueueDataIntegration = new UserQueueDataIntegration()
                {
                    DataRequest = userQueue.RequestMessage,
                    DataResponse = userQueue.ResponseMessage,
                    IsSuccess = (userQueue.Status == QueueOperationStatusEnum.Success)
                };

                logSubMessage = $"Atualização do pedido B2C [{userQueue.SourceData.SourceId}] do e-Commerce [{userQueue.SourceData.B2cPlatformId}]";
            }
            #endregion
            #region NOTA FISCAL
            else if (userQueue.SourceData.Source == UserQueueSourceEnum.Invoice)
            {
                this.logger.WriteMessage(logMessage, $"Enviar dados da [{userQueue.SourceData.SourceDescription}] do pedido [{userQueue.SourceData.SourceId}] para e-Commerce [{userQueue.SourceData.B2cPlatformId}]", mb);

                B2cSaleOrderInvoice b2cSaleOrderInvoice = this.SaleOrderInvoicePrepare(userQueue.SourceData.SourceId);
                userQueueDataIntegration = this._platformBusiness.SaleOrderInvoiceSendToECommerce(b2cSaleOrderInvoice);

                logSubMessage = $"Envio da [{userQueue.SourceData.SourceDescription}] do pedido [{userQueue.SourceData.SourceId}] para e-Commerce [{userQueue.SourceData.B2cPlatformId}]";
            }
            #endregion
            #region CANCELAMENTO DO PEDIDO
            else if (userQueue.SourceData.Source == UserQueueSourceEnum.CancelOrder)
            {
                this.logger.WriteMessage(logMessage, $"Enviar dados do cancelamento do pedido [{userQueue.SourceData.SourceId}] para e-Commerce [{userQueue.SourceData.B2cPlatformId}]", mb);

                B2cSaleOrderCancel b2cSaleOrder = this.SaleOrderCancelPrepare(userQueue.SourceData.SourceId);
                userQueueDataIntegration = this._platformBusiness.SaleOrderCancelSendToECommerce(b2cSaleOrder);

                logSubMessage = $"Envio do cancelamento do pedido [{userQueue.SourceData.SourceId}] para e-Commerce [{userQueue.SourceData.B2cPlatformId}]";
            }
            #endregion
            #region METODO DE ENVIO PEDIDO
            else if (userQueue.SourceData.Source == UserQueueSourceEnum.Ready)
            {
                this.logger.WriteMessage(logMessage, $"Notificar sobre o início do processo de entrega do pedido [{userQueue.SourceData.SourceId}] - Plataforma: [{userQueue.SourceData.B2cPlatformId}]", mb);

                B2cSaleOrderStatus b2cSaleOrderStatus = this.SaleOrderStatusPrepare(userQueue.SourceData.SourceId, SaleOrderStatusEnum.Delivered);
                userQueueDataIntegration = this._platformBusiness.SaleOrderStatusSendToECommerce(b2cSaleOrderStatus);

                logSubMessage = $"Enviada a notificação de envio do pedido [{userQueue.SourceData.SourceId}] para e-Commerce [{userQueue.SourceData.B2cPlatformId}]";
            }
            #endregion
            #region IMPORTAÇÃO DE PRODUTO
            else if (userQueue.SourceData.Source == UserQueueSourceEnum.ProductImport)
            {
                this.logger.WriteMessage(logMessage, $"Importar dados do produto do e-Commerce [{userQueue.SourceData.B2cPlatformId}] [{userQueue.SourceData.SourceDescription}]", mb);

                // Runs the full product sync. The count includes stored items as well as newly
                // imported ones.
                B2cData b2cData = this.ItemListSync();
                logSubMessage = $"{userQueue.SourceData.SourceDescription} [{userQueue.SourceData.B2cPlatformId}] - {b2cData.B2cItemList.Count()} produtos importados";

                // Success is set unconditionally; a failing sync throws instead of returning.
                userQueueDataIntegration.IsSuccess = true;
                userQueueDataIntegration.DataRequest = null;
                userQueueDataIntegration.DataResponse = logSubMessage;
            }
            #endregion
            #region PRECO
            else if (userQueue.SourceData.Source == UserQueueSourceEnum.Price)
            {
                int itemId = userQueue.SourceData.SourceId;
                string description = userQueue.SourceData.SourceDescription;
                this.logger.WriteMessage(logMessage, $"Enviar preço do produto [{itemId} - {description}] para e-Commerce [{userQueue.SourceData.B2cPlatformId}]", mb);

                B2cItemPrice b2cItemPrice = this.ItemPricePrepare(itemId);
                userQueueDataIntegration = this._platformBusiness.ItemPriceSendToECommerce(b2cItemPrice);

                logSubMessage = $"Envio do preço do produto [{itemId} - {description}] para o e-Commerce [{userQueue.SourceData.B2cPlatformId}]";

                if (userQueueDataIntegration.IsSuccess)
                {
                    this.logger.WriteMessage(logMessage, "Atualizar dados do preço na tabela B2C", mb);

                    // The sent price is recorded only after the store accepted it.
                    b2cItemPrice.B2cItem.ItemB2cValue = b2cItemPrice.SalePrice;

                    this.B2cItemInsertUpdateList(new List<B2cItem> { b2cItemPrice.B2cItem });
                    this.logger.WriteMessage(logMessage, $"Preço atualizado na tabela B2C [{b2cItemPrice.B2cItem.B2cItemID}]", mb);
                }
            }
            #endregion

            // An unrecognized Source still reaches here with a null sub-message.
            string logStatus = userQueueDataIntegration.IsSuccess ? "sucesso" : "erro";
            queueProcessResponse.IsSuccess = userQueueDataIntegration.IsSuccess;
            queueProcessResponse.ResponseMessage = $"{logSubMessage} com {logStatus}";
            // The payload is uploaded whether the send succeeded or failed.
            queueProcessResponse.ResponseUrl = this.UploadAmazonS3(logMessage, userQueueDataIntegration);

            this.logger.WriteMessage(logMessage, queueProcessResponse.ResponseMessage, mb);

            // Only Queue entries have their result and response URL written here; for other
            // sources that is left to the caller.
            if (userQueue.SourceData.Source == UserQueueSourceEnum.Queue)
            {
                new DataAccess.QueueDataAccess(this.installAttributes, this.logger).UpdateResult(userQueue.OperationTicket, queueProcessResponse.IsSuccess, queueProcessResponse.ResponseMessage, null, queueProcessResponse.ResponseUrl);

                userQueue.ResponseUrl = queueProcessResponse.ResponseUrl;
                userQueue.ResponseDate = DateTime.Now;
                new Business.Queue.UserQueueBusiness(this.installAttributes, this.logger).Save(userQueue);
            }

            return queueProcessResponse;
        }

        /// <summary>
        /// Serializes the integration request and response to JSON, logs it, and uploads it as text
        /// to the Integration S3 location under the client ID. The returned URL becomes the queue
        /// response URL. The file name is a yyyyMMdd_HHmmss timestamp, the client ID and a GUID
        /// without dashes, so two uploads in the same second still get different names.
        /// </summary>
        internal string UploadAmazonS3(string logMessage, UserQueueDataIntegration userQueueDataIntegration)
        {
            MethodBase mb = MethodBase.GetCurrentMethod();

            string payload = JsonHelper.Serialize(userQueueDataIntegration, false, false, false);
            this.logger.WriteMessage(logMessage + " - Dados da integração", payload, mb);

            // Realizar o upload de texto na Amazon para S3, recuperar a URL e salvar na UserQueue
            var fileName = $"{System.DateTime.Now.ToString("yyyyMMdd_HHmmss")}_{this.installAttributes.ClientId}_{Guid.NewGuid().ToString().Replace("-", "")}";
            var urlS3 = AmazonHelper.UploadText(AmazonHelper.S3Places.Integration, this.installAttributes.ClientId, fileName, payload, null);
            this.logger.WriteMessage(logMessage, $"Arquivo de response criado na Amazon S3 [{urlS3}]", mb);

            return urlS3;
        }
    }
}
