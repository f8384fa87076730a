/*
 * Extends MyTappApiBaseResponse with only a success flag and no payload.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappRemoveProductResponse : MyTappApiBaseResponse
    {
        public bool success { get; set; }
    }
}
