/*
 * Generic page wrapper in which Page, PageSize and TotalItems describe the slice and Itens carries
 * that page's entries of type T.
 */
using RalsaZo.Models.Common;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;


namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public class PagedListResponseBanks<T>
    {
        /// <summary>
        /// Shares the Dados key with PagedListResponseCities, but its paging keys differ, so one
        /// wrapper cannot read the other's JSON.
        /// </summary>
        [JsonProperty("NumeroPagina")]
        public Int32 Page { get; set; }

        [JsonProperty("TamanhoPagina")]
        public Int32 PageSize { get; set; }

        [JsonProperty("TotalRegistros")]
        public Int32 TotalItems { get; set; }

        [JsonProperty("Dados")]
        public List<T> Itens { get; set; }
    }
}
