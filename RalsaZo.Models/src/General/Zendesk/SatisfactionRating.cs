using RalsaZo.Models.Common;
using Newtonsoft.Json;

namespace RalsaZo.Models.General.Zendesk
{
    /// <summary>
    /// Class que representa a satisfação com o atendimento, ele deve existir quando a satisfação for diferente do offered que geralmente vem na busca de todos os tickets
    /// </summary>
    [IgnoreAngularGenerator]
    public class SatisfactionRating
    {
        /// <summary>
        /// Satisfeito ou não
        /// </summary>
        [JsonProperty(PropertyName = "score")]
        public string Score { get; set; }
    }
}
