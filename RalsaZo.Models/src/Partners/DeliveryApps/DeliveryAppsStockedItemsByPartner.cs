/*
 * Holds the stock and price fields of DeliveryAppsStockBalanceUpdateByMovementId without
 * PartnerId. It adds a RowNumber int, a TotalRows string, and IsPriceChanged, IsLinked and
 * IsMatched flags.
 */
namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsStockedItemsByPartner
    {
        public int ItemID { get; set; }
        public int DeliveryAppsItemID { get; set; }
        public string Name { get; set; }
        public string CodeBar { get; set; }
        public decimal AmountAvailable { get; set; }
        public decimal MinimumStock { get; set; }
        public decimal ItemValue { get; set; }
        public decimal PromotionValue { get; set; }
        public decimal ItemUnitValue { get; set; }
        public decimal WholesaleValue { get; set; }
        public decimal WholesaleAmount { get; set; }
        public string UnitCode { get; set; }
        public int RowNumber { get; set; }
        public string ExternalCode { get; set; }

        public bool IsPriceChanged { get; set; }
        public bool IsLinked { get; set; }
        public bool IsMatched { get; set; }
        /// <summary>
        /// TotalRows is a string, unlike the int RowNumber, so a caller must parse it before doing
        /// arithmetic or comparisons with it.
        /// </summary>
        public string TotalRows { get; set; }
    }
}
