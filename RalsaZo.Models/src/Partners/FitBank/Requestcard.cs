namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de Retorno do Pedido de Cartão
    /// </summary>
    public class Requestcard
    {
        /// <summary>
        /// Identificador do Produto
        /// </summary>
        public string IdentifierProduct { get; set; }

        /// <summary>
        /// Tipo de Utilização do Cartão
        /// </summary>
        public int CardUsageType { get; set; }

        
    }
    
}
