/*
 * Adds an info string and a success flag to the base reply.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappBuyProductResponse : MyTappApiBaseResponse
    {
        public string info { get; set; }
        public bool success { get; set; }
    }
}
