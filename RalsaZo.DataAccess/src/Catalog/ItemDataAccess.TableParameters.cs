/*
 * Builds ADO.NET DataTables that carry item-related lists to stored procedures as table-valued
 * parameters, and runs a few single-item catalog procedures. Each public method fills a Dapper
 * DynamicParameters with the install's ClientId plus its own arguments, then passes it to the
 * Database helper along with the logger. The private builders share one pattern: declare columns
 * in a fixed order, add one row per input element, and return the table. Most return an empty but
 * fully shaped table for null input; the barcode and internal-code list builders loop without a
 * null check. They rely on the installAttributes and logger fields declared elsewhere in this
 * partial class.
 */
using Dapper;
using RalsaZo.Erp.Interfaces.Logging;
using RalsaZo.Models.Common;
using RalsaZo.Models.Configuration;
using RalsaZo.Models.Fiscal;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Data;

namespace RalsaZo.DataAccess.Catalog
{
    public partial class ItemDataAccess
    {
        /// <summary>
        /// Marks items inactive by barcode in a single procedure call, sending the barcodes as a
        /// one-column table rather than making one call per code. barcodes must not be null, since
        /// the loop dereferences it. An empty list sends an empty table, and duplicates are sent as
        /// they are, one row each.
        /// </summary>
        public void InactiveMultipleBarcodes(List<string> barcodes, bool inactiveItemsInList)
        {
            //object
            DataTable barcodesDataTable = new DataTable();
            //columns
            barcodesDataTable.Columns.Add("Barcode", typeof(string));
            //rows
            foreach (string barcode in barcodes)
            {
                barcodesDataTable.Rows.Add(barcode);
            }
            /*****************************************************/
            //PARAMETERS
            /*****************************************************/
            DynamicParameters queryParameters = new DynamicParameters();
            queryParameters.Add("installID", installAttributes.ClientId);
            // GetTableValueParameter pairs the table with the SQL type name
            // dbo.ItemInactiveMultipleBarcodesType. SQL Server matches table-valued parameter
            // columns by position, so the single Barcode column must line up with that type's
            // first column.
            queryParameters.Add("itemInactiveMultipleBarcodes", Database.GetTableValueParameter(barcodesDataTable, "dbo.ItemInactiveMultipleBarcodesType"));
            queryParameters.Add("inactiveItemsInList", inactiveItemsInList);

            //execute
            Database.Execute("ItemInactiveMultipleBarcodes", queryParameters, logger, 300);
        }

        /// <summary>
        /// Fetches the results for one import process. processId is sent together with the
        /// install's ClientId, and the procedure's rows come back as a list of Item models.
        /// </summary>
        public List<Models.Catalog.Item> GetImportValidation(string processId)
        {
            //parameters
            DynamicParameters queryParameters = new DynamicParameters();
            queryParameters.Add("InstallId", installAttributes.ClientId);
            queryParameters.Add("ProcessId", processId);
            return Database.Query<Models.Catalog.Item>("ItemCatalogImportValidationGet", queryParameters, logger);
        }

        /// <summary>
        /// Attaches a tag to an item given only the tag's name, whereas the tag table builders
        /// below also carry TagID and ItemTagID.
        /// </summary>
        public void InsertItemTag(int itemId, string tagName)
        {
            //parameters
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("ItemId", itemId);
            parameters.Add("TagName", tagName);

            //execute
            Database.Execute("ItemTagInsert", parameters, logger, 180);
        }

        /// <summary>
        /// Stores the internal code for one item identified by ItemId; nothing is returned to the
        /// caller.
        /// </summary>
        public void SaveInternalCode(int itemId, string internalCode)
        {
            //parameters
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add("InstallId", installAttributes.ClientId);
            parameters.Add("ItemId", itemId);
            parameters.Add("InternalCode", internalCode);

            //execute
            Database.Execute("ItemInternalCodeSave", parameters, logger, 180);
        }

