/*
 * Budget states 1 to 4 plus Concluido at 6; value 5 has no member.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Sale
{
    public enum SaleBudgetStatusEnum
    {
        Novo = 1,
        Faturado = 2,
        Finalizado = 3,
        Cancelado = 4,
        Concluido = 6
    }
}
