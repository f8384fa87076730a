/*
 * Plain data holder with an id, a summary text and an EventDate start.
 */
namespace RalsaZo.Models.Partners.Google
{
    public class Item
    {
        public string id { get; set; }
        public string summary { get; set; }
        public EventDate start { get; set; }
    }
}
