/*
 * Financial states 1 to 4, then Devolvido = 6 and Cancelado = 7; 5 is skipped.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.WorkOrder
{
    public enum WorkOrderStatusFinancialEnum
    {
        Pendente = 1,
        Pago,
        Pago_Parcial,
        Atrasado,
        Devolvido = 6,
        Cancelado
    }
}
