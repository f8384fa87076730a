/*
 * Holds one setting, the PicPay API URL, as a plain string.
 */
namespace RalsaZo.Models.Partners.PicPay
{
    public class PicPayConfig
    {
        public string ApiUrl { get; set; }
    }
}
