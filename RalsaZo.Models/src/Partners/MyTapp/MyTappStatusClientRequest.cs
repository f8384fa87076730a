/*
 * Holds a document and an rfid, both as strings, for a client status request.
 */
namespace RalsaZo.Models.Partners.MyTapp
{
    public class MyTappStatusClientRequest
    {
        public string document { get; set; }
        public string rfid { get; set; }
    }
}
