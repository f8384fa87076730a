/*
 * Adds an info string and a success flag to the base reply.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappCheckoutConsumptionResponse : MyTappApiBaseResponse
    {
        public string info { get; set; }
        public bool success { get; set; }
    }
}
