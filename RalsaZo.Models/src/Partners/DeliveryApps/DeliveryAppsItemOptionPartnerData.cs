/*
 * Holds one option's data for one partner: the partner's option ID, the ExternalCode that
 * GetPartnerData matches, the status, and prices stored separately from the option's own.
 */
namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsItemOptionPartnerData
    {
        public int DeliveryAppsItemOptionID { get; set; }
        public PartnersEnum Partner { get; set; }
        public string PartnerItemOptionID { get; set; }
        public bool IsActive { get; set; }
        public string ExternalCode { get; set; }
        public DeliveryAppsStatusEnum Status { get; set; }
        public decimal SaleValue { get; set; }
        public decimal OriginalValue { get; set; }
    }
}
