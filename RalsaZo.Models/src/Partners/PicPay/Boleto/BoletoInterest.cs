/*
 * Interest amount with a type string, shaped exactly like BoletoFine.
 */
namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class BoletoInterest
    {
        public decimal value { get; set; }
        public string type { get; set; }
    }
}
