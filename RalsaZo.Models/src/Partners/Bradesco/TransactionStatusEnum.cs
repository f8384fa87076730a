/*
 * Transaction states with Portuguese status text in Description; ToString gives the English member
 * name, so conversion must read the attribute.
 */
using System.ComponentModel;

namespace RalsaZo.Models.Partners.Bradesco
{
    public enum TransactionStatusEnum
    {
        [Description("ATIVA")]
        Active = 0,
        [Description("CONCLUIDA")]
        Paid = 1,
        [Description("REMOVIDA_PELO_USUARIO_RECEBEDOR")]
        RemovedBySeller = 2,
        [Description("REMOVIDA_PELO_PSP")]
        RemovedByPSP = 3
    }
}
