using RalsaZo.Common.Interfaces;
using RalsaZo.Common.Models;
using RalsaZo.DataAccess.Partners.BradescoSeguros;
using RalsaZo.Models.Partners.BradescoSeguros;
using RalsaZo.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace RalsaZo.Business.Partners.BradescoSeguros
{
    public partial class BradescoSegurosPlanoBusiness
    {
        /// <summary>
        /// Validade do cache dos catálogos públicos.
        /// </summary>
        public static readonly TimeSpan ValidadeCache = TimeSpan.FromHours(6);

        /// <summary>Validade do snapshot de preço — na prática sem expiração, para sobreviver a uma indisponibilidade da seguradora.</summary>
        private static readonly TimeSpan ValidadeSnapshot = TimeSpan.FromDays(3650);

        /// <summary>
        /// Tolerância mínima (em R$) entre o preço do snapshot e o do cálculo de prêmio ao vivo.
        /// Absorve diferença de arredondamento/centavos — só divergência real de preço dispara o aviso.
        /// </summary>
        public const decimal ToleranciaDivergencia = 0.01m;

        /// <summary>
        /// Key of the content cache; the snapshot has its own longer key, so the two entries expire
        /// independently.
        /// </summary>
        public const string ChaveCachePlanos = "bradesco-seguros:planos";

        /// <summary>Chave do snapshot de preço por plano.</summary>
        public const string ChaveCacheSnapshot = "bradesco-seguros:planos:snapshot";

        /// <summary>Idade nominal pedida no cálculo e gravada no snapshot.</summary>
        public const int IdadeReferencia = 35;

        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly CacheFennovio cacheFennovio;
        private readonly BradescoSegurosPlanoDataAccess planoDataAccess;
        private readonly BradescoSegurosApiClient apiClient;

        public BradescoSegurosPlanoBusiness(
            ILoggerFennovio loggerFennovio,
            IConfigurationFennovio configurationFennovio,
            CacheFennovio cacheFennovio,
            BradescoSegurosPlanoDataAccess planoDataAccess,
            BradescoSegurosApiClient apiClient)
        {
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.cacheFennovio = cacheFennovio;
            this.planoDataAccess = planoDataAccess;
            this.apiClient = apiClient;
        }

        /// <summary>
        /// Lista de planos: reúne os planos cadastrados localmente com o conteúdo/preço que o Bradesco devolve.
        /// O conteúdo vem do cache e é atualizado quando falta ou está incompleto.
        /// </summary>
        /// <param name="requestInfo">Contexto da requisição.</param>
        public virtual async Task<List<BradescoSegurosPlanoComposto>> GetPlanosAsync(RequestInfoFennovio requestInfo)
        {
            await requestInfo.RegisterLog(this.GetType()?.FullName, requestInfo.CorrelationID);

            // The local registry drives the result: catalogue entries without a local plan never
            // appear, and the output keeps this order.
            List<BradescoSegurosPlano> apresentacoes = await planoDataAccess.GetListAsync(requestInfo);

            // ConteudoIncompleto runs only on a cache hit; a miss or incomplete content triggers a
            // refresh from the insurer.
            if (!cacheFennovio.GetCache(requestInfo, ChaveCachePlanos, out BradescoSegurosPlanosConteudo conteudo) || ConteudoIncompleto(conteudo, apresentacoes))
            {
                conteudo = await AtualizarConteudoAsync(requestInfo, apresentacoes);
            }

            // conteudo may still be null here; Fundir then composes each plan without catalogue
            // content.
            List<BradescoSegurosPlanoComposto> planos = Fundir(apresentacoes, conteudo);

            /// Comparação defensiva com o preço ao vivo — não sobrescreve nada, só sinaliza
            /// divergência entre o preço mostrado e o cobrável.
            AvisarDivergenciaDePreco(requestInfo, apresentacoes, conteudo?.Planos);

            return planos;
        }
        private static List<BradescoSegurosPlanoComposto> Fundir(List<BradescoSegurosPlano> apresentacoes, BradescoSegurosPlanosConteudo conteudo)
        {
            List<BradescoSegurosPlanoConteudo> planos = conteudo?.Planos ?? new List<BradescoSegurosPlanoConteudo>();

            /// Match pelo id do produto (Id1/Produto_Id).
            return apresentacoes.Select(apresentacao =>
            {
                // Matched case-insensitively. If several catalogue entries share an id the first
                // wins, and if none matches the composite gets a null plan.
                BradescoSegurosPlanoConteudo plano = planos.FirstOrDefault(p => string.Equals(p.Id1, apresentacao.Produto_Id, StringComparison.OrdinalIgnoreCase));

                return new BradescoSegurosPlanoComposto(apresentacao, plano);

            }).ToList();
        }
    }
}
