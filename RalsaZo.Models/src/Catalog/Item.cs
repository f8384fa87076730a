/*
 * Holds one catalog item as a plain data object implementing the ERP item interface, with pricing,
 * stock, fiscal, e-commerce, marketplace, POS and social-platform fields. Most references appear
 * twice, as an ID beside an object of the referenced type. The aliases fix which Category,
 * Subcategory, Tag and ItemUnit types those members and the interface arguments use. No property
 * has logic, so this class never keeps an ID and its matching object in step. The only behavior is
 * HasMoveStock, which adjusts InStock and returns the same instance.
 */
using Category = RalsaZo.Models.Sync.Category;
using Subcategory = RalsaZo.Models.Sync.SubCategory;
using Tag = RalsaZo.Models.Sync.Tag;
using ItemUnit = RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit;
namespace RalsaZo.Models.Catalog
{
    #region Usings
    using RalsaZo.Models.Configuration;
    using RalsaZo.Models.Ecommerce;
    using RalsaZo.Models.Stock;
    using RalsaZo.Models.Tax;
    using System.Collections.Generic;
    #endregion
    /// <summary>
    /// The interface takes ItemUnit in two argument positions, and the class exposes two members of
    /// that type: ItemUnit and FragmentationItemUnit.
    /// </summary>
    public class Item : RalsaZo.Erp.Interfaces.IItem<ItemUnit, Subcategory, EcommerceCategory, EcommerceSubcategory, Brand, ItemUnit, Ncm, TaxItemType, Cest, TaxCfop, Tag, PosButton, Category>
    {
        #region Propirties
        public int ItemID { get; set; }

        /// <summary>
        /// ItemUnitID is a non-nullable int, so it always holds a value (0 by default). BrandID,
        /// CategoryID and SubcategoryID below are nullable and can be absent.
        /// </summary>
        public int ItemUnitID { get; set; }

        public int? BrandID { get; set; }

        public int ItemTypeID { get; set; }

        public int? CategoryID { get; set; }

        public int? SubcategoryID { get; set; }

        public string RalsaZoName { get; set; }

        public string Name { get; set; }

        public string BarCode { get; set; }

        public bool InBalance { get; set; }

        public string BalanceCode { get; set; }

        public string Model { get; set; }

        /// <summary>
        /// Cost is stored as given; nothing here recomputes it when CostCalculatedByComposition is
        /// true or when ItemCompositeList changes.
        /// </summary>
        public decimal Cost { get; set; }

        public bool CostCalculatedByComposition { get; set; }

        public decimal SaleValue { get; set; }

        /// <summary>
        /// SaleValue and SaleValueWithoutDiscount are independent fields. This class never derives
        /// one from the other, and the same holds for the wholesale, fragmentation and e-commerce
        /// price pairs.
        /// </summary>
        public decimal SaleValueWithoutDiscount { get; set; }

        public bool IsActive { get; set; }

        public bool IsService { get; set; }

        public bool IsKit { get; set; }

        public long TsControl { get; set; }

        public bool IsTip { get; set; }

        public decimal WholesaleValue { get; set; }

        public decimal WholeSaleValueWithoutDiscount { get; set; }

        public decimal WholesaleAmount { get; set; }

        public string InternalCode { get; set; }

        public bool HasCompositeParent { get; set; }

        public int InItemType { get; set; }

        public bool InStock { get; set; }

        /// <summary>
        /// MovesStock affects InStock only through HasMoveStock; setting it alone leaves InStock
        /// unchanged.
        /// </summary>
        public bool MovesStock { get; set; }

        public bool InGrid { get; set; }

        /// <summary>
        /// ItemGridID is a plain int, so it reads 0 rather than null when no grid is set.
        /// </summary>
        public int ItemGridID { get; set; }

        public decimal StockMinimum { get; set; }

        public decimal StockCurrent { get; set; }

        public bool InNf { get; set; }

        public int? nItemImported { get; set; }

        public int? TaxItemTypeID { get; set; }

        public int? NcmID { get; set; }

        public string NcmName { get; set; }

        public int? CstID { get; set; }

        public int? CestID { get; set; }

        /// <summary>
        /// ItemFiscalCodeType is a list and ItemFiscalCode a single object; both start null.
        /// </summary>
        public List<ItemFiscalCodeType> ItemFiscalCodeType { get; set; }

        public ItemFiscalCode ItemFiscalCode { get; set; }

        public bool InComposite { get; set; }

        public bool InMoveStockComposite { get; set; }

        public bool InFragmentation { get; set; }

        public int? FragmentationItemUnitID { get; set; }

