/*
 * Extends MyTappApiBaseResponse with a success flag and a free-text info message.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappRemoveClientResponse : MyTappApiBaseResponse
    {
        public string info { get; set; }
        public bool success { get; set; }
    }
}
