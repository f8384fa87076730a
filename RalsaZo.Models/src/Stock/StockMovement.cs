/*
 * Describes one stock movement: its type, date, input/output factor and totals, optional links to
 * a sale order, purchase order, coupon, inventory and origin and destination locations, invoice
 * details, reason and person, plus franchising and parent-movement IDs. Navigation properties hold
 * the related objects beside the matching ID fields, and nothing in this class keeps the two in
 * sync.
 */
using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Stock
{
    public class StockMovement
    {
        public int StockMovementID { get; set; }

        public int StockMovementTypeID { get; set; }

        public DateTime MovementDate { get; set; }

        /// <summary>
        /// Plain int, with no range enforced in this class.
        /// </summary>
        public int InputOutputFactor { get; set; }

        public decimal? TotalItemAmount { get; set; }

        public decimal? TotalItemValue { get; set; }

        public int? SaleOrderID { get; set; }

        public int? PurchaseOrderID { get; set; }

        public int? CouponID { get; set; }

        public int? StockLocationOriginID { get; set; }

        public int? StockLocationDestinationID { get; set; }

        public int? StockInventoryID { get; set; }

        public int? InvoiceNumber { get; set; }

        public string InvoiceSerieNumber { get; set; }

        public DateTime? InvoiceEmissionDate { get; set; }

        public decimal? InvoiceAditionalValue { get; set; }

        public string AditionalInformation { get; set; }

        public string MovementReason { get; set; }

        public bool LossAndBreakdown { get; set; }

        public int? PersonID { get; set; }

        public string PersonName { get; set; }

        public bool IsReadOnly { get; set; }

        public int MovementReasonID { get; set; }
        
        /// <summary>
        /// These three IDs are non-nullable, so an unset franchising or parent reference reads as
        /// zero rather than null, unlike the nullable order and location IDs.
        /// </summary>
        public int FranchisingInstallID { get; set; }

        public int StockMovementFranchisingOriginID { get; set; }

        public bool IsConsign { get; set; }

        public bool IsComposite { get; set; }
        
        public int StockMovementParentID { get; set; }

        // nav properties

        public StockMovementInvoice StockMovementInvoice { get; set; }

        public StockLocation StockLocationOrigin { get; set; }

        public StockLocation StockLocationDestination { get; set; }

        /// <summary>
        /// Not initialized in this class, so it is null until assigned.
        /// </summary>
        public List<StockMovementItem> StockMovementItemList { get; set; }

        public PurchaseOrderQuery PurchaseOrder { get; set; }

        public SaleOrderQuery SaleOrder { get; set; }

        public CouponQuery Coupon { get; set; }

        public StockInventory Inventory { get; set; }

        public StockMovementReason Reason { get; set; }
    }
}
