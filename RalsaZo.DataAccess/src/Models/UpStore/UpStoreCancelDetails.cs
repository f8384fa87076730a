/*
 * Holds cancellation answers tied to an order by OrderID: three bool flags, three text fields and
 * a nullable bool named CancelDate.
 */
namespace RalsaZo.Models.UpStore
{
    public class UpStoreCancelDetails
    {
        public bool Agree { get; set; }
        public bool? CancelDate { get; set; }
        public string Financial { get; set; }
        public string Obs { get; set; }
        public int OrderID { get; set; }
        public string Satisfaction { get; set; }
        public bool Use { get; set; }
    }
}
