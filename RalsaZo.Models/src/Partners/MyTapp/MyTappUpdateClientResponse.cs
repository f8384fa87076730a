/*
 * Extends MyTappApiBaseResponse with a success flag and the ClientMyTapp given back as data.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappUpdateClientResponse : MyTappApiBaseResponse
    {
        public bool success { get; set; }
        public ClientMyTapp data { get; set; }
    }
}
