namespace RalsaZo.Models.Partners
{
    /// <summary>
    /// Partner transaction origins; Pedido is 0, the default, and the rest count up to
    /// WorkOrderInstallment at 10.
    /// </summary>
    public enum PartnerTransactionOriginEnum
    {
        Pedido = 0,
        Ecommerce,
        PDV,
        OS,
        Banking,
        Pos,
        PosInstallment,
        SaleOrder,
        Venda,
        WorkOrder,
        WorkOrderInstallment,
    }
}
