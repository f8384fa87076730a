using RalsaZo.Business.UpStore;
using RalsaZo.Common.Interfaces;
using RalsaZo.Common.Models;
using RalsaZo.DataAccess.Partners.BradescoSeguros;
using RalsaZo.Models.Partners.BradescoSeguros;
using RalsaZo.Models.UpStore;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace RalsaZo.Business.Partners.BradescoSeguros
{
    /// <summary>
    /// Policy rules for the insurer integration: cool-off deadline, billing cycle, choice of the
    /// insured item and reading of insurer dates.
    /// </summary>
    public class BradescoSegurosApoliceBusiness
    {
        /// <summary>
        /// EhSituacaoAtiva compares this ordinally, so case must match exactly.
        /// </summary>
        public const string SituacaoAtiva = "ATIVO";

        /// <summary>Prazo de arrependimento, em dias.</summary>
        public const int DiasArrependimento = 7;

        /// <summary>
        /// Formas de recebimento das restituições, codificadas como o Bradesco.
        /// </summary>
        public const int FormaRecebimentoContaCorrente = 2;

        public const int FormaRecebimentoPoupanca = 3;

        /// <summary>
        /// Prefixo das chaves de configuração dos parâmetros de cancelamento.
        /// </summary>
        private const string PrefixoConfiguracaoCancelamento = "BradescoSeguros:Cancelamento:";

        /// <summary>Descrições dos motivos de cancelamento do Bradesco, por código.</summary>
        private static readonly IReadOnlyDictionary<int, string> DescricoesDeMotivo = new Dictionary<int, string>
        {
            [1]   = "Solicitação do segurado",
            [31]  = "Desistência",
            [45]  = "DESISTÊNCIA APÓS 7 DIAS",
            [664] = "DESISTÊNCIA 7 DIAS",
            [666] = "Cancelamento VIA API"
        };

        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly BradescoSegurosApoliceDataAccess apoliceDataAccess;
        private readonly BradescoSegurosPropostaDataAccess propostaDataAccess;
        private readonly BradescoSegurosDominioBusiness dominioBusiness;
        private readonly BradescoSegurosApiClient apiClient;

        private readonly Lazy<UpStoreBusiness> _lazyUpStoreBusiness;
        private UpStoreBusiness upStoreBusiness => _lazyUpStoreBusiness.Value;

        public BradescoSegurosApoliceBusiness(
            ILoggerFennovio loggerFennovio,
            IConfigurationFennovio configurationFennovio,
            BradescoSegurosApoliceDataAccess apoliceDataAccess,
            BradescoSegurosPropostaDataAccess propostaDataAccess,
            BradescoSegurosDominioBusiness dominioBusiness,
            BradescoSegurosApiClient apiClient,
            Lazy<UpStoreBusiness> upStoreBusiness)
        {
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.apoliceDataAccess = apoliceDataAccess;
            this.propostaDataAccess = propostaDataAccess;
            this.dominioBusiness = dominioBusiness;
            this.apiClient = apiClient;
            this._lazyUpStoreBusiness = upStoreBusiness;
        }

        /// <summary>
        /// Arrependimento vale 7 dias a contar da emissão.
        /// </summary>
        public static DateOnly? CalcularArrependimentoAte(BradescoSegurosApolice apolice)
        {
            // An unreadable emission date gives no deadline (null) instead of failing.
            DateOnly? emissao = LerDataBradesco(apolice.InfoRequisicao);

            // An emission on day 10 gives a cool-off ending on day 17; AddDays crosses month ends.
            return emissao == null ? null : (DateOnly?)emissao.Value.AddDays(DiasArrependimento);
        }

        /// <summary>
        /// Ciclo mensal de pagamento ancorado no dia do pedido: o ciclo em curso e o seguinte.
        /// </summary>
        public static (DateOnly CicloEncerra, DateOnly CicloInicia) CalcularCicloPago(DateOnly hoje, DateOnly dataPedido)
        {
            // The cycle starts on the order's day of month, clamped to the current month. With the
            // order on day 5 and today on the 20th, the cycle runs from the 5th of this month to
            // the 5th of the next. With today on the 3rd, it runs from the 5th of last month.
            DateOnly ciclo = Ancorar(hoje.Year, hoje.Month, dataPedido.Day);
            // Each month is anchored again from the order's day: an order on day 31 with today on
            // 15 April anchors at 30 April, which steps back to 31 March.
            if (hoje < ciclo) ciclo = Ancorar(hoje.AddMonths(-1).Year, hoje.AddMonths(-1).Month, dataPedido.Day);

            return (ciclo, Ancorar(ciclo.AddMonths(1).Year, ciclo.AddMonths(1).Month, dataPedido.Day));
        }

        /// <summary>
        /// Cerca o dia nos limites do próprio mês (ex.: dia 31 em abril vira 30).
        /// </summary>
        private static DateOnly Ancorar(int ano, int mes, int dia)
        {
            // Day 31 in February becomes 28, or 29 in a leap year.
            return new DateOnly(ano, mes, Math.Min(dia, DateTime.DaysInMonth(ano, mes)));
        }

        /// <summary>
        /// Situação que o Bradesco informa quando a apólice está vigente.
        /// </summary>
        public static bool EhSituacaoAtiva(string situacao)
        {
            return string.Equals(situacao, SituacaoAtiva, StringComparison.Ordinal);
        }

        /// <summary>
        /// Item segurado de uma consulta de apólice. O número da proposta tem prioridade;
        /// depois o número da apólice e o do certificado.
        /// </summary>
        public static BradescoSegurosApoliceItem EscolherItem(List<BradescoSegurosApoliceItem> itens, int? nroProposta, long? nroApolice, long? nroCertificado)
        {
            // A null or empty list gives null; any non-empty list always yields an item.
            if (itens == null || itens.Count == 0)
                return null;

            if (nroProposta != null)
            {
                var porProposta = itens.FirstOrDefault(i => i.nroproposta == nroProposta);
                if (porProposta != null)
                    return porProposta;
            }

            if (nroApolice != null)
            {
                var porApolice = itens.FirstOrDefault(i => i.nroapolice == nroApolice);
                if (porApolice != null)
                    return porApolice;
            }

            if (nroCertificado != null)
            {
                var porCertificado = itens.FirstOrDefault(i => i.nrocertificado == nroCertificado);
                if (porCertificado != null)
                    return porCertificado;
            }

            // When no number matched, or all of them were null, the first item is used.
            return itens[0];
        }

        /// <summary>
        /// Lê datas do Bradesco em texto: "dd/MM/yyyy" ou "MM/dd/yyyy".
        /// </summary>
        public static DateOnly? LerDataBradesco(string texto)
        {
            if (string.IsNullOrWhiteSpace(texto))
                return null;

            // The formats are tried in order, so "03/04/yyyy" reads as day 3 of month 4;
            // "MM/dd/yyyy" applies only when the second field exceeds 12. Any other layout gives
            // null.
            return DateOnly.TryParseExact(texto.Trim(), new[] { "dd/MM/yyyy", "MM/dd/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateOnly data)
                ? data
                : (DateOnly?)null;
        }
    }
}
