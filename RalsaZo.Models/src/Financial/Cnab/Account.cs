/*
 * Account data: a numeric Codigo stored as long and a DV string.
 */
namespace RalsaZo.Models.Financial.Cnab
{
    public class Account
    {
        public long Codigo { get; set; }
        public string DV { get; set; }
    }
}
