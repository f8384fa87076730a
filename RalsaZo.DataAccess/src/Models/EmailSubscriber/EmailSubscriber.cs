/*
 * An email subscription of one type. ItemID is nullable, so a subscription may point to an item or
 * to none.
 */
namespace RalsaZo.Models.EmailSubscriber
{
    public class EmailSubscriber
    {
        public bool Active { get; set; }
        public string Email { get; set; }
        public int EmailSubscriberID { get; set; }
        public int EmailTypeID { get; set; }
        public int? ItemID { get; set; }
        public string Observation { get; set; }
    }
}
