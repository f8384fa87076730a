/*
 * Reads catalog items through stored procedures and turns their flat result sets into linked item
 * objects. Most calls pass the install's ClientId with the item key. Multi-result calls return
 * lists in a fixed order that must match the generic type arguments. The code then attaches
 * related rows to each item by matching ids. Get builds one full item graph, the List overloads
 * build many lighter ones, and the Simple variants return bare rows. GetByBarcode first resolves a
 * barcode to an id and then loads the item through GetForSale.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Catalog;
using RalsaZo.Utils;
using System.Collections.Generic;
using System.Linq;
using RalsaZo.Models.Tax;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Ecommerce;
using RalsaZo.Models.Stock;
using RalsaZo.Models.Fiscal;
using Category = RalsaZo.Models.Sync.Category;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
using Subcategory = RalsaZo.Models.Sync.SubCategory;
using Tag = RalsaZo.Models.Sync.Tag;

namespace RalsaZo.DataAccess.Catalog
{
    public partial class ItemDataAccess
    {
        /// <summary>
        /// Its ClientId is sent as the install parameter on every query here except GetLocalItem,
        /// which sends only the barcode.
        /// </summary>
        private readonly InstallAttributes installAttributes;
        /// <summary>
        /// Passed into every Database call made by this class.
        /// </summary>
        private readonly ILogger logger;

        public ItemDataAccess(InstallAttributes installAttributes, ILogger logger)
        {
            this.installAttributes = installAttributes;
            this.logger = logger;
        }

        /// <summary>
        /// Returns null when ItemGet yields no item row. Otherwise it fills the item from 28 result
        /// sets that are read by position, so adding or reordering a set in the procedure means
        /// changing both the type list and the ResultN indexes below.
        /// </summary>
        public Item Get(int itemID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemID", itemID);

            // The 180 is passed as the last argument here, as it is in every multi-result call in
            // this class.
            ResultMultiple<Item, ItemComposite, Item, ItemUnit, ItemImage, ItemGrid, Color, Size, ItemUnit, Category, Subcategory, Brand, ItemUnit, Ncm, TaxItemType, Cest, PosButton, string, ItemUnit, EcommerceCategory, EcommerceSubcategory, StockQueryLocation, Tag, PosAdditionalTag, PosCombinedTag, ItemFiscalCode, ItemFiscalCodeType, ItemFuelOrigin> data = Database.QueryMultiple<Item, ItemComposite, Item, ItemUnit, ItemImage, ItemGrid, Color, Size, ItemUnit, Category, Subcategory, Brand, ItemUnit, Ncm, TaxItemType, Cest, PosButton, string, ItemUnit, EcommerceCategory, EcommerceSubcategory, StockQueryLocation, Tag, PosAdditionalTag, PosCombinedTag, ItemFiscalCode, ItemFiscalCodeType, ItemFuelOrigin>("ItemGet", parameters, logger, 180);
            Item currentItem = data.Result1.FirstOrDefault();

            if (currentItem != null)
            {
                // Composite rows arrive without their related objects. Their component items
                // (Result3) and units (Result4) are kept in local lists and linked in the loop
                // further down.
                currentItem.ItemCompositeList = data.Result2;
                List<Item> itemCompositeItemList = data.Result3;
                List<ItemUnit> itemCompositeItemUnitList = data.Result4;
                currentItem.ItemImageList = data.Result5;
                currentItem.ItemGridList = data.Result6;
                List<Color> colorList = data.Result7;
                List<Size> sizeList = data.Result8;
                // Colour and size are matched to each grid row by id. A grid row with no matching
                // colour or size row keeps null for that property.
                foreach (ItemGrid itg in currentItem.ItemGridList)
                {
                    itg.Color = colorList.FirstOrDefault(x => x.ColorID == itg.ColorID);
                    itg.Size = sizeList.FirstOrDefault(x => x.SizeID == itg.SizeID);
                }
                // Single-valued relations take the first row of their set, or null if the set is
                // empty. Result9, Result13 and Result19 are all ItemUnit sets in different roles:
                // Result9 is the item's own unit, Result13 is the fragmentation unit, and Result19
                // holds the units of the composite components.
                currentItem.ItemUnit = data.Result9.FirstOrDefault();
                currentItem.Category = data.Result10.FirstOrDefault();
                currentItem.Subcategory = data.Result11.FirstOrDefault();
                currentItem.Brand = data.Result12.FirstOrDefault();
                currentItem.FragmentationItemUnit = data.Result13.FirstOrDefault();
                currentItem.Ncm = data.Result14.FirstOrDefault();
                currentItem.TaxItemType = data.Result15.FirstOrDefault();
                currentItem.Cest = data.Result16.FirstOrDefault();
                currentItem.ItemPosButton = data.Result17.FirstOrDefault();
                // Result18 is a set of plain strings, and only its first value is used.
                currentItem.RalsaZoName = data.Result18.FirstOrDefault();
                List<ItemUnit> itemCompositeUnitList = data.Result19;
                // Each composite gets its unit from Result4 and its component item from Result3,
                // then that component's unit from Result19. This relies on every composite ItemID
                // having a row in Result3, because itc.Item is dereferenced straight away.
                foreach (ItemComposite itc in currentItem.ItemCompositeList)
                {
                    itc.ItemUnit = itemCompositeItemUnitList.FirstOrDefault(x => x.ItemUnitID == itc.ItemUnitID);
                    itc.Item = itemCompositeItemList.FirstOrDefault(x => x.ItemID == itc.ItemID);
                    itc.Item.ItemUnit = itemCompositeUnitList.FirstOrDefault(x => x.ItemUnitID == itc.Item.ItemUnitID);
                }
                currentItem.EcommerceCategory = data.Result20.FirstOrDefault();
                currentItem.EcommerceSubcategory = data.Result21.FirstOrDefault();
                currentItem.StockQueryLocationList = data.Result22;
                currentItem.Tags = data.Result23;
                currentItem.PosAdditionalItemTags = data.Result24;
                currentItem.PosCombinedItemTags = data.Result25;
                currentItem.ItemFiscalCode = data.Result26.FirstOrDefault();
                // The fiscal code type and fuel origins are attached only when a fiscal code row
                // exists. The type is matched by id rather than taken as the first row, while the
                // fuel origins are taken as the whole set.
                if (currentItem.ItemFiscalCode != null)
                {
                    currentItem.ItemFiscalCode.ItemFiscalCodeType = data.Result27.FirstOrDefault(x => x.ItemFiscalCodeTypeID == currentItem.ItemFiscalCode.ItemFiscalCodeTypeID);
                    currentItem.ItemFiscalCode.ItemFuelOrigins = data.Result28; 
                }
            }

            return currentItem;
        }

        /// <summary>
        /// Returns only the columns of ItemSimpleGet, with no related objects attached, or the
        /// default when no row comes back.
        /// </summary>
        public Item GetSimple(int itemID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemID", itemID);

            return Database.QuerySingleOrDefault<Item>("ItemSimpleGet", parameters, logger);
        }

        /// <summary>
        /// Uses the same colour and size linking as Get, but through its own procedure, and returns
        /// every grid row of the item.
        /// </summary>
        public List<ItemGrid> ListItemGrid(int itemID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("itemID", itemID);

            ResultMultiple<ItemGrid, Size, Color> data = Database.QueryMultiple<ItemGrid, Size, Color>("ItemGridGetList", parameters, logger, 180);
            List<ItemGrid> itemGridList = data.Result1.ToList();
            List< Size> sizeList = data.Result2;
            List<Color> colorList = data.Result3;
            foreach (ItemGrid grid in itemGridList)
            {
                grid.Size = sizeList.FirstOrDefault(x => x.SizeID == grid.SizeID);
                grid.Color = colorList.FirstOrDefault(x => x.ColorID == grid.ColorID);
            }

            return itemGridList;
        }

        /// <summary>
        /// Never returns null. When no item matches the barcode, an empty Item is created so the
        /// Ncm from the second set can still be attached and returned.
        /// </summary>
        public Item GetLocalItem(string barcode)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("barcode", barcode);

            ResultMultiple<Item, Ncm> data = Database.QueryMultiple<Item, Ncm>("GetLocalItem", parameters, logger, 180);
            Item item = data.Result1.FirstOrDefault();
            if (item == null)
                item = new Item();
            item.Ncm = data.Result2.FirstOrDefault();
            return item;
        }

        /// <summary>
        /// Returns the scalar that ItemGetSystemBarcode yields for this install.
        /// </summary>
        public int GetNewSystemBarcode()
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);

            return Database.ExecuteScalar("ItemGetSystemBarcode", parameters, logger);
        }

        public Item GetByBarcode(string barcode)
        {
            // Both null and 0 are treated as "no item", so 0 must never be a real item id.
            int? itemId = GetItemIDByBarcode(barcode);
            if (itemId == null || itemId == 0)
                return null;

            return GetForSale(itemId.Value, null);
        }

        /// <summary>
        /// Code is added only when it is given, so the procedure sees it as absent rather than
        /// null. These parameter keys are capitalised, unlike those in Get and List.
        /// </summary>
        public int? GetItemIDByBarcode(string barcode, string code = null)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("BarCode", barcode);
            if (code != null)
                parameters.Add("Code", code);
            int? itemID = Database.QuerySingleOrDefault<int?>("ItemGetIDByBarCode", parameters, logger);

            return itemID;
        }

        /// <summary>
        /// Links related rows by scanning each whole set once per item. For example, 100 items and
        /// 300 grid rows cost 30,000 id comparisons for grids alone. Null item rows are skipped.
        /// isActive is passed through as is, including null.
        /// </summary>
        public List<Item> List(bool? isActive = true)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("isActive", isActive);

            ResultMultiple<Item, Brand, ItemImage, ItemGrid, Color, Size, EcommerceCategory, EcommerceSubcategory> data = Database.QueryMultiple<Item, Brand, ItemImage, ItemGrid, Color, Size, EcommerceCategory, EcommerceSubcategory>("ItemList", parameters, logger, 180);

            List<Item> result = new List<Item>();
            foreach (Item item in data.Result1)
            {
                if (item != null)
                {
                    // A brand or e-commerce category with no matching id leaves the property null
                    // rather than failing.
                    item.Brand = data.Result2.Where(x => x.BrandID == item.BrandID).FirstOrDefault();
                    item.ItemImageList = data.Result3.Where(x => x.ItemID == item.ItemID).ToList();
                    item.ItemGridList = data.Result4.Where(x => x.ItemID == item.ItemID).ToList();
                    foreach (ItemGrid itg in item.ItemGridList)
                    {
                        itg.Color = data.Result5.FirstOrDefault(x => x.ColorID == itg.ColorID);
                        itg.Size = data.Result6.FirstOrDefault(x => x.SizeID == itg.SizeID);
                    }
                    item.EcommerceCategory = data.Result7.Where(x => x.EcommerceCategoryID == item.EcommerceCategoryID).FirstOrDefault();
                    item.EcommerceSubcategory = data.Result8.Where(x => x.EcommerceSubcategoryID == item.EcommerceSubcategoryID).FirstOrDefault();
                    result.Add(item);
                }
            }

            return result;
        }
        /// <summary>
        /// Links related rows exactly as List(bool?) does, using ItemGetByTagIDList filtered by
        /// TagID, so any change to the linking must be made in both methods.
        /// </summary>
        public List<Item> List(int tagId, bool? isActive = true)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallID", installAttributes.ClientId);
            parameters.Add("TagID", tagId);
            parameters.Add("IsActive", isActive);

            ResultMultiple<Item, Brand, ItemImage, ItemGrid, Color, Size, EcommerceCategory, EcommerceSubcategory> data = Database.QueryMultiple<Item, Brand, ItemImage, ItemGrid, Color, Size, EcommerceCategory, EcommerceSubcategory>("ItemGetByTagIDList", parameters, logger, 180);

            List<Item> result = new List<Item>();
            foreach (Item item in data.Result1)
            {
                if (item != null)
                {
                    item.Brand = data.Result2.Where(x => x.BrandID == item.BrandID).FirstOrDefault();
                    item.ItemImageList = data.Result3.Where(x => x.ItemID == item.ItemID).ToList();
                    item.ItemGridList = data.Result4.Where(x => x.ItemID == item.ItemID).ToList();
                    foreach (ItemGrid itg in item.ItemGridList)
                    {
                        itg.Color = data.Result5.FirstOrDefault(x => x.ColorID == itg.ColorID);
                        itg.Size = data.Result6.FirstOrDefault(x => x.SizeID == itg.SizeID);
                    }
                    item.EcommerceCategory = data.Result7.Where(x => x.EcommerceCategoryID == item.EcommerceCategoryID).FirstOrDefault();
                    item.EcommerceSubcategory = data.Result8.Where(x => x.EcommerceSubcategoryID == item.EcommerceSubcategoryID).FirstOrDefault();
                    result.Add(item);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the rows of ItemSimpleList as they are, without brand, image, grid or category
        /// linking.
        /// </summary>
        public List<Item> SimpleList(bool? isActive = true)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("installID", installAttributes.ClientId);
            parameters.Add("isActive", isActive);
            return Database.Query<Item>("ItemSimpleList", parameters, logger);
        }
    }
}