        /// <summary>
        /// Converts composite parts into rows of ItemCompositeID, ItemUnitID and Quantity. A null
        /// list gives an empty table that still has all three columns, so the parameter keeps its
        /// shape.
        /// </summary>
        private DataTable CreateItemCompositeParameter(List<Models.Catalog.ItemComposite> ItemComposite)
        {
            //object
            DataTable itemCompositeDataTable = new DataTable();
            //columns
            itemCompositeDataTable.Columns.Add("ItemCompositeID", typeof(int));
            itemCompositeDataTable.Columns.Add("ItemUnitID", typeof(int));
            itemCompositeDataTable.Columns.Add("Quantity", typeof(float));
            //rows
            if (ItemComposite != null)
            {
                foreach (Models.Catalog.ItemComposite itemComposite in ItemComposite)
                {
                    // The first column takes the ID of the part's nested Item, so each element
                    // needs a non-null Item or this line throws NullReferenceException. Rows.Add
                    // fills columns by position, so the argument order must follow the Columns.Add
                    // order above.
                    itemCompositeDataTable.Rows.Add(itemComposite.Item.ItemID, itemComposite.ItemUnitID, itemComposite.Quantity);
                }
            }

            return itemCompositeDataTable;
        }

        /// <summary>
        /// Builds one ten-column row per image. Flags such as InMain and InFeatured go into int
        /// columns, and the DataTable converts each value to its column's type when the row is
        /// added.
        /// </summary>
        private DataTable CreateItemImageParameter(List<Models.Catalog.ItemImage> ItemImage)
        {
            //object
            DataTable itemImageDataTable = new DataTable();
            //columns
            itemImageDataTable.Columns.Add("ImageID", typeof(string));
            itemImageDataTable.Columns.Add("Image", typeof(string));
            itemImageDataTable.Columns.Add("Thumb", typeof(string));
            itemImageDataTable.Columns.Add("Zoom", typeof(string));
            itemImageDataTable.Columns.Add("InMain", typeof(int));
            itemImageDataTable.Columns.Add("InFeatured", typeof(int));
            itemImageDataTable.Columns.Add("InMarketplace", typeof(int));
            itemImageDataTable.Columns.Add("OriginalUrl", typeof(string));
            itemImageDataTable.Columns.Add("InSpotlight", typeof(int));
            itemImageDataTable.Columns.Add("Spotlight", typeof(string));
            //rows
            if (ItemImage != null)
            {
                foreach (Models.Catalog.ItemImage itemImage in ItemImage)
                {
                    // The OriginalUrl column is filled from the OriginalUrlImage property. Column
                    // and property names differ here, so only argument position ties them
                    // together.
                    itemImageDataTable.Rows.Add(
                        itemImage.ImageID,
                        itemImage.Image,
                        itemImage.Thumb,
                        itemImage.Zoom,
                        itemImage.InMain,
                        itemImage.InFeatured,
                        itemImage.InMarketplace,
                        itemImage.OriginalUrlImage,
                        itemImage.InSpotlight,
                        itemImage.Spotlight);
                }
            }
            return itemImageDataTable;
        }

        /// <summary>
        /// Sends one row per grid entry in the order ItemGridID, ColorID, SizeID, MinimumStock,
        /// CurrentStock, with both stock levels in float columns. A null list yields an empty
        /// table.
        /// </summary>
        private DataTable CreateItemGridParameter(List<Models.Catalog.ItemGrid> ItemGrid)
        {
            //object
            DataTable itemGridDataTable = new DataTable();
            //columns
            itemGridDataTable.Columns.Add("ItemGridID", typeof(int));
            itemGridDataTable.Columns.Add("ColorID", typeof(int));
            itemGridDataTable.Columns.Add("SizeID", typeof(int));
            itemGridDataTable.Columns.Add("MinimumStock", typeof(float));
            itemGridDataTable.Columns.Add("CurrentStock", typeof(float));
            //rows
            if (ItemGrid != null)
            {
                foreach (Models.Catalog.ItemGrid itemGrid in ItemGrid)
                {
                    itemGridDataTable.Rows.Add(itemGrid.ItemGridID, itemGrid.ColorID, itemGrid.SizeID, itemGrid.MinimumStock, itemGrid.CurrentStock);
                }
            }
            return itemGridDataTable;
        }

        /// <summary>
        /// Produces at most one row. The button is written only when it exists and has a non-empty
        /// Name, so a button whose Name is null or "" is sent as an empty table, the same as no
        /// button at all.
        /// </summary>
        private DataTable CreateItemPosButtonParameter(PosButton posButton)
        {
            //object
            DataTable itemPosButtonTable = new DataTable();
            //columns
            itemPosButtonTable.Columns.Add("PosButtonID", typeof(long));
            itemPosButtonTable.Columns.Add("PosButtonGroupID", typeof(long));
            itemPosButtonTable.Columns.Add("Order", typeof(int));
            itemPosButtonTable.Columns.Add("Name", typeof(string));
            if (posButton != null && !String.IsNullOrEmpty(posButton.Name))
            {
                itemPosButtonTable.Rows.Add(posButton.PosButtonID, posButton.PosButtonGroupID, posButton.Order, posButton.Name);
            }

            return itemPosButtonTable;
        }

