using RalsaZo.Models.Common;
using Newtonsoft.Json;

namespace RalsaZo.Models.General.Zendesk
{
    /// <summary>
    /// Classe que representa o campo de valores adicionais do ticket
    /// </summary>
    [IgnoreAngularGenerator]
    public class CustomField
    {
        /// <summary>
        /// Codigo do campo na API
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        /// <summary>
        /// Suporta qualquer tipo de valor como real, inteiro, texto ou objeto
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public object Value { get; set; }
    }
}
