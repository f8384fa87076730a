/*
 * Payment option with a string ID, name, type and nullable days until payment.
 */
namespace RalsaZo.Models.Marketplace
{
    public class PaymentCondition
    {
        public string paymentConditionID { get; set; }
        public string name { get; set; }
        public string paymentConditionType { get; set; }
        public int? daysForPayment { get; set; }
    }
}
