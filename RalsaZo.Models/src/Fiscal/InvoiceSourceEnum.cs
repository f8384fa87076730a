namespace RalsaZo.Models.Fiscal
{
    /// <summary>
    /// Value 5 is skipped and no member is 0, so an unset InvoiceSourceEnum matches no source.
    /// </summary>
    public enum InvoiceSourceEnum
    {
        /// <summary>
        /// A nota fiscal é originaria de um pedido de venda
        /// </summary>
        SaleOrder = 1,
        /// <summary>
        /// A nota fiscal é originaria de um cupom fiscal
        /// </summary>
        Coupon = 2,

        /// <summary>
        /// A nota fiscal é originaria da duplicação de uma nota fiscal
        /// </summary>
        Invoice = 3,

        /// <summary>
        /// A nota fiscal é originaria de uma entrada ou saida no estoque
        /// </summary>
        StockMovement = 4,

        /// <summary>
        /// A nota fiscal é originaria de uma ordem de serviço
        /// </summary>
        WorkOrder = 6,
        RalsaZo = 7,
        Sale = 8,
    }
}
