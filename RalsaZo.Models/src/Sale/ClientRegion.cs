namespace RalsaZo.Models.Sale
{
    /// <summary>
    /// The delivery region of a neighborhood code: the client's discount/fee region and its delivery service.
    /// </summary>
    public class ClientRegion
    {
        public int? ClientRegionID { get; set; }
        public int? DeliveryServiceID { get; set; }
    }
}