        /// <summary>
        /// The fragmentation fields are all nullable and default to null. FragmentationItemUnitID
        /// pairs with the FragmentationItemUnit object further down.
        /// </summary>
        public decimal? FragmentationQuantity { get; set; }

        public decimal? FragmentationValue { get; set; }

        public decimal? FragmentationValueWithoutDiscount { get; set; }

        public decimal? FragmentationStockCurrent { get; set; }

        public decimal? HalfValue { get; set; }

        public decimal? ThirdValue { get; set; }

        public decimal? QuarterValue { get; set; }

        public bool InEcommerce { get; set; }

        public int? EcommerceCategoryID { get; set; }

        public int? EcommerceSubcategoryID { get; set; }

        public string EcommerceName { get; set; }

        public decimal EcommerceListPrice { get; set; }

        public decimal EcommerceSaleValue { get; set; }

        public bool EcommerceInHomeDestak { get; set; }

        public bool InSpecialDimensions { get; set; }

        public decimal GrossWeith { get; set; }

        public decimal Heigth { get; set; }

        public decimal Width { get; set; }

        public decimal Length { get; set; }

        public string Description { get; set; }

        public string Warranty { get; set; }

        public string Specification { get; set; }

        public string IncludedItens { get; set; }

        public decimal MarketplacePrice { get; set; }

        public bool MarketplaceActive { get; set; }

        public bool MarketplacePublished { get; set; }

        public bool MarketplaceApproved { get; set; }

        public int? MarketplaceSubcategoryID { get; set; }

        /// <summary>
        /// No constructor or initializer in this class assigns the list properties.
        /// ItemCompositeList, ItemImageList, ItemGridList, StockQueryLocationList, Tags and the POS
        /// tag lists are therefore null on a new Item until a caller sets them.
        /// </summary>
        public List<ItemComposite> ItemCompositeList { get; set; }

        public List<ItemImage> ItemImageList { get; set; }

        public List<ItemGrid> ItemGridList { get; set; }

        public List<StockQueryLocation> StockQueryLocationList { get; set; }

        public ItemUnit ItemUnit { get; set; }

        public Subcategory Subcategory { get; set; }

        public EcommerceCategory EcommerceCategory { get; set; }

        public EcommerceSubcategory EcommerceSubcategory { get; set; }

        public Brand Brand { get; set; }

        public ItemUnit FragmentationItemUnit { get; set; }

        public Ncm Ncm { get; set; }

        public TaxItemType TaxItemType { get; set; }

        public Cest Cest { get; set; }

        public TaxCfop Cfop { get; set; }

        public List<Tag> Tags { get; set; }

        public PosButton ItemPosButton { get; set; }

        public Category Category { get; set; }

        public bool CombinedActive { get; set; }

        public int CombinedQuantityMin { get; set; }

        public int CombinedQuantityMax { get; set; }

        public int CombinedTypeCalculation { get; set; }

        public List<PosAdditionalTag> PosAdditionalItemTags { get; set; }

        public List<PosCombinedTag> PosCombinedItemTags { get; set; }
        public bool IsControlledSale { get; set; }
        /// <summary>
        /// MaxSaleValue is nullable, so null stays distinct from a limit of zero.
        /// </summary>
        public decimal? MaxSaleValue { get; set; }
        public string AnvisaCode { get; set; }
        public string IntegrationCode { get; set; }
        public bool InFuelItem { get; set; }

        /// <summary>
        /// Indica se o item está ativo para integração com o Facebook
        /// </summary>
        public bool FacebookIsFacebookActive { get; set; }

        /// <summary>
        /// Indica se o item está ativo para integração com o Instagram
        /// </summary>
        public bool FacebookIsInstagramActive { get; set; }

        /// <summary>
        /// Identificador da marca para cadastro na plataforma
        /// </summary>
        public int FacebookBrandID { get; set; }

        /// <summary>
        /// Identificador da categoria para cadastro na plataforma
        /// </summary>
        public int? FacebookCategoryID { get; set; }

        /// <summary>
        /// Identificador da subcategoria para cadastro na plataforma
        /// </summary>
        public int? FacebookSubcategoryID { get; set; }

        /// <summary>
        /// Identificador da condição para cadastro na plataforma
        /// </summary>
        public int FacebookConditionID { get; set; }



        #endregion Propirties

        #region Methods
        /// <summary>
        /// Makes InStock true whenever MovesStock is true, without ever clearing it. InStock false
        /// with MovesStock true gives true; InStock false with MovesStock false stays false;
        /// InStock true stays true whatever MovesStock holds.
        /// </summary>
        public Item HasMoveStock()
        {
            if (!InStock)
                InStock = MovesStock;
            // Returns the same instance rather than a copy, so the call can be chained.
            return this;
        }

        #endregion Methods
    }
}
