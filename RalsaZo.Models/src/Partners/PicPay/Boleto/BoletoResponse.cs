/*
 * Base response carrying a single boleto in data.
 */
namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class BoletoResponse : BoletoBaseResponse
    {
        public Boleto data { get; set; }
    }
}
