/*
 * Sale order, delivery and financial states, each starting at 1 with later members numbered
 * implicitly.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Sale
{
    public enum SaleOrderStatusEnum
    {
        Novo = 1,
        Faturado,
        Entrega_Parcial,
        Nao_Conformidade,
        Atrasado,
        Finalizado,
        Cancelado,
        NFE_Solicitada,
        Aguardando_Pagamento,
        Pago,
        /// <summary>
        /// Counting from Novo = 1 gives 11, the same value as PurchaseOrderStatusEnum.Consignado.
        /// </summary>
        Consignado,
        Enviado,
        Accepted,
        Approved,
        Awaiting,
        Confirmed,
        Created,
        Delivered,
        IN_PROGRESS,
        Onbudgeting,
        Opened,
        /// <summary>
        /// Last member, implicitly 22.
        /// </summary>
        Processing,
    }

    public enum SaleOrderStatusDeliveryEnum
    {
        Pendente = 1,
        Entregue,
        Entrega_Parcial,
        Atrasado,
        Devolucao_Parcial,
        Devolvido,
        Cancelado
    }


    public enum SaleOrderStatusFinancialEnum
    {
        Pendente = 1,
        Pago,
        Pago_Parcial,
        Atrasado,
        /// <summary>
        /// Set to 6, skipping 5, so Cancelado follows as 7.
        /// </summary>
        Devolvido = 6,
        Cancelado
    }
}
