namespace RalsaZo.Models.General
{
    /// <summary>
    /// Names overlap with InvoiceSourceEnum but values differ (Invoice is 6 here, 3 there), so
    /// never convert between them by casting.
    /// </summary>
    public enum ItemAutocompleteOriginEnum
    {
        /// <summary>
        /// Autocomplete utilizado na tela de pedido de venda.
        /// </summary>
        SaleOrder = 1,
        /// <summary>
        /// Autocomplete utilizado na tela do caixa.
        /// </summary>
        Coupon = 2,
        /// <summary>
        /// Autocomplete utilizado na tela de compras.
        /// </summary>
        PurchaseOrder = 3,
        /// <summary>
        /// Autocomplete utilizado na tela de natureza de transação.
        /// </summary>
        TransactionNature = 4,
        /// <summary>
        /// Autocomplete utilizado na tela do ecommerce.
        /// </summary>
        Ecommerce = 5,
        /// <summary>
        /// Autocomplete utilizado na tela fiscal.
        /// </summary>
        Invoice = 6,
        NFE = 7,
        OnInvoice = 8,
    }
}
