/*
 * Reads the CPF situation reply by its exact keys sucess and mensagem; a missing sucess leaves
 * Sucess null rather than false.
 */
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
    /// <summary>
    /// Resposta de <c>/Espelho/situacaoCpfProposta</c>.
    /// </summary>
    public class BradescoSegurosSituacaoCpfResposta
    {
        [JsonProperty("sucess")]
        public bool? Sucess { get; set; }

        [JsonProperty("mensagem")]
        public string Mensagem { get; set; }
    }
}
