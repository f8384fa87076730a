/*
 * Extends Person with identity and install data, so serialized JSON holds Person's keys plus
 * these.
 */
using System;

using Newtonsoft.Json;


namespace RalsaZo.Models.RalsaZoServiceApp
{
    public class Company : Person
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("workorderTitle")]
        public string WorkorderTitle { get; set; }

        [JsonProperty("sourceId")]
        public int SourceId { get; set; }

        /// <summary>
        /// Non-nullable, so a missing "installDate" leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty("installDate")]
        public DateTime InstallDate { get; set; }
        
        [JsonProperty("idUpstoreProvider")]
        public int IDUpstoreProvider { get; set; }
    }
}
