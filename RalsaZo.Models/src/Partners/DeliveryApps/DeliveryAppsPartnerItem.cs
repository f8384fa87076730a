/*
 * Links a partner's item id string to a local catalog Item through ItemID. PercentageStock, Value
 * and IsActive are nullable, so a link can exist without any of them.
 */
using RalsaZo.Models.Catalog;

namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsPartnerItem
    {
        public int DeliveryAppsPartnerItemID { get; set; }
        public PartnersEnum Partner { get; set; }
        public string PartnerItemID { get; set; }
        public int ItemID { get; set; }
        public Item Item { get; set; }
        public  int? PercentageStock { get; set; }
        public decimal? Value { get; set; }
        public bool? IsActive { get; set; }
    }
}
