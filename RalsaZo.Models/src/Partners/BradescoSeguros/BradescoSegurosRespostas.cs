/*
 * Maps the partner's replies to four calls through Newtonsoft JsonProperty names: the submission,
 * the payment setup, the status query and the critique query. Each reply has origem and
 * listaErros, and the other fields depend on the call. retorno is an object in the payment reply
 * but an array in the status and critique replies. BradescoSegurosErroItem is shared by all four
 * replies.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
    /// <summary><c>envioProposta</c> — sucesso ou erro com
    /// <c>origem</c>/<c>mensagem</c>/<c>listaErros</c> em caso de erro de
    /// validação ou de regra de negócio do parceiro.</summary>
    public class BradescoSegurosRecebimentoResposta
    {
        [JsonProperty("origem")]
        public string Origem { get; set; }

        [JsonProperty("mensagem")]
        public string Mensagem { get; set; }

        /// <summary>
        /// Nullable, so a reply without nroProposta leaves null rather than 0.
        /// </summary>
        [JsonProperty("nroProposta")]
        public int? NroProposta { get; set; }

        [JsonProperty("listaErros")]
        public List<BradescoSegurosErroItem> ListaErros { get; set; }
    }

    /// <summary><c>montarProposta</c> — sucesso ou erro com <c>origem</c> e
    /// <c>retorno.listaCritica</c> quando o parceiro recusou a forma de
    /// pagamento.</summary>
    public class BradescoSegurosPagamentoResposta
    {
        [JsonProperty("origem")]
        public string Origem { get; set; }

        [JsonProperty("mensagem")]
        public string Mensagem { get; set; }

        [JsonProperty("retorno")]
        public BradescoSegurosPagamentoRetorno Retorno { get; set; }

        [JsonProperty("listaErros")]
        public List<BradescoSegurosErroItem> ListaErros { get; set; }
    }

    public class BradescoSegurosPagamentoRetorno
    {
        [JsonProperty("listaCritica")]
        public List<BradescoSegurosPagamentoCritica> ListaCritica { get; set; }
    }

    public class BradescoSegurosPagamentoCritica
    {
        /// <summary>
        /// CodigoCritica is an int here, while BradescoSegurosCriticaItem.CdCritica is a string, so
        /// critique codes from the two calls cannot be compared without conversion.
        /// </summary>
        [JsonProperty("codigoCritica")]
        public int CodigoCritica { get; set; }

        [JsonProperty("descricaoCritica")]
        public string DescricaoCritica { get; set; }
    }

    /// <summary><c>consultarProposta</c> — status em <c>retorno[]</c>
    /// (array, pode ter vários itens numa única consulta).</summary>
    public class BradescoSegurosStatusResposta
    {
        [JsonProperty("origem")]
        public string Origem { get; set; }

        [JsonProperty("retorno")]
        public List<BradescoSegurosStatusItem> Retorno { get; set; }

        [JsonProperty("listaErros")]
        public List<BradescoSegurosErroItem> ListaErros { get; set; }
    }

    public class BradescoSegurosStatusItem
    {
        /// <summary>
        /// The date arrives under the key dateTime but is held as raw text, and no date type or
        /// format is declared here.
        /// </summary>
        [JsonProperty("dateTime")]
        public string DataTexto { get; set; }

        [JsonProperty("descricao")]
        public string Descricao { get; set; }

        /// <summary>
        /// A non-nullable int, so a missing status key leaves 0, which cannot be told apart from a
        /// real 0.
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }
    }

    /// <summary><c>consultarCriticaProposta</c> — críticas pendentes em
    /// <c>retorno[]</c>.</summary>
    public class BradescoSegurosCriticasResposta
    {
        [JsonProperty("origem")]
        public string Origem { get; set; }

        [JsonProperty("retorno")]
        public List<BradescoSegurosCriticaItem> Retorno { get; set; }

        [JsonProperty("listaErros")]
        public List<BradescoSegurosErroItem> ListaErros { get; set; }
    }

    public class BradescoSegurosCriticaItem
    {
        [JsonProperty("cdCritica")]
        public string CdCritica { get; set; }

        [JsonProperty("nmCritica")]
        public string NmCritica { get; set; }
    }

    /// <summary>Item de <c>listaErros[]</c>.</summary>
    public class BradescoSegurosErroItem
    {
        /// <summary>
        /// Only mensagemErro is mapped, and any other keys in an item are dropped under
        /// Newtonsoft's default handling of unknown members.
        /// </summary>
        [JsonProperty("mensagemErro")]
        public string MensagemErro { get; set; }
    }
}
