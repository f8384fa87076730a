/*
 * start and end are strings, so any parsing or comparison is left to the caller.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class Interruption
    {
        public string id { get; set; }
        public string description { get; set; }
        public string start { get; set; }
        public string end { get; set; }
    }
}
