/*
 * Holds a single date as a string, so no parsing happens here.
 */
namespace RalsaZo.Models.Partners.Google
{
    public class EventDate
    {
        public string date { get; set; }
    }
}