        /// <summary>
        /// Maps each tag to ItemTagID, TagID and Name. The table carries no item key, unlike the
        /// import variant below, and a null list gives an empty table.
        /// </summary>
        private DataTable CreateItemTagsParameter(List<Models.Sync.Tag> tags)
        {
            //object
            DataTable dataTable = new DataTable();
            //columns
            dataTable.Columns.Add("ItemTagID", typeof(int));
            dataTable.Columns.Add("TagID", typeof(int));
            dataTable.Columns.Add("Name", typeof(string));
            //rows
            if (tags != null)
            {
                foreach (Models.Sync.Tag tag in tags)
                {
                    dataTable.Rows.Add(tag.ItemTagID, tag.TagID, tag.Name);
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Flattens the tags of many import items into one table, stamping every tag row with its
        /// owner's ItemID and BarCode so rows from different items stay apart. Example: item A with
        /// three tags and item B with Tags null give three rows, all carrying A's ItemID and
        /// BarCode.
        /// </summary>
        private DataTable CreateItemForImportTagsParameter(List<Models.Catalog.ItemXls> itens)
        {
            //object
            DataTable tb = new DataTable();
            //columns
            tb.Columns.Add("ItemTagID", typeof(int));
            tb.Columns.Add("TagID", typeof(int));
            tb.Columns.Add("Name", typeof(string));
            tb.Columns.Add("ItemID", typeof(int));
            tb.Columns.Add("Barcode", typeof(string));
            //rows
            if (itens != null)
            {
                itens.ForEach(i =>
                {
                    // Items without a tag list are skipped rather than failing on the inner
                    // ForEach.
                    if (i.Tags != null)
                    {
                        i.Tags.ForEach(t =>
                        {
                            tb.Rows.Add(t.ItemTagID, t.TagID, t.Name, i.ItemID, i.BarCode);
                        });
                    }
                });
            }

            return tb;
        }

        /// <summary>
        /// Uses the same three-column shape as the combined-tag builder but is keyed by
        /// PosAdditionalTagID. The model's Name property fills the TagName column.
        /// </summary>
        private DataTable CreatePosAdditionalTagsParameter(List<Models.Catalog.PosAdditionalTag> posAdditionalTags)
        {
            //object
            DataTable dataTable = new DataTable();
            //columns
            dataTable.Columns.Add("PosAdditionalTagID", typeof(int));
            dataTable.Columns.Add("TagID", typeof(int));
            dataTable.Columns.Add("TagName", typeof(string));
            //rows
            if (posAdditionalTags != null)
            {
                foreach (Models.Catalog.PosAdditionalTag posAdditionalTag in posAdditionalTags)
                {
                    dataTable.Rows.Add(posAdditionalTag.PosAdditionalTagID, posAdditionalTag.TagID, posAdditionalTag.Name);
                }
            }

            return dataTable;
        }

        /// <summary>
        /// Mirrors the additional-tag builder, with PosCombinedTagID as the key column and Name
        /// going into TagName.
        /// </summary>
        private DataTable CreatePosCombinedItemTagsParameter(List<Models.Catalog.PosCombinedTag> posCombinedTags)
        {
            //object
            DataTable dataTable = new DataTable();
            //columns
            dataTable.Columns.Add("PosCombinedTagID", typeof(int));
            dataTable.Columns.Add("TagID", typeof(int));
            dataTable.Columns.Add("TagName", typeof(string));
            //rows
            if (posCombinedTags != null)
            {
                foreach (Models.Catalog.PosCombinedTag posCombinedTag in posCombinedTags)
                {
                    dataTable.Rows.Add(posCombinedTag.PosCombinedTagID, posCombinedTag.TagID, posCombinedTag.Name);
                }
            }

            return dataTable;
        }
        /// <summary>
        /// Builds a one-column table of barcodes. There is no null check, so barcodeList must be
        /// non-null; an empty list gives an empty table.
        /// </summary>
        private DataTable CreateItemBarcodeListParameter(List<string> barcodeList)
        {
            //object
            DataTable barcodeListDataTable = new DataTable();
            //columns
            barcodeListDataTable.Columns.Add("BarCode", typeof(string));
            //rows
            foreach (string barcode in barcodeList)
            {
                barcodeListDataTable.Rows.Add(barcode);
            }

            return barcodeListDataTable;
        }

        /// <summary>
        /// Has the same shape and precondition as the barcode list builder, but with a single
        /// InternalCode column; internalCodeList must be non-null.
        /// </summary>
        private DataTable CreateItemInternalCodeListParameter(List<string> internalCodeList)
        {
            //object
            DataTable internalCodeListDataTable = new DataTable();
            //columns
            internalCodeListDataTable.Columns.Add("InternalCode", typeof(string));
            //rows
            foreach (string internalCode in internalCodeList)
            {
                internalCodeListDataTable.Rows.Add(internalCode);
            }

            return internalCodeListDataTable;
        }

        /// <summary>
        /// Pairs each purchase order item's ItemID with its Value in a decimal column. A null list
        /// and an empty list both give an empty table.
        /// </summary>
        private DataTable CreatePurchaseOrderItemCostUpdateListParameter(List<Models.Purchase.PurchaseOrderItem> Items)
        {
            //object
            DataTable itemCostListDataTable = new DataTable();
            //columns
            itemCostListDataTable.Columns.Add("ItemID", typeof(int));
            itemCostListDataTable.Columns.Add("Value", typeof(decimal));
            //rows
            if (Items != null && Items.Count > 0)
            {
                foreach (Models.Purchase.PurchaseOrderItem item in Items)
                {
                    itemCostListDataTable.Rows.Add(item.ItemID, item.Value);
                }
            }

            return itemCostListDataTable;

        }

        /// <summary>
        /// Turns each import item into one wide row with 53 columns. Rows.Add matches values to
        /// columns purely by position: fewer values leave the trailing columns at their defaults,
        /// and more values throw ArgumentException. Any column added here therefore needs its value
        /// inserted at the same place in the list below.
        /// </summary>
        private DataTable CreateItemForImportParameter(List<Models.Catalog.ItemXls> items)
        {
            //object
            DataTable tb = new DataTable();
            //columns
            tb.Columns.Add("ItemUnitID", typeof(int));
            tb.Columns.Add("ItemID", typeof(int));
            tb.Columns.Add("BrandID", typeof(int));
            tb.Columns.Add("ItemTypeID", typeof(int));
            tb.Columns.Add("CategoryID", typeof(int));
            tb.Columns.Add("SubcategoryID", typeof(int));
            tb.Columns.Add("IsKit", typeof(int));
            tb.Columns.Add("Name", typeof(string));
            tb.Columns.Add("BarCode", typeof(string));
            tb.Columns.Add("InternalCode", typeof(string));
            tb.Columns.Add("InBalance", typeof(int));
            tb.Columns.Add("BalanceCode", typeof(string));
            tb.Columns.Add("Model", typeof(string));
            tb.Columns.Add("Cost", typeof(decimal));
            tb.Columns.Add("SaleValue", typeof(decimal));
            tb.Columns.Add("WholesaleValue", typeof(decimal));
            tb.Columns.Add("WholesaleAmount", typeof(decimal));
            tb.Columns.Add("IsActive", typeof(int));
            tb.Columns.Add("InStock", typeof(int));
            tb.Columns.Add("InGrid", typeof(int));
            tb.Columns.Add("StockMinimum", typeof(decimal));
            tb.Columns.Add("StockCurrent", typeof(decimal));
            tb.Columns.Add("InNf", typeof(int));
            tb.Columns.Add("TaxItemTypeID", typeof(int));
            tb.Columns.Add("NcmID", typeof(int));
            tb.Columns.Add("CstID", typeof(int));
            tb.Columns.Add("CestCode", typeof(string));
            tb.Columns.Add("InComposite", typeof(int));
            tb.Columns.Add("InMoveStockComposite", typeof(int));
            tb.Columns.Add("InEcommerce", typeof(int));
            tb.Columns.Add("EcommerceCategoryID", typeof(int));
            tb.Columns.Add("EcommerceSubcategoryID", typeof(int));
            tb.Columns.Add("EcommerceName", typeof(string));
            tb.Columns.Add("EcommerceListPrice", typeof(decimal));
            tb.Columns.Add("EcommerceSaleValue", typeof(decimal));
            tb.Columns.Add("EcommerceInHomeDestak", typeof(int));
            tb.Columns.Add("InSpecialDimensions", typeof(int));
            // The GrossWeight column is fed by the GrossWeith property in the row list below.
            tb.Columns.Add("GrossWeight", typeof(decimal));
            tb.Columns.Add("Heigth", typeof(decimal));
            tb.Columns.Add("Width", typeof(decimal));
            tb.Columns.Add("Length", typeof(decimal));
            tb.Columns.Add("Description", typeof(string));
            tb.Columns.Add("Warranty", typeof(string));
            tb.Columns.Add("Specification", typeof(string));
            tb.Columns.Add("IncludedItens", typeof(string));
            tb.Columns.Add("PosButtonID", typeof(long));
            tb.Columns.Add("PosButtonGroupID", typeof(long));
            tb.Columns.Add("PosButtonOrder", typeof(int));
            tb.Columns.Add("PosButtonName", typeof(string));
            // IsControlledSale is the only bool column in this table; every other flag uses int.
            tb.Columns.Add("IsControlledSale", typeof(bool));
            tb.Columns.Add("MaxSaleValue", typeof(decimal));
            tb.Columns.Add("AnvisaCode", typeof(string));
            tb.Columns.Add("IntegrationCode", typeof(string));
            //rows
            if (items != null)
            {
                foreach (Models.Catalog.ItemXls i in items)
                {
                    // When ItemPosButton is null, its four columns get 0, 0, 0 and an empty string
                    // instead of nulls, so every row has a value in each button column.
                    tb.Rows.Add(
                        i.ItemUnitID,
                        i.ItemID,
                        i.BrandID,
                        i.ItemTypeID,
                        i.CategoryID,
                        i.SubcategoryID,
                        i.IsKit,
                        i.Name,
                        i.BarCode,
                        i.InternalCode,
                        i.InBalance,
                        i.BalanceCode,
                        i.Model,
                        i.Cost,
                        i.SaleValue,
                        i.WholesaleValue,
                        i.WholesaleAmount,
                        i.IsActive,
                        i.InStock,
                        i.InGrid,
                        i.StockMinimum,
                        i.StockCurrent,
                        i.InNf,
                        i.TaxItemTypeID,
                        i.NcmID,
                        i.CstID,
                        i.CestCode,
                        i.InComposite,
                        i.InMoveStockComposite,
                        i.InEcommerce,
                        i.EcommerceCategoryID,
                        i.EcommerceSubcategoryID,
                        i.EcommerceName,
                        i.EcommerceListPrice,
                        i.EcommerceSaleValue,
                        i.EcommerceInHomeDestak,
                        i.InSpecialDimensions,
                        i.GrossWeith,
                        i.Heigth,
                        i.Width,
                        i.Length,
                        i.Description,
                        i.Warranty,
                        i.Specification,
                        i.IncludedItens,
                        i.ItemPosButton?.PosButtonID ?? 0,
                        i.ItemPosButton?.PosButtonGroupID ?? 0,
                        i.ItemPosButton?.Order ?? 0,
                        i.ItemPosButton?.Name ?? String.Empty,
                        i.IsControlledSale,
                        i.MaxSaleValue,
                        i.AnvisaCode,
                        i.IntegrationCode);
                }
            }

            return tb;
        }

        /// <summary>
        /// Builds one row per fiscal code with 23 columns covering ANVISA, weapon, ANP fuel and
        /// vehicle data. Each element must have a non-null ItemFiscalCodeType, whose ID fills the
        /// first column.
        /// </summary>
        private DataTable CreateItemFiscalCodeParameter(List<Models.Catalog.ItemFiscalCode> itemFiscalCode)
        {
            //object
            DataTable itemFiscalCodeDataTable = new DataTable();
            //columns
            itemFiscalCodeDataTable.Columns.Add("ItemFiscalCodeTypeID", typeof(int));
            itemFiscalCodeDataTable.Columns.Add("AnvisaCode", typeof(string));
            itemFiscalCodeDataTable.Columns.Add("AnvisaExemptionMotive", typeof(string));
            itemFiscalCodeDataTable.Columns.Add("MaxSaleValue", typeof(decimal));
            itemFiscalCodeDataTable.Columns.Add("WeaponType", typeof(int));
            itemFiscalCodeDataTable.Columns.Add("WeaponDescription", typeof(string));
            itemFiscalCodeDataTable.Columns.Add("ANPProductCode", typeof(string));
            itemFiscalCodeDataTable.Columns.Add("ANPProductDescription", typeof(string));
            itemFiscalCodeDataTable.Columns.Add("GLPPercentage", typeof(decimal));
            itemFiscalCodeDataTable.Columns.Add("NationalNaturalGasPercentage", typeof(decimal));
            itemFiscalCodeDataTable.Columns.Add("ImportedNaturalGasPercentage", typeof(decimal));
            itemFiscalCodeDataTable.Columns.Add("StartingValue", typeof(decimal));
            itemFiscalCodeDataTable.Columns.Add("BiodieselBlend", typeof(decimal));
            itemFiscalCodeDataTable.Columns.Add("VehicleTypeID", typeof(int));
            itemFiscalCodeDataTable.Columns.Add("VehicleSpecieID", typeof(int));
            itemFiscalCodeDataTable.Columns.Add("EnginePower", typeof(string));
            itemFiscalCodeDataTable.Columns.Add("CylinderCapacity", typeof(string));
            itemFiscalCodeDataTable.Columns.Add("WeightLiquid", typeof(string));
            itemFiscalCodeDataTable.Columns.Add("WeightGross", typeof(string));
            itemFiscalCodeDataTable.Columns.Add("MaximumTractionCapacity", typeof(string));
            itemFiscalCodeDataTable.Columns.Add("LengthBetweenAxis", typeof(string));
            itemFiscalCodeDataTable.Columns.Add("VehicleMaximumCapacity", typeof(int));
            itemFiscalCodeDataTable.Columns.Add("VehicleFuellTypeID", typeof(int));
            //rows
            if (itemFiscalCode != null)
            {
                foreach (Models.Catalog.ItemFiscalCode item in itemFiscalCode)
                {
                    // Every column is written for every element, so fields unrelated to a given
                    // code type are still sent, with whatever values the model holds.
                    itemFiscalCodeDataTable.Rows.Add(
                        item.ItemFiscalCodeType.ItemFiscalCodeTypeID,
                        item.AnvisaCode,
                        item.AnvisaExemptionMotive,
                        item.MaxSaleValue,
                        item.WeaponType,
                        item.WeaponDescription,
                        item.ANPProductCode,
                        item.ANPProductDescription,
                        item.GLPPercentage,
                        item.NationalNaturalGasPercentage,
                        item.ImportedNaturalGasPercentage,
                        item.StartingValue,
                        item.BiodieselBlend,
                        item.VehicleTypeID,
                        item.VehicleSpecieID,
                        item.EnginePower,
                        item.CylinderCapacity,
                        item.WeightLiquid,
                        item.WeightGross,
                        item.MaximumTractionCapacity,
                        item.LengthBetweenAxis,
                        item.VehicleMaximumCapacity,
                        item.VehicleFuellTypeID
                        );
                }
            }

            return itemFiscalCodeDataTable;
        }

        /// <summary>
        /// Builds four columns per fuel origin: the ID, the import indicator, the origin UF and its
        /// percentage. A null list yields an empty table.
        /// </summary>
        private DataTable CreateItemFuelOriginParameter(List<Models.Fiscal.ItemFuelOrigin> itemFuelOriginList)
        {
            //object
            DataTable dataTable = new DataTable();
            //columns
            dataTable.Columns.Add("ItemFuelOriginID", typeof(int));
            dataTable.Columns.Add("ImportIndicator", typeof(int));
            dataTable.Columns.Add("UFOrigin", typeof(string));
            dataTable.Columns.Add("UFPercentageOriginating", typeof(decimal));

            //rows
            if (itemFuelOriginList != null)
            {
                foreach (Models.Fiscal.ItemFuelOrigin itemFuelOrigin in itemFuelOriginList)
                {
                    dataTable.Rows.Add(
                        itemFuelOrigin.ItemFuelOriginID,
                        itemFuelOrigin.ImportIndicator,
                        itemFuelOrigin.UFOrigin,
                        itemFuelOrigin.UFPercentageOriginating);
                }
            }
            return dataTable;
        }
    }
}
