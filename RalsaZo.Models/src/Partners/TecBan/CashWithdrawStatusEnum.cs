/*
 * Two cash withdrawal states; PedidoSaque is 0, so it is also the default.
 */
namespace RalsaZo.Models.Partners.TecBan
{
    public enum CashWithdrawStatusEnum
    {
        PedidoSaque = 0,
        WaitingValidation = 1,
    }
}
