/*
 * Message and errors. Because errors is typed as object, any JSON shape deserializes into it.
 */
namespace RalsaZo.Models.Partners.PicPay.Boleto
{
    public class BoletoBaseResponse
    {
        public string message { get; set; }
        public object errors { get; set; }
    }
}
