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
        Acerto = 4
    }
}
