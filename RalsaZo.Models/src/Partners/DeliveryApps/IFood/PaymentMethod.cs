/*
 * value is a string, not a number, so arithmetic needs parsing. cash and card are nested objects
 * that are null until set.
 */
namespace RalsaZo.Models.Partners.DeliveryApps.IFood
{
    public class PaymentMethod
    {
        public string method { get; set; }
        public string value { get; set; }
        public Cash cash { get; set; }
        public bool prepaid { get; set; }
        public Card card { get; set; }
    }
}
