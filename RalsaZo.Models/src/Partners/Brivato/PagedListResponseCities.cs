/*
 * Same shape as PagedListResponseBanks, but bound to different JSON keys for page number, page
 * size and total count.
 */
using RalsaZo.Models.Common;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;

namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public class PagedListResponseCities<T>
    {
        [JsonProperty("PaginaAtual")]
        public Int32 Page { get; set; }

        [JsonProperty("QtdadeItensPorPagina")]
        public Int32 PageSize { get; set; }

        [JsonProperty("QtdadeTotalItens")]
        public Int32 TotalItems { get; set; }

        /// <summary>
        /// Null when Dados is absent; an empty page arrives as an empty list only if the JSON sends
        /// one.
        /// </summary>
        [JsonProperty("Dados")]
        public List<T> Itens { get; set; }
    }
}
