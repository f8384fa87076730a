using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.BradescoSeguros
{
    /// <summary>
    /// Resposta de <c>/Espelho/subscricaoCpfProposta</c> — só o indicador
    /// de sucesso é modelado.
    /// </summary>
    public class BradescoSegurosSubscricaoCpfResposta
    {
        /// <summary>
        /// Null when the key is absent; keep the spelling "sucess".
        /// </summary>
        [JsonProperty("sucess")]
        public bool? Sucess { get; set; }
    }
}
