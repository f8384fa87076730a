using System;

using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Sale
{

    /// <summary>
    /// A promotion rule for an item; which parameter groups apply depends on PromotionType.
    /// </summary>
    public class Promotion
    {
        public PromotionTypeEnum PromotionType { get; set; }

        public int PromotionID { get; set; }

        public int ItemAmount { get; set; }

        public int ItemID { get; set; }

        /// <summary>
        /// Holds the promotion's benefit amount; how it is read depends on the promotion type.
        /// </summary>
        public decimal Benefit { get; set; }

        //Parametros específicos da promoção "Leve X pague Y"

        public int? TargetItemID { get; set; }

        /// <summary>
        /// Used with TargetItemID; TargetItemID is nullable, so it can stay null when the target is
        /// the item itself.
        /// </summary>
        public bool IsSameItem { get; set; }



        //Parametros específicos da promoção "De X por Y Reais"

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        /// <summary>
        /// StartTime and EndTime are DateTime values that hold a time window.
        /// </summary>
        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }



        public bool IsActive { get; set; }

        //Modelos complementares

        public Item Item { get; set; }

        public Item TargetItem { get; set; }

    }
}
