/*
 * City record returned inside PagedListResponseCities. All four fields are strings, including the
 * ID, so values pass through without parsing.
 */
using Newtonsoft.Json;

using System;

namespace RalsaZo.Models.Partners.Brivato
{
    public class City
    {
        [JsonProperty("IdCidade")]
        public String CityID { get; set; }

        [JsonProperty("Descricao")]
        public String Description { get; set; }

        [JsonProperty("SiglaUF")]
        public String State { get; set; }

        [JsonProperty("DescricaoUF")]
        public String StateDescription { get; set; }
    }
}
