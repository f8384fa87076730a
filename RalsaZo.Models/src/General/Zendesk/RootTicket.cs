using RalsaZo.Models.Common;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalsaZo.Models.General.Zendesk
{
    /// <summary>
    /// Classe que representa os tickets porém com os atributos requisitados da API
    /// </summary>
    [IgnoreAngularGenerator]
    public class RootTicket
    {
        /// <summary>
        /// Lista dos tickets
        /// </summary>
        [JsonProperty(PropertyName = "results")]
        public List<Ticket> Tickets { get; set; }

        /// <summary>
        /// Link caso exista a próxima página
        /// </summary>
        [JsonProperty(PropertyName = "next_page")]
        public string NextPage { get; set; }

        /// <summary>
        /// Link caso exista a página anterior
        /// </summary>
        [JsonProperty(PropertyName = "previous_page")]
        public string PreviousPage { get; set; }

        /// <summary>
        /// O total de itens
        /// </summary>
        [JsonProperty(PropertyName = "count")]
        public int Count { get; set; }
    }
}
