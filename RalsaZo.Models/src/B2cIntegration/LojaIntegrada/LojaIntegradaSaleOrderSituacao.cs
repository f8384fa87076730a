/*
 * Order status holding a single code string.
 */
namespace RalsaZo.Models.B2cIntegration.LojaIntegrada
{
    public class LojaIntegradaSaleOrderSituacao
    {
        public string codigo { get; set; }
    }
}
