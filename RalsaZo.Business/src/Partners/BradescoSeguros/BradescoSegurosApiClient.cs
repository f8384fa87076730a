using RalsaZo.Common.Interfaces;
using RalsaZo.Common.Models;
using RalsaZo.Models.Partners.BradescoSeguros;
using RalsaZo.Utils;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace RalsaZo.Business.Partners.BradescoSeguros
{
    public partial class BradescoSegurosApiClient
    {
        /// <summary>Margem para a sessão nunca ser usada à beira da expiração.</summary>
        public static readonly TimeSpan MargemExpiracaoSessao = TimeSpan.FromSeconds(60);
        /// <summary>
        /// Sets the "exp" claim of each call token: a token issued at Unix time T expires at T +
        /// 3600, independent of the session's own expiry.
        /// </summary>
        public static readonly TimeSpan ValidadeTokenDeChamada = TimeSpan.FromHours(1);

        /// <summary>Um cache com TTL 0 invalidaria a sessão imediatamente.</summary>
        private static readonly TimeSpan TtlMinimoSessao = TimeSpan.FromSeconds(30);

        public const string HttpClientName = "BradescoSeguros";

        public const string CacheKeySessao = "bradesco-seguros:sessao";

        public const string CaminhoAutenticacao = "AuthMtls";

        public const string HeaderTokenDeChamada = "token";

        /// <summary>
        /// Nome da operação de autenticação — distinto de "AuthMtls" (o caminho relativo), para que o
        /// painel e os relatórios não confundam a operação lógica com o endpoint.
        /// </summary>
        public const string OperacaoAutenticacao = "autenticacao";

        /// <summary>Vigência assumida quando o campo "expires" informa valor zero ou ausente.</summary>
        private const int ExpiresInPadraoSegundos = 900;

        private const int TimeoutPadraoSegundos = 60;

        public const string CaminhoApiProduto = "bvp-prweb/PRRestService/APIProduto/BRD-FW-PISPrdFW-Int-APIProduto";

        public const string CaminhoCalculoPremio = "bvp-prweb/PRRestService/APICalculo/CalculoPremio/CalculoPremio";

        public const string CaminhoSituacaoCpf = "SISE-PropostaMass/api/v1/basico/consultarSituacao-rbrf-pf";

        public const string CaminhoSubscricaoCpf = "SISE-ApoliceVida/api/v1/subscricao/cnpjcpf";

        public const string CaminhoConsultaApolice = "SISE-CancelamentoApoliceVida/api/v4/cancelamento/consulta/apolice";

        public const string CaminhoAgendamentoCancelamento = "SISE-CancelamentoApoliceVida/api/v4/cancelamento/solicitacoes/agendamento/cancelamento";

        public const string OperacaoConsultaApolice = "apolice-consulta";

        public const string OperacaoAgendamentoCancelamento = "apolice-agendamento-cancelamento";

        private readonly ILoggerFennovio loggerFennovio;
        private readonly IConfigurationFennovio configurationFennovio;
        private readonly IHttpClientFactory httpClientFactory;
        private readonly CacheFennovio cacheFennovio;

        /// <summary>
        /// Parâmetros de cálculo de prêmio por bilhete — repetidos em toda cotação de cada produto.
        /// Idade e nascimento ficam de fora de propósito: vêm por segurado no payload, não fixos.
        /// </summary>
        private static readonly KeyValuePair<string, string>[] ParametrosCalculo = new[]
        {
            new KeyValuePair<string, string>("IndicativoProdutoPega", "true"),
            new KeyValuePair<string, string>("FrequenciaPagamento", "1"),
            new KeyValuePair<string, string>("TipoCorretor", "1207"),
            new KeyValuePair<string, string>("TipoPessoa", "PF"),
            new KeyValuePair<string, string>("PercentualComissaoPrimeiraParcela", "100"),
            new KeyValuePair<string, string>("PercentualComissaoDemaisParcela", "20")
        };

        public BradescoSegurosApiClient(ILoggerFennovio loggerFennovio, IConfigurationFennovio configurationFennovio, IHttpClientFactory httpClientFactory, CacheFennovio cacheFennovio)
        {
            this.loggerFennovio = loggerFennovio;
            this.configurationFennovio = configurationFennovio;
            this.httpClientFactory = httpClientFactory;
            this.cacheFennovio = cacheFennovio;
        }

        /// <summary>URL base da API, lida da configuração.</summary>
        public static Uri GetBaseAddress(IConfigurationFennovio configurationFennovio)
        {
            var raiz = RequestInfoFennovio.DefaultInstance.Configuration.GetValue<string>("BradescoSeguros:Url");

            // A blank or whitespace URL fails here, at client setup, instead of producing a
            // relative or invalid Uri later.
            if (string.IsNullOrWhiteSpace(raiz))
                throw new InvalidOperationException("URL do Bradesco Seguros não configurada.");

            // Without the trailing slash, resolving a relative path such as "AuthMtls" against the
            // base would replace its last segment instead of appending to it.
            if (!raiz.EndsWith("/"))
                raiz += "/";

            return new Uri(raiz);
        }

        /// <summary>
        /// Teto do HttpClient, lido da configuração.
        /// </summary>
        public static TimeSpan GetTimeout(IConfigurationFennovio configurationFennovio)
        {
            var segundos = RequestInfoFennovio.DefaultInstance.Configuration.GetValue<int?>("BradescoSeguros:TimeoutSegundos");

            // A missing key gives 60 s; a configured value, zero included, is used as given.
            return TimeSpan.FromSeconds(segundos.GetValueOrDefault(TimeoutPadraoSegundos));
        }

        #region Sessão

        /// <summary>
        /// Monta a sessão a partir da resposta do AuthMtls. Um "expires" ausente ou com valor inválido
        /// usa o padrão de 15 minutos — uma sessão sem expiração estimada envelheceria para sempre no cache.
        /// </summary>
        public static BradescoSegurosSessao CriarSessao(BradescoSegurosAuthResponse auth, DateTime agoraUtc)
        {
            // Expires must be a positive invariant integer: "3600" puts ExpiresAtUtc one hour
            // after agoraUtc, while null, "0", "-5" or "abc" give 900 s. A null auth still yields
            // a session, with null tokens.
            int expiresIn = int.TryParse(auth?.Expires, NumberStyles.Integer, CultureInfo.InvariantCulture, out int valor) && valor > 0
                ? valor
                : ExpiresInPadraoSegundos;

            return new BradescoSegurosSessao
            {
                access_token = auth?.AccessToken,
                token_type = auth?.TokenType,
                expires_in = expiresIn,
                token_de_chamada = auth?.TokenDeChamada,
                AcquiredAtUtc = agoraUtc,
                ExpiresAtUtc = agoraUtc.AddSeconds(expiresIn)
            };
        }

        #endregion

        /// <summary>
        /// Builds the "prm" claim from the pairs in input order, joined by '&amp;' as key=value,
        /// with keys unescaped. ("TipoPessoa","PF") and ("X","a b") give "TipoPessoa=PF&amp;X=a+b";
        /// an empty list gives "".
        /// </summary>
        public static string MontarPrm(IEnumerable<KeyValuePair<string, string>> parametros)
        {
            StringBuilder sb = new StringBuilder();

            foreach (var par in parametros)
            {
                if (sb.Length > 0)
                    sb.Append('&');

                // The value is read back synchronously from UTF-8 content; a null value cannot go
                // through StringContent.
                using (var valor = new StringContent(par.Value, Encoding.UTF8))
                    sb.Append(par.Key).Append('=').Append(EscaparValor(valor.ReadAsStringAsync().Result));
            }
            return sb.ToString();
        }

        private static string EscaparValor(string valor)
        {
            // Each space becomes '+' and every other reserved character is percent-escaped; ""
            // stays "".
            return valor.Split(' ').Select(token => Uri.EscapeDataString(token)).Aggregate((acumulado, atual) => acumulado + "+" + atual);
        }
        /// <summary>
        /// Token de chamada assinado com a sessão; os parâmetros vão na claim "prm".
        /// </summary>
        public static string GerarTokenDeChamada(BradescoSegurosSessao sessao, string prm, DateTimeOffset agora)
        {
            string header = Base64Url(Encoding.UTF8.GetBytes(@"{""alg"":""HS256"",""typ"":""JWT""}"));

            // exp is iat plus ValidadeTokenDeChamada; prm goes into the JSON string exactly as
            // MontarPrm built it.
            string payload = Base64Url(Encoding.UTF8.GetBytes(@"{""iat"":" + agora.ToUnixTimeSeconds() + @",""exp"":" + agora.Add(ValidadeTokenDeChamada).ToUnixTimeSeconds() + @",""prm"":""" + prm + @"""}"));

            string assinatura;

            // The HMAC key is the session's access_token, so a call token verifies only against
            // the session that signed it; one signed before a re-authentication belongs to the old
            // session.
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(sessao.access_token)))
                assinatura = Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(header + "." + payload)));

            return header + "." + payload + "." + assinatura;
        }

        private static string Base64Url(byte[] bytes)
        {
            // JWT segments use unpadded base64url: padding dropped, '+' to '-', '/' to '_'.
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        #region Envelope

        /// <summary>
        /// Envio autenticado. A autenticação segue sem sessão; as demais operações usam a sessão em cache e,
        /// se o gateway a recusar, invalidam-na e tentam uma vez mais.
        /// </summary>
        public virtual async Task<BradescoSegurosResposta> EnviarAsync(RequestInfoFennovio requestInfoFennovio,
            string operacao,
            HttpMethod metodo,
            string caminho,
            IEnumerable<KeyValuePair<string, string>> parametros = null,
            Func<HttpContent> criarConteudo = null,
            string accept = "application/json")
        {
            // Materialised once so that both attempts of the retry send the same parameters and
            // the same prm.
            List<KeyValuePair<string, string>> lista = parametros?.ToList() ?? new List<KeyValuePair<string, string>>();

            string prm = MontarPrm(lista);

            /// A autenticação não usa sessão — caso contrário o retry abaixo
            /// (sessão inválida → invalida e autentica de novo) recursaria sem fim.
            if (string.Equals(operacao, OperacaoAutenticacao, StringComparison.OrdinalIgnoreCase) || string.Equals(caminho, CaminhoAutenticacao, StringComparison.OrdinalIgnoreCase))
                return await EnviarComSessaoAsync(requestInfoFennovio, operacao, metodo, caminho, lista, prm, criarConteudo, accept, null);

            BradescoSegurosSessao sessao;

            try
            {
                // Only transport failures while obtaining the session become a failed response;
                // any other exception propagates.
                sessao = await ObterSessaoAsync(requestInfoFennovio);
            }
            catch (Exception ex) when (EhFalhaDeTransporte(ex))
            {
                /// Sem sessão não há resposta HTTP; a chamada é registrada mesmo assim, com status 0.
                RequestInfoFennovio requestInfo = RequestInfoFennovio.DefaultInstance.Convert(requestInfoFennovio);
                // Logged with status 0 so that the failed call still appears in the records.
                RegistrarChamada(requestInfo, operacao, metodo, caminho, lista, 0, 0);
                return new BradescoSegurosResposta { Sucesso = false, StatusCode = 0, Corpo = ex.Message };
            }

            BradescoSegurosResposta resposta = await EnviarComSessaoAsync(requestInfoFennovio, operacao, metodo, caminho, lista, prm, criarConteudo, accept, sessao);

            // Only 401 and 431 count as a refused session; every other status, success or error,
            // goes back to the caller unchanged.
            if (!SessaoRecusada(resposta.StatusCode))
                return resposta;

            /// Sessão revogada ou expirada antes da estimativa — invalidar e autenticar uma vez mais.
            await InvalidarSessaoAsync(requestInfoFennovio);

            // This second acquisition has no transport catch, so a transport failure here
            // propagates to the caller.
            sessao = await ObterSessaoAsync(requestInfoFennovio);

            // Retried once only: a second refusal is returned as is.
            return await EnviarComSessaoAsync(requestInfoFennovio, operacao, metodo, caminho, lista, prm, criarConteudo, accept, sessao);
        }

        /// <summary>A sessão foi rejeitada pelo gateway.</summary>
        private static bool SessaoRecusada(int status)
        {
            // 431 is handled like 401, as a session refusal by the gateway.
            return status == 401 || status == 431;
        }

        private static bool EhFalhaDeTransporte(Exception ex)
        {
            // TaskCanceledException derives from OperationCanceledException; between them they
            // cover HttpClient timeouts and cancellation.
            return ex is HttpRequestException || ex is TaskCanceledException || ex is OperationCanceledException;
        }

        /// <summary>
        /// Blank or malformed JSON gives null instead of an exception, so callers must check for
        /// null.
        /// </summary>
        private static T Desserializar<T>(string json) where T : class
        {
            if (string.IsNullOrWhiteSpace(json))
                return null;

            try
            {
                return JsonSerializer.Deserialize<T>(json);
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
