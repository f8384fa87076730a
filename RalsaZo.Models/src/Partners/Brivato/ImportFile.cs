/*
 * Request body naming one file by its ID under a separate JSON key.
 */
using RalsaZo.Models.Common;
using Newtonsoft.Json;

using System;


namespace RalsaZo.Models.Partners.Brivato
{
    [IgnoreAngularGenerator]
    public class ImportFile
    {
        [JsonProperty("IdArquivo")]
        public String FileID { get; set; }
    }
}
