/*
 * Linker payer data with contact, document and address fields, plus two write-only helpers that
 * fill the document fields.
 */
using RalsaZo.Models.Partners.Linker.Enums;
using Newtonsoft.Json;

namespace RalsaZo.Models.Partners.Linker
{
    public class Payer
    {
        public int? id { get; set; }
        public string contact_type { get; set; }
        public string documentType { get; set; }

        /// <summary>
        /// Write-only; it stores the enum name, so J sets documentType to "J". JsonIgnore keeps it
        /// out of the JSON.
        /// </summary>
        [JsonIgnore]
        public DocumentTypeEnum DocumentTypeEnum { set => documentType = value.ToString(); }
        public string documentNumber { get; set; }
        /// <summary>
        /// Private write-only alias that copies its value into documentNumber.
        /// </summary>
        private string document { set => documentNumber = value; }
        public string email { get; set; }
        public string name { get; set; }
        public string tradeName { get; set; }
        public string status { get; set; }
        public string street { get; set; }
        public string number { get; set; }
        public string complement { get; set; }
        public string neighborhood { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string country { get; set; }
        public string zipCode { get; set; }
        public string phone { get; set; }
    }
}
