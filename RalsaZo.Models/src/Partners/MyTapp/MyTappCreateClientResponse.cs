/*
 * Adds a success flag and a returnClientMyTapp result to the base reply.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappCreateClientResponse : MyTappApiBaseResponse
    {
        public bool success { get; set; }
        public returnClientMyTapp result { get; set; }
    }
}
