using RalsaZo.Common.Interfaces;
using RalsaZo.Common.Models;
using RalsaZo.DataAccess.Partners.BradescoSeguros;
using RalsaZo.Models.Partners.BradescoSeguros;
using RalsaZo.Utils;
using System;
using System.Text.Json;

namespace RalsaZo.Business.Partners.BradescoSeguros
{
    /// <summary>
    /// Domínios do contrato Bradesco (estado, sexo, forma de recebimento...) cadastrados numa tabela local,
    /// com cache de 24 h.
    /// </summary>
    public class BradescoSegurosDominioBusiness
    {
        /// <summary>Domínios são estáveis por contrato — 24 h evita a leitura repetida a cada consulta.</summary>
        public static readonly TimeSpan ValidadeCache = TimeSpan.FromHours(24);

        /// <summary>Prefixo da chave de cache dos domínios.</summary>
        public const string PrefixoChaveCache = "bradesco-seguros:dominios:";

        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly CacheFennovio cacheFennovio;
        private readonly BradescoSegurosDominioDataAccess dominioDataAccess;

        /// <summary>
        /// Stores its dependencies only; nothing is read from the table or the cache at
        /// construction.
        /// </summary>
        public BradescoSegurosDominioBusiness(ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, CacheFennovio cacheFennovio, BradescoSegurosDominioDataAccess dominioDataAccess)
        {
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.cacheFennovio = cacheFennovio;
            this.dominioDataAccess = dominioDataAccess;
        }
    }
}
