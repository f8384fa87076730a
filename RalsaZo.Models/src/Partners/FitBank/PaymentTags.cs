namespace RalsaZo.Models.Partners.FitBank
{
    /// <summary>
    /// Classe de retorno dos objetos de consulta de Tags.
    /// </summary>
    public class PaymentTags
    {
        /// <summary>
        /// Informações do Convênio
        /// </summary>
        public string Pagamento { get; set; }
    }
}
