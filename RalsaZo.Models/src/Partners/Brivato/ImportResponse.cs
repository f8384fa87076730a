/*
 * Result of an import, returning a processing ID and a lot number, both kept as strings.
 */
using Newtonsoft.Json; 

using System;

namespace RalsaZo.Models.Partners.Brivato
{
    public class ImportResponse
    {
        [JsonProperty("IdArquivoProcessamento")]
        public String FileProcessingID { get; set; }

        [JsonProperty("CodigoLote")]
        public String LotNumber { get; set; }
    }
}
