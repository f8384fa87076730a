/*
 * Payment method reference: an integer id and a name.
 */
namespace RalsaZo.Models.B2cIntegration.LojaIntegrada
{
    public class LojaIntegradaSaleOrderFormaPagamento
    {
        public int id { get; set; }
        public string nome { get; set; }
    }
}
