/*
 * Fine amount with a type string, shaped exactly like BoletoInterest.
 */
namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class BoletoFine
    {
        public decimal value { get; set; }
        public string type { get; set; }
    }
}
