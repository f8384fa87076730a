/*
 * Pickup store block of an SLA. The constructor sets the pickup flag to true and keeps the
 * friendly name, address and additional text as passed, without checks.
 */
namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSellerFulfillmentSimulationPickupstoreInfoRequest
    {
        public VtexSellerFulfillmentSimulationPickupstoreInfoRequest(string friendlyName, VtexSellerFulfillmentSimulationAddressRequest address, string additionalInfo)
        {
            this.isPickupStore = true;
            this.friendlyName = friendlyName;
            this.address = address;
            this.additionalInfo = additionalInfo;
        }

        public bool isPickupStore { get; set; }
        public string friendlyName { get; set; }
        public VtexSellerFulfillmentSimulationAddressRequest address { get; set; }
        public string additionalInfo { get; set; }
    }
}
