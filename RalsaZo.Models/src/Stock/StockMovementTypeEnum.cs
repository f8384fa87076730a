namespace RalsaZo.Models.Stock
{
    /// <summary>
    /// Tipos de movimentação.
    /// </summary>
    /// <remarks>
    /// ID780.
    /// </remarks>
    public enum StockMovementTypeEnum
    {
        /// <summary>
        /// Entrada.
        /// </summary>
        Entrada = 1,

        /// <summary>
        /// Saída.
        /// </summary>
        Saida = 2,

        /// <summary>
        /// Transferência.
        /// </summary>
        Transferencia = 3,

        /// <summary>
        /// Acerto.
        /// </summary>
        Acerto = 4,
        ConsignmentInput = 5,
        ConsignmentOutput = 6,
        ConsignmentTransfer = 7,
        Return = 8,
        SaleCancel = 9,
        SaleDelivery = 10,
        SaleReturn = 11,
    }
}
