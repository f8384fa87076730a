/*
 * Card holder, number, expiry month and year, and security code, all kept as strings.
 */
namespace RalsaZo.Models.Partners.BCash
{
    public class BcashCreditCard
    {
        public string Holder { get; set; }
        public string MaturityMonth { get; set; }
        public string MaturityYear { get; set; }
        public string Number { get; set; }
        public string SecurityCode { get; set; }
    }
}
