using RalsaZo.Models.Common;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalsaZo.Models.General.Zendesk
{
    /// <summary>
    /// Classe que representa as fontes do comentário
    /// </summary>
    [IgnoreAngularGenerator]
    public class Source
    {
        /// <summary>
        /// Atributo que segundo a especificação do zendesk pode demonstrar algumas informações da instância criadora do comentário, mas aqui apenas o email do criador é usado
        /// </summary>
        [JsonProperty(PropertyName = "from")]
        public Dictionary<string, object> From { get; set; }

        /// <summary>
        /// A especificação do zendesk pode demonstrar algumas informações da instância de destino do comentário, mas aqui apenas o email de destino é usado
        /// </summary>
        [JsonProperty(PropertyName = "to")]
        public Dictionary<string, object> To { get; set; }

        /// <summary>
        /// A especificação do zendesk pode demonstrar a origem do comentário, mas aqui apenas o valor "forward" é usado
        /// </summary>
        [JsonProperty(PropertyName = "rel")]
        public string Rel {get; set; }
    }
}
