/*
 * Payer name and document, both strings, used by create requests and by boleto results.
 */
namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class BoletoClient
    {
        public string name { get; set; }
        public string document { get; set; }
    }
}
