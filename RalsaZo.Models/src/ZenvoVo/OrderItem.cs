/*
 * Flattens four kinds of document line (sale order, POS coupon, fiscal invoice and work order
 * items) into one OrderItem shape through explicit cast operators, so later code can read
 * quantity, price, discount, naming and tax fields the same way whatever the source. Each cast
 * copies the line's own keys and money values. When the line carries a catalog Item, the cast then
 * pulls the display name, barcode, unit and tax codes from that Item and its related records. The
 * Item object is shared with the source line rather than copied, so name writes made during a cast
 * are visible through the source too. Only the invoice cast fills the CFOP, regulatory, fuel,
 * batch, weapon, vehicle, import and construction fields. The ItemGrid alias pins that name to the
 * Catalog type among the imported namespaces.
 */
using ItemGrid = RalsaZo.Models.Catalog.ItemGrid;
namespace RalsaZo.Models.ZenvoVo
{
    using System.Collections.Generic;

    using Models.Catalog;
    using Models.Fiscal;
    using Models.Pos;
    using Models.Sale;
    using Models.WorkOrder;

    public class OrderItem
    {
        /// <summary>
        /// OrderItemID and OrderID take the source line's own key and its parent document's key
        /// (sale order, coupon, invoice or work order), so their meaning depends on which cast
        /// built the object.
        /// </summary>
        public long OrderItemID { get; set; }
        public long OrderID { get; set; }
        /// <summary>
        /// Amount, Value, Discount, DiscountPercentage and Total are stored as double. The sale,
        /// coupon and work order casts convert the source values with explicit (double) casts; the
        /// invoice cast does so only for DiscountPercentage.
        /// </summary>
        public double Amount { get; set; }
        public double Value { get; set; }
        public double Discount { get; set; }
        public double DiscountPercentage { get; set; }
        public double Total { get; set; }
        public int ItemID { get; set; }
        public int ItemGridID { get; set; }
        public string BarCode { get; set; }
        public string GTIN { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The sale, coupon and work order casts store 1 or 0 here from the Item's boolean flag,
        /// and leave it null when the source has no Item. The invoice cast copies the line's own
        /// value.
        /// </summary>
        public int? IsService { get; set; }
        public int? ItemUnitID { get; set; }
        public string ItemUnitCode { get; set; }
        public string ItemUnitName { get; set; }
        public int? CstDigit { get; set; }
        public int? TaxItemTypeID { get; set; }
        public string TaxItemTypeName { get; set; }
        public string NcmCode { get; set; }
        public int? NcmID { get; set; }
        /// <summary>
        /// Non-nullable, so it reads 0 whenever the cast found no Ncm record to copy from.
        /// </summary>
        public int NcmException { get; set; }
        public int? CestID { get; set; }
        public string CestCode { get; set; }
        /// <summary>
        /// Set only by the invoice cast; sale, coupon and work order lines leave the CFOP fields
        /// null.
        /// </summary>
        public int? TaxCfopID { get; set; }
        public string TaxCfopCode { get; set; }
        public bool IsCfopSale { get; set; }
        public string PurchaseOrderNumber { get; set; }
        public int? PurchaseOrderItemNumber { get; set; }
        public double? Insurance { get; set; }
        public string InternalCode { get; set; }
        public bool IsReturnCFOP { get; set; }
        public bool IsCfopST { get; set; }
        /// <summary>
        /// Set only by the coupon cast, and only when the coupon line has an Item; otherwise null.
        /// </summary>
        public bool? IsTip { get; set; }
        public double? IPIDev { get; set; }
        public int QtditemIpiDev { get; set; }
        /// <summary>
        /// Holds the same Item instance as the source line, so changes made through it also change
        /// the source line's Item. The Name overwrite in the sale and work order casts is one such
        /// change.
        /// </summary>
        public Item Item { get; set; }
        /// <summary>
        /// Set by the sale and coupon casts. The invoice cast copies only ItemGridID, though it
        /// still uses the source grid's name for the display name. The work order cast sets
        /// neither.
        /// </summary>
        public ItemGrid ItemGrid { get; set; }
        public int? FiscalProductCode { get; set; }
        public string BenefitCode { get; set; }
        public List<InvoiceItemBatchInfo> BacthInfo { get; set; }
        public string AnvisaCode { get; set; }
        public string AnvisaExemptionMotive { get; set; }
        public decimal? MaxSaleValue { get; set; }
        public List<InvoiceItemWeaponInfo> WeaponInfo { get; set; }
        public int? WeaponType { get; set; }
        public string WeaponDescription { get; set; }
        public InvoiceItemVehicleInfo VehicleInfo { get; set; }
        public string ANPProductCode { get; set; }
        public string ANPProductDescription { get; set; }
        public double? GLPPercentage { get; set; }
        public double? NationalNaturalGasPercentage { get; set; }
        public double? ImportedNaturalGasPercentage { get; set; }
        public double? StartingValue { get; set; }
        public double? BiodieselBlend { get; set; }
        public int? ImportIndicator { get; set; }
        public string UFOrigin { get; set; }
        public double? UFPercentageOriginating { get; set; }
        public List<ItemFuelOrigin> ItemFuelOrigins { get; set; }
        public string AuthorizationCode { get; set; }
        public double? QuantityFuelBilled { get; set; }
        public string ConsumptionUF { get; set; }
        public List<InvoiceItemImport> ItemImport { get; set; }
        public decimal? Heigth { get; set; }
        public decimal? Length { get; set; }
        public decimal? Width { get; set; }
        public string ConstructionCode { get; set; }
        public string ArtCode { get; set; }
        public string CeiNumber { get; set; }
        public string RegistrationCode { get; set; }
        public string EncapsulationNFCode { get; set; }

        /// <summary>
        /// Builds an OrderItem from a sale order line. Keys, money values, unit ID, grid and GTIN
        /// come straight from the line; everything descriptive comes from the linked Item, and only
        /// when one is present.
        /// </summary>
        public static explicit operator OrderItem(RalsaZo.Models.Sale.SaleOrderItem item)
        {
            OrderItem itemInfo = new OrderItem()
            {

                OrderItemID = item.SaleOrderItemID,
                OrderID = item.SaleOrderID,
                Amount = (double)item.Amount,
                Value = (double)item.Value,
                Discount = (double)item.Discount,
                DiscountPercentage = (double)item.DiscountPercentage,
                Total = (double)item.Total,
                ItemID = item.ItemID,
                ItemUnitID = item.ItemUnitID,
                ItemGrid = item.ItemGrid,
                ItemGridID = item.ItemGridID,
                GTIN = item.GTIN
            };
            // With no Item, the result keeps only the initializer values. Name, BarCode,
            // IsService, unit name and code and all tax fields stay null or zero, even when
            // item.ItemUnit is set, because the unit lookup sits inside this block.
            if (item.Item != null)
            {
                itemInfo.Item = item.Item;
                itemInfo.BarCode = item.Item.BarCode;
                // A non-empty line-level Name overrides the catalog name. An empty string counts
                // as absent, so the name falls back to Item.Name.
                itemInfo.Name = string.IsNullOrEmpty(item.Name) ? item.Item.Name : item.Name;
                // Appends the grid name after a space when there is one; for example, name "Shirt"
                // with grid "Blue M" gives "Shirt Blue M". An empty or missing grid name leaves
                // the name unchanged.
                if (item.ItemGrid != null && !string.IsNullOrEmpty(item.ItemGrid.Name))
                {
                    itemInfo.Name = itemInfo.Name + " " + item.ItemGrid.Name;
                }
                // Writes the chosen name, without the grid suffix, into the shared Item, so that
                // Item reports the line's name instead of its catalog name wherever it is read
                // afterwards.
                itemInfo.Item.Name = string.IsNullOrEmpty(item.Name) ? item.Item.Name : item.Name; //Para o serviço da nota fiscal ele usa o nome do item
                itemInfo.IsService = item.Item.IsService ? 1 : 0;
                if (item.ItemUnit != null)
                {
                    itemInfo.ItemUnitName = item.ItemUnit.Name;
                    itemInfo.ItemUnitCode = item.ItemUnit.Code;
                }
                // CST, tax type and CEST ID come from the catalog Item here, whereas the invoice
                // cast takes CstDigit from the invoice line itself.
                itemInfo.CstDigit = item.Item.CstID;
                itemInfo.TaxItemTypeID = item.Item.TaxItemTypeID;
                if (item.Item.TaxItemType != null)
                {
                    itemInfo.TaxItemTypeName = item.Item.TaxItemType.Name;
                }
                if (item.Item.Ncm != null)
                {
                    itemInfo.NcmID = item.Item.Ncm.NcmID;
                    itemInfo.NcmCode = item.Item.Ncm.NcmCode;
                    itemInfo.NcmException = item.Item.Ncm.Exception;
                }
                itemInfo.CestID = item.Item.CestID;
                if (item.Item.Cest != null)
                {
                    itemInfo.CestCode = item.Item.Cest.CestCode;
                }
            }
            return itemInfo;
        }

        /// <summary>
        /// Builds an OrderItem from a POS coupon line. Unlike the sale cast, it copies the unit
        /// name and code, ItemID and grid even when the line has no Item, and it does not use a
        /// line-level name or GTIN.
        /// </summary>
        public static explicit operator OrderItem(RalsaZo.Models.Pos.CouponItem item)
        {
            OrderItem itemInfo = new OrderItem()
            {

                OrderItemID = item.CouponItemID,
                OrderID = item.CouponID,
                Amount = (double)item.Amount,
                Value = (double)item.Value,
                Discount = (double)item.Discount,
                DiscountPercentage = (double)item.DiscountPercentage,
                Total = (double)item.Total,
                ItemUnitID = item.ItemUnitID
            };
            if (item.ItemUnit != null)
            {
                itemInfo.ItemUnitName = item.ItemUnit.Name;
                itemInfo.ItemUnitCode = item.ItemUnit.Code;
            }
            itemInfo.ItemID = item.ItemID;
            itemInfo.ItemGrid = item.ItemGrid;
            itemInfo.ItemGridID = item.ItemGridID;
            if (item.Item != null)
            {
                itemInfo.Item = item.Item;
                // GTIN is taken from the Item's barcode, so GTIN and BarCode end up equal for
                // coupon lines.
                itemInfo.GTIN = item.Item.BarCode;
                itemInfo.BarCode = item.Item.BarCode;
                // No line-level name override exists here. The display name is the catalog name,
                // plus the grid suffix when present.
                itemInfo.Name = item.Item.Name;
                if (item.ItemGrid != null && !string.IsNullOrEmpty(item.ItemGrid.Name))
                {
                    itemInfo.Name = itemInfo.Name + " " + item.ItemGrid.Name;
                }
                // The shared Item keeps the name without the grid suffix, as in the sale and work
                // order casts.
                itemInfo.Item.Name = item.Item.Name; //Para o serviço da nota fiscal ele usa o nome do item
                itemInfo.IsService = item.Item.IsService ? 1 : 0;
                itemInfo.TaxItemTypeID = item.Item.TaxItemTypeID;
                if (item.Item.TaxItemType != null)
                {
                    itemInfo.TaxItemTypeName = item.Item.TaxItemType.Name;
                }
                itemInfo.CstDigit = item.Item.CstID;
                if (item.Item.Ncm != null)
                {
                    itemInfo.NcmCode = item.Item.Ncm.NcmCode;
                    itemInfo.NcmException = item.Item.Ncm.Exception;
                    // NcmID is read from the Item's own key rather than from the Ncm record, and
                    // only when that record is loaded. Without the record, NcmID stays null even
                    // if Item.NcmID has a value.
                    itemInfo.NcmID = item.Item.NcmID;
                }
                itemInfo.CestID = item.Item.CestID;
                if (item.Item.Cest != null)
                {
                    itemInfo.CestCode = item.Item.Cest.CestCode;
                }
                // IsTip is copied only inside this block, so a coupon line without an Item yields
                // null here.
                itemInfo.IsTip = item.IsTip;

            }
            return itemInfo;
        }

        /// <summary>
        /// Builds an OrderItem from a fiscal invoice line, which carries its own tax data. NCM,
        /// CEST, CFOP, CST and the service flag come from the line, not the catalog Item, and most
        /// regulatory fields are copied across one to one.
        /// </summary>
        public static explicit operator OrderItem(RalsaZo.Models.Fiscal.InvoiceItem item)
        {
            OrderItem itemInfo = new OrderItem();
            itemInfo.OrderItemID = item.InvoiceItemID;
            itemInfo.OrderID = item.InvoiceID;
            itemInfo.Amount = item.Amount;
            itemInfo.Value = item.Value;
            itemInfo.Discount = item.Discount;
            // Only DiscountPercentage needs a conversion to double here; the other money fields
            // are assigned directly.
            itemInfo.DiscountPercentage = (double)item.DiscountPercentage;
            itemInfo.Total = item.Total;
            itemInfo.IsService = item.IsService;
            itemInfo.NcmCode = item.NcmCode;
            itemInfo.NcmException = item.NcmExCode;
            itemInfo.NcmID = item.NcmID;
            itemInfo.CestID = item.CestCodeID;
            itemInfo.CestCode = item.CestCode;
            itemInfo.TaxCfopID = item.TaxCfopID;
            itemInfo.TaxCfopCode = item.TaxCfopCode;
            // Requires IsCfopSale to hold a value. Reading Value on an empty nullable throws
            // InvalidOperationException, which aborts the cast.
            itemInfo.IsCfopSale = item.IsCfopSale.Value;
            itemInfo.PurchaseOrderNumber = item.PurchaseOrderNumber;
            itemInfo.PurchaseOrderItemNumber = item.PurchaseOrderItemNumber;
            itemInfo.Insurance = item.Insurance;
            itemInfo.ItemUnitID = item.ItemUnitID;
            if (item.ItemUnit != null)
            {
                itemInfo.ItemUnitName = item.ItemUnit.Name;
                itemInfo.ItemUnitCode = item.ItemUnit.Code;
            }
            itemInfo.ItemID = item.ItemID;
            // ItemGridID is copied but the ItemGrid object is not, so the result's ItemGrid stays
            // null even though the grid name is used below.
            itemInfo.ItemGridID = item.ItemGridID;
            itemInfo.GTIN = item.GTIN;
            if (item.Item != null)
            {
                itemInfo.Item = item.Item;
                itemInfo.BarCode = item.Item.BarCode;
                // Same override as the sale cast with the test inverted: a non-empty invoice line
                // name wins, otherwise the catalog name is used. Unlike the sale and work order
                // casts, this cast does not overwrite the shared Item's Name.
                itemInfo.Name = !string.IsNullOrEmpty(item.Name) ? item.Name : item.Item.Name;
                if (item.ItemGrid != null && !string.IsNullOrEmpty(item.ItemGrid.Name))
                {
                    itemInfo.Name = itemInfo.Name + " " + item.ItemGrid.Name;
                }
                itemInfo.Item.FragmentationItemUnitID = item.Item.FragmentationItemUnitID;
                itemInfo.Item.FragmentationQuantity = item.Item.FragmentationQuantity;
                itemInfo.Item.ItemCompositeList = item.Item.ItemCompositeList;
                itemInfo.Item.InMoveStockComposite = item.Item.InMoveStockComposite;
                // Only this assignment and the tax type ones depend on an Item being present. With
                // no Item, CstDigit stays null even if the invoice line has a value.
                itemInfo.CstDigit = item.CstDigit;
                itemInfo.TaxItemTypeID = item.Item.TaxItemTypeID;
                if (item.Item.TaxItemType != null)
                {
                    itemInfo.TaxItemTypeName = item.Item.TaxItemType.Name;
                }
            }
            // These fields are copied whether or not the line has an Item.
            itemInfo.InternalCode = item.InternalCode;
            itemInfo.IsReturnCFOP = item.IsReturnCFOP;
            itemInfo.IsCfopST = item.IsCfopST;
            itemInfo.IPIDev = item.IPIDev;
            itemInfo.QtditemIpiDev = item.QtditemIpiDev;
            itemInfo.AnvisaCode = item.AnvisaCode;
            itemInfo.AnvisaExemptionMotive = item.AnvisaExemptionMotive;
            itemInfo.MaxSaleValue = item.MaxSaleValue;
            itemInfo.WeaponType = item.WeaponType;
            itemInfo.WeaponDescription = item.WeaponDescription;
            itemInfo.ANPProductCode = item.ANPProductCode;
            itemInfo.ANPProductDescription = item.ANPProductDescription;
            itemInfo.GLPPercentage = item.GLPPercentage;
            itemInfo.NationalNaturalGasPercentage = item.NationalNaturalGasPercentage;
            itemInfo.ImportedNaturalGasPercentage = item.ImportedNaturalGasPercentage;
            itemInfo.StartingValue = item.StartingValue;
            itemInfo.BiodieselBlend = item.BiodieselBlend;
            itemInfo.ItemFuelOrigins = item.ItemFuelOrigins;
            itemInfo.AuthorizationCode = item.AuthorizationCode;
            itemInfo.QuantityFuelBilled = item.QuantityFuelBilled;
            itemInfo.ConsumptionUF = item.ConsumptionUF;

            // The lists and the vehicle info object are assigned by reference, so the OrderItem
            // and the invoice line share them. Adding to or clearing one of these lists changes
            // the other.
            itemInfo.BacthInfo = item.BacthInfo;
            itemInfo.WeaponInfo = item.WeaponInfo;
            itemInfo.VehicleInfo = item.VehicleInfo;
            itemInfo.ItemImport = item.ItemImport;
            itemInfo.Heigth = item.Heigth;
            itemInfo.Length = item.Length;
            itemInfo.Width = item.Width;
            itemInfo.ConstructionCode = item.ConstructionCode;
            itemInfo.ArtCode = item.ArtCode;
            itemInfo.CeiNumber = item.CeiNumber;
            itemInfo.RegistrationCode = item.RegistrationCode;
            itemInfo.EncapsulationNFCode = item.EncapsulationNFCode;

            return itemInfo;
        }

        /// <summary>
        /// Builds an OrderItem from a work order line the same way as the sale cast, except that no
        /// grid is carried. ItemGrid and ItemGridID keep their defaults, and the name gets no grid
        /// suffix.
        /// </summary>
        public static explicit operator OrderItem(RalsaZo.Models.WorkOrder.WorkOrderItem item)
        {
            OrderItem itemInfo = new OrderItem()
            {

                OrderItemID = item.WorkOrderItemID,
                OrderID = item.WorkOrderID,
                Amount = (double)item.Amount,
                Value = (double)item.Value,
                Discount = (double)item.Discount,
                DiscountPercentage = (double)item.DiscountPercentage,
                Total = (double)item.Total,
                ItemID = item.ItemID,
                ItemUnitID = item.ItemUnitID,
                GTIN = item.GTIN
            };
            if (item.Item != null)
            {
                itemInfo.Item = item.Item;
                itemInfo.BarCode = item.Item.BarCode;
                // A non-empty line name overrides the catalog name. The next line also writes this
                // value into the shared Item, so the source line's Item sees the change.
                itemInfo.Name = string.IsNullOrEmpty(item.Name) ? item.Item.Name : item.Name;
                itemInfo.Item.Name = string.IsNullOrEmpty(item.Name) ? item.Item.Name : item.Name;
                itemInfo.IsService = item.Item.IsService ? 1 : 0;
                // As in the sale cast, the unit name and code are read only when an Item is
                // present.
                if (item.ItemUnit != null)
                {
                    itemInfo.ItemUnitName = item.ItemUnit.Name;
                    itemInfo.ItemUnitCode = item.ItemUnit.Code;
                }
                itemInfo.CstDigit = item.Item.CstID;
                itemInfo.TaxItemTypeID = item.Item.TaxItemTypeID;
                if (item.Item.TaxItemType != null)
                {
                    itemInfo.TaxItemTypeName = item.Item.TaxItemType.Name;
                }
                if (item.Item.Ncm != null)
                {
                    itemInfo.NcmID = item.Item.Ncm.NcmID;
                    itemInfo.NcmCode = item.Item.Ncm.NcmCode;
                    itemInfo.NcmException = item.Item.Ncm.Exception;
                }
                itemInfo.CestID = item.Item.CestID;
                if (item.Item.Cest != null)
                {
                    itemInfo.CestCode = item.Item.Cest.CestCode;
                }
            }
            return itemInfo;
        }
    }
}
