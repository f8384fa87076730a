/*
 * Recharge request with a phone (country and number), a decimal total amount, a carrier id, an
 * external identifier and a performDebit flag that defaults to false.
 */
namespace RalsaZo.Models.Partners.Brinks
{
    public class MobilePhone
    {
        public string country { get; set; }
        public string phoneNumber { get; set; }
    }

    public class MobilePhoneRechargeRequest
    {
        public MobilePhone mobilePhone { get; set; }
        public decimal totalAmount { get; set; }
        public string carrierId { get; set; }
        public string externalIdentifier { get; set; }
        public bool performDebit { get; set; }
    }
}
