/*
 * Empty class with no members, carrying no data as written.
 */
namespace RalsaZo.Models.B2cIntegration.LojaIntegrada
{
    public class LojaIntegradaSaleOrderListSituacao
    {
    }
}
