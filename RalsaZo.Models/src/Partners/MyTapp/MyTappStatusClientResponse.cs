/*
 * Extends MyTappApiBaseResponse with a success flag, info text and data of type VisitaMyTapp,
 * which declares no members.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappStatusClientResponse : MyTappApiBaseResponse
    {
        public bool success { get; set; }
        public VisitaMyTapp data { get; set; }
        public string info { get; set; }
    }
}
