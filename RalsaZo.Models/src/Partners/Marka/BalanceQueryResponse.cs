using RalsaZo.Authorization.WebApi.WebApiClient.ViewModels;

namespace RalsaZo.Models.Partners.Marka
{
    /// <summary>
    /// Response api con los datos obtenidos de saldo de la query.
    /// </summary>
    public class BalanceQueryResponse
    {
        
        /// <summary>
        /// All three balance values are strings, so they must be parsed, with the right decimal
        /// separator, before any arithmetic.
        /// </summary>
        public string CREDITO_TOTAL { get; set; }

        /// <summary>
        /// Saldo disponible en la cartera
        /// </summary>
        public string CREDITO_DISPONIVEL { get; set; }

        /// <summary>
        /// Saldo expirable de la cartera
        /// </summary>
        public string CREDITO_EXPIRAR { get; set; }        
    }
}
