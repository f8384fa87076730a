using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
    /// <summary>
    /// Resposta de <c>/Cancelamento/agendarCancelamento</c> e
    /// <c>/Cancelamento/consultarCancelada</c> — os dois têm o mesmo
    /// formato, então um único DTO serve aos dois.
    /// </summary>
    public class BradescoSegurosAgendamentoCancelamentoResposta
    {
        /// <summary>
        /// Null when the key is absent from the response.
        /// </summary>
        [JsonProperty("idcStatus")]
        public int? IdcStatus { get; set; }

        [JsonProperty("erroOut")]
        public BradescoSegurosErroOut ErroOut { get; set; }

        /// <summary>
        /// The key is spelled "sucess"; the attribute must match the payload exactly, so do not
        /// correct it.
        /// </summary>
        [JsonProperty("sucess")]
        public bool? Sucess { get; set; }

        [JsonProperty("mensagem")]
        public string Mensagem { get; set; }

        [JsonProperty("listaErros")]
        public List<BradescoSegurosErroItem> ListaErros { get; set; }

        /// <summary>
        /// Corpo cru da resposta HTTP — preenchido pelo serviço de
        /// integração, não pelo JSON do Bradesco.
        /// </summary>
        [JsonIgnore]
        public string Corpo { get; set; }
    }
}
