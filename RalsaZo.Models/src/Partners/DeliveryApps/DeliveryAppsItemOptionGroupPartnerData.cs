/*
 * Holds one option group's settings for one partner: the partner's group ID, the external code,
 * the status, and quantity limits stored separately from the group's own.
 */
namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsItemOptionGroupPartnerData
    {
        public int DeliveryAppsItemOptionGroupID { get; set; }
        public PartnersEnum Partner { get; set; }
        public string PartnerItemOptionGroupID { get; set; }
        public bool IsActive { get; set; }
        public string ExternalCode { get; set; }
        public DeliveryAppsStatusEnum Status { get; set; }
        public int MinimumQuantity { get; set; }
        public int MaximumQuantity { get; set; }
    }
}
