/*
 * Describes one line of a sale order. It holds identifiers linking the line to its order, item,
 * grid and unit, plus quantities delivered and returned, pricing and discount figures, and
 * optional Item, ItemGrid and ItemUnit objects. It also carries fragmentation, batch and expiry
 * data and consignment stock locations. It is a plain holder with no logic, so totals are not
 * recalculated when their inputs change.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Sale
{
    public class SaleOrderItem
    {
        public int SaleOrderItemID { get; set; }

        public int SaleOrderID { get; set; }

        public int ItemID { get; set; }

        public int ItemGridID { get; set; }

        public int ItemUnitID { get; set; }

        public string Name { get; set; }

        public decimal Amount { get; set; }

        public decimal Delivered { get; set; }

        public decimal Returned { get; set; }

        public DateTime? ReturnDate { get; set; }

        public decimal ReturnValue { get; set; }

        public decimal Value { get; set; }

        public decimal Discount { get; set; }

        public decimal Subtotal { get; set; }

        public decimal Total { get; set; }

        public decimal DiscountPercentage { get; set; }

        /// <summary>
        /// ApplyDiscountPercentage is a flag kept beside Discount and DiscountPercentage; this
        /// class does not use it to choose between them.
        /// </summary>
        public bool ApplyDiscountPercentage { get; set; }

        public decimal Cost { get; set; }

        public string GTIN { get; set; }

        public RalsaZo.Models.Catalog.Item Item { get; set; }

        public RalsaZo.Models.Catalog.ItemGrid ItemGrid { get; set; }

        public RalsaZo.InvoiceIssuer.Models.Fiscal.ItemUnit ItemUnit { get; set; }

        public bool InFragmentation { get; set; }

        public decimal FragmentationValue { get; set; }

        public decimal FragmentationQuantity { get; set; }

        public int FragmentationItemID { get; set; }

        public int? NItemImported { get; set; }

        public bool InStock { get; set; }

        public bool InGift { get; set; }

        public string Batch { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public DateTime? ManufactureDate { get; set; }

        public string Observation { get; set; }

        public int Order { get; set; }

        public bool HasWarnings { get; set; }

        public bool InMoveStockComposite { get; set; }

        public int? saleOrderItemEccomerceID { get; set; }
        
        public RalsaZo.Models.B2cIntegration.B2cSaleOrderItem B2cSaleOrderItem { get; set; }

        public int ConsignedStockLocationIdSource { get; set; }

        public int ConsignedStockLocationIdDestination { get; set; }

        /// <summary>
        /// Source and destination location identifiers are int, while the position identifiers are
        /// nullable, so only positions can be left explicitly unset.
        /// </summary>
        public int? ConsignedStockPositionIdSource { get; set; }

        public int? ConsignedStockPositionIdDestination { get; set; }

        /// <summary>
        /// stockLocationList has no initializer and is null until assigned.
        /// </summary>
        public List<Models.Stock.StockLocation> stockLocationList { get; set; }

    }//SaleOrderItem
}//RalsaZo.Models.Sale
