/*
 * Adds a success flag and one ComandaMyTapp, null when absent.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappConsumptionResponse : MyTappApiBaseResponse
    {
        public bool success { get; set; }
        public ComandaMyTapp data { get; set; }
    }
}
