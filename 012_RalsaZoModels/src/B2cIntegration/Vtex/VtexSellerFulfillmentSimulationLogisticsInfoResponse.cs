namespace RalsaZo.Models.B2cIntegration.Vtex
{
    public class VtexSellerFulfillmentSimulationLogisticsInfoResponse
    {
    }
}
