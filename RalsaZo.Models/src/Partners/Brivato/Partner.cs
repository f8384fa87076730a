/*
 * Partner entry listed under a Product, holding string IDs, a URL and a name.
 */
using Newtonsoft.Json; 

using System;

namespace RalsaZo.Models.Partners.Brivato
{
    public class Partner
    {
        [JsonProperty("IdParceiro")]
        public String PartnerID { get; set; }

        [JsonProperty("IdPessoa")]
        public String PersonID { get; set; }

        [JsonProperty("UrlPagouFacilB2C")]
        public String UrlPartnerB2C { get; set; }

        [JsonProperty("Nome")]
        public String Name { get; set; }

        /// <summary>
        /// Cnpj is the only numeric field and is parsed as an Int64 rather than kept as text.
        /// </summary>
        [JsonProperty("Cnpj")]
        public Int64 Cnpj { get; set; }
    }
}
