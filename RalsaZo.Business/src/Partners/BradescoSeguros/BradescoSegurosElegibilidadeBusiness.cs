/*
 * Holds the eligibility limits and critique codes for the Bradesco Seguros partner, plus the
 * logger, configuration and API client passed to the constructor; the class keeps no other state.
 */
using RalsaZo.Common.Interfaces;
using RalsaZo.Common.Models;
using RalsaZo.Models.Partners.BradescoSeguros;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

namespace RalsaZo.Business.Partners.BradescoSeguros
{
    public class BradescoSegurosElegibilidadeBusiness
    {
        /// <summary>
        /// Age bounds are public constants, so code outside the class reads the same limits.
        /// </summary>
        public const int IdadeMinima = 18;
        public const int IdadeMaxima = 70;

        /// <summary>CPF inativo na Receita Federal — código 1000.</summary>
        public const int CodigoCpfInativo = 1000;

        /// <summary>CPF inválido — código 4.</summary>
        public const int CodigoCpfInvalido = 4;

        /// <summary>
        /// Extrai o código numérico da mensagem de crítica (ex.: "Cod: 1000").
        /// </summary>
        private static readonly Regex RegexCodigo = new Regex(@"Cod:\s*(\d+)", RegexOptions.Compiled);

        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        /// <summary>
        /// The client's EnviarAsync gets the session itself and retries once when the gateway
        /// refuses it.
        /// </summary>
        private readonly BradescoSegurosApiClient apiClient;

        /// <summary>
        /// No dependency is checked for null here, so a missing one fails only when first used.
        /// </summary>
        public BradescoSegurosElegibilidadeBusiness(
            ILoggerFennovio loggerFennovio,
            IConfigurationFennovio configurationFennovio,
            BradescoSegurosApiClient apiClient)
        {
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.apiClient = apiClient;
        }
    }
}
