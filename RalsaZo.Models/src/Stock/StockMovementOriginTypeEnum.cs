namespace RalsaZo.Models.Stock
{
    /// <summary>
    /// Tipos de origem de movimentação.
    /// </summary>
    public enum StockMovementOriginTypeEnum
    {
        /// <summary>
        /// Pedido de venda.
        /// </summary>
        SaleOrder = 1,

        /// <summary>
        /// Cupom.
        /// </summary>
        Coupon = 2,

        /// <summary>
        /// Produção.
        /// </summary>
        Production = 3,

        /// <summary>
        /// Pedido de compra.
        /// </summary>
        Purchase = 4,

        /// <summary>
        /// Transferência de estoque.
        /// </summary>
        StockTransfer = 5,

        /// <summary>
        /// Cancelamento de pedido de venda.
        /// </summary>
        SaleOrderCancel = 6,

        /// <summary>
        /// Devolução de pedido de venda.
        /// </summary>
        SaleOrderDevolution = 7,

        /// <summary>
        /// Cancelamento de cupom.
        /// </summary>
        CouponCancel = 8,

        /// <summary>
        /// Devolução de cupom.
        /// </summary>
        CouponDevolution = 9,

        /// <summary>
        /// Cancelamento de pedido de compra.
        /// </summary>
        PurchaseOrderCancel = 10,

        /// <summary>
        /// Devolução de pedido de compra.
        /// </summary>
        PurchaseOrderDevolution = 11,

        /// <summary>
        /// Movimentação da nota fiscal.
        /// </summary>
        Invoice = 12,
        Consignado = 13,
        Issuer = 14,
        PickingOrder = 15,
    }
}
