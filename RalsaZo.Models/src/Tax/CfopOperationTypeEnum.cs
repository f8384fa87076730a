namespace RalsaZo.Models.Tax
{
    /// <summary>
    /// The values pair up around transfers: 9 is a sent transfer and 10 a received one. All numbers
    /// are explicit, from 1 to 10.
    /// </summary>
    public enum CfopOperationTypeEnum
    {
        /// <summary>
        /// Venda
        /// </summary>
        Sale = 1,

        /// <summary>
        /// Compra
        /// </summary>
        Purchase = 2,

        /// <summary>
        /// Devolução venda.
        /// </summary>
        SaleDevolution = 3,

        /// <summary>
        /// Devolução compra.
        /// </summary>
        PurchaseDevolution = 4,

        /// <summary>
        /// Consignação envio.
        /// </summary>
        Consignation = 5,

        /// <summary>
        /// Consignação venda.
        /// </summary>
        SaleConsignation = 6,

        /// <summary>
        /// Devoluação consignação venda
        /// </summary>
        SaleDevolutionConsignation = 7,

        /// <summary>
        /// Devolução consignação venda compra.
        /// </summary>
        PurchaseDevolutionConsignation = 8,

        /// <summary>
        /// Transferência enviada.
        /// </summary>
        SaleTransfer = 9,

        /// <summary>
        /// Transferência recebida.
        /// </summary>
        PurchaseTransfer = 10
    }
}
