/*
 * A discount with a date string, an amount and a type string.
 */
namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class BoletoDiscount
    {
        public string date { get; set; }
        public decimal value { get; set; }
        public string type { get; set; }
    }
}
