/*
 * Pairs an internal item ID with the external code used for it.
 */
namespace RalsaZo.Models.Partners.DeliveryApps
{
    public class DeliveryAppsExternalCode
    {
        public int ItemID { get; set; }
        public string ExternalCode { get; set; }
    }
}
