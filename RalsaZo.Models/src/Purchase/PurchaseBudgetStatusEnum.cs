/*
 * Novo to Cancelado take 1 to 4; Concluido is set to 6, so 5 has no member.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Purchase
{
    public enum PurchaseBudgetStatusEnum
    {
        Novo = 1,
        Vencido,
        Finalizado,
        Cancelado,
        Concluido = 6
    }
}
