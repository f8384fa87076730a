/*
 * Carries a buyer's contact details as five strings whose lower-camel names can be used directly
 * as serialized keys.
 */
namespace RalsaZo.Models.Partners.PicPay
{
    public class PicPayBuyer
    {
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string document { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
    }
}
