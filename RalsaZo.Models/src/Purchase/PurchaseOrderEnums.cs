/*
 * Purchase order states counting up from 1, and purchase order origins numbered 1 to 3.
 */
using RalsaZo.Models.Common;

namespace RalsaZo.Models.Purchase
{
    public enum PurchaseOrderStatusEnum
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
        Consignado = 11,

        /// <summary>
        /// Follows Consignado = 11 implicitly, so Budget is 12.
        /// </summary>
        Budget,
    }

    public enum PurchaseOrigin
    {
        UserPurchaseOrder = 1,

        MarketPlacePurchaseOrder = 2,
        WITH_FINANCIAL = 3,
    }
}
