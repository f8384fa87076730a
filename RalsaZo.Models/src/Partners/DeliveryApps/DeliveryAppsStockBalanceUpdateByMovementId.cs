/*
 * Flat row of one item's stock and price figures, tied to a partner through PartnerId. Every
 * quantity and price is decimal. The item is identified by ItemID and DeliveryAppsItemID, and also
 * by barcode and external code strings.
 */
namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsStockBalanceUpdateByMovementId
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
        public PartnersEnum PartnerId { get; set; }
        public string UnitCode { get; set; }
        public string ExternalCode { get; set; }

    }
}
