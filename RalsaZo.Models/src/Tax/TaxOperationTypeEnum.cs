namespace RalsaZo.Models.Tax
{
    /// <summary>
    /// Entrada is 1 and Saida 2, matching the first two numbers of StockMovementTypeEnum.
    /// </summary>
    public enum TaxOperationTypeEnum
    {
        /// <summary>
        /// Entrada.
        /// </summary>
        Entrada = 1,

        /// <summary>
        /// Saída.
        /// </summary>
        Saida = 2
    }
}
