using Newtonsoft.Json;

namespace RalsaZo.Models.Location
{
    /// <summary>
    /// JSON keys match the property names exactly, including the leading underscores, because no
    /// JsonProperty gives a name.
    /// </summary>
    public class AddressCode
    {
        /// <summary>
        /// Nome da cidade
        /// </summary>
        [JsonProperty]
        public string ds_city { get; set; }

        /// <summary>
        /// Nome do Estado
        /// </summary>
        [JsonProperty]
        public string ds_state { get; set; }

        /// <summary>
        /// Sigla do Estado
        /// </summary>
        [JsonProperty]
        public string ds_state_acronym { get; set; }

        /// <summary>
        /// Nome do País
        /// </summary>
        [JsonProperty]
        public string ds_country { get; set; }

        /// <summary>
        /// Código IBGE da cidade
        /// </summary>
        [JsonProperty]
        public int _nu_city_ibge_code { get; set; }

        /// <summary>
        /// Código IBGE do estado
        /// </summary>
        [JsonProperty]
        public int _nu_state_ibge_code { get; set; }

        /// <summary>
        /// These int codes and IDs are not nullable. If the JSON leaves one out, it reads as 0,
        /// which cannot be told apart from a real 0.
        /// </summary>
        [JsonProperty]
        public int _nu_country_bacen_code { get; set; }

        [JsonProperty]
        public int _id_city { get; set; }

        [JsonProperty]
        public int _id_state { get; set; }

        [JsonProperty]
        public int _id_country { get; set; }

        [JsonProperty]
        public int _nu_city_siafi_code { get; set; }
    }
}
