/*
 * Holds one item's data for one partner: the partner's item ID, the ExternalCode that
 * GetPartnerData matches, the status, and prices stored separately from the item's own.
 */
namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsItemPartnerData
    {
        public int DeliveryAppsItemID { get; set; }
        public PartnersEnum Partner { get; set; }
        public string PartnerItemID { get; set; }
        public bool IsActive { get; set; }
        public string ExternalCode { get; set; }
        public DeliveryAppsStatusEnum Status { get; set; }
        public decimal SaleValue { get; set; }
        public decimal OriginalValue { get; set; }
    }
}
